/*
 * Pylon that registers for shader position tracking on start; picking it up frees its tracker
 * slot, destroys the object and tells the player manager.
 */
using UnityEngine;
using Nordetor.Management;

namespace Nordetor
{
    public class PylonSupervisor : MonoBehaviour
    {
        private void Start()
        {
            SDFpositions.Instance.AddNewSDFTracker(transform);
        }

        public void PylonPickedUp() 
        {
            SDFpositions.Instance.RemoveSDFTracker(transform);
            Destroy(gameObject);
            PlayerManager.Instance.RecivedPylon();
        }
    }
}
