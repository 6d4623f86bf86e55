/*
 * Pickup interaction that takes one pylon from the assigned GeneratorSupervisor. It is offered
 * only while that supervisor still holds at least one pylon.
 */
using Nordetor.Management;
using Nordetor.Management.Interfaces;
using UnityEngine;
namespace Nordetor
{
    public class GeneratorPylonHolder : MonoBehaviour, IInteractable
    {
        [SerializeField]
        private GeneratorSupervisor _gen;
        public void Activate()
        {
            _gen.PylonRemoved();
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public bool GetCanActivate(out InteractType interactType)
        {
            interactType = InteractType.Pickup;
            var can = _gen.PylonsLeft > 0;
            // Logs the result to the console on every availability check.
            print(can);
            return can;  
        }
    }

}
