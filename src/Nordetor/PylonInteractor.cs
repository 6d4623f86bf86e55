/*
 * Interaction point that forwards activation to its pylon supervisor; it reports the Power type
 * and is always activatable, with no once-only guard of its own.
 */
using UnityEngine;
using Nordetor.Management.Interfaces;
using Nordetor.Management;

namespace Nordetor 
{
    public class PylonInteractor : MonoBehaviour, IInteractable
    {
        [SerializeField] private PylonSupervisor _sup;

        public void Activate()
        {
            _sup.PylonPickedUp();
        }

        public Transform GetTransform()
        {
            return this.transform;
        }

        public bool GetCanActivate(out InteractType interactType)
        {
            interactType = InteractType.Power;
            return true;
        }
    }
}
