using UnityEngine;

namespace Nordetor.Management
{
    /// <summary>
    /// Base for the scene's one-of-a-kind managers: the last instance to wake becomes Instance,
    /// then OnSingletonAwake runs for the subclass's own setup.
    /// </summary>
    public class GenericMonoBehaviourSingleton<T> : MonoBehaviour where T : GenericMonoBehaviourSingleton<T>
    {
        public static T Instance { get; private set; }

        private void Awake()
        {
            Instance = (T)this;
            OnSingletonAwake();
        }

        protected virtual void OnSingletonAwake()
        {
        }
    }
}
