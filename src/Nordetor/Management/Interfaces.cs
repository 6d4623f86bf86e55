/*
 * Declares the contract for interactable objects: activate, expose a transform, and report whether
 * activation is allowed now and with which InteractType.
 */
using UnityEngine;


namespace Nordetor.Management
{
    namespace Interfaces
    {
        public interface IInteractable
        {
            void Activate();
            public Transform GetTransform();
            public bool GetCanActivate(out InteractType interactType);
        }

        public enum InteractType
        {
            E,
            Space,
            Default,
            Pickup,
            Power
        };
    }
}
