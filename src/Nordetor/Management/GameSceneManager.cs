/*
 * Loads the scene named Main in single mode from Start, which unloads every scene already open;
 * LoadMainScene can also be called again to reload it.
 */
using Nordetor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Nordetor.Management
{
    public class GameSceneManager : GenericMonoBehaviourSingleton<GameSceneManager>
    {

        private void Start()
        {
            LoadMainScene();
        }

        #region Static Methods

        
        public void LoadMainScene()
        {
            SceneManager.LoadScene("Main", LoadSceneMode.Single);
        }

        #endregion Static Methods
    }
}
