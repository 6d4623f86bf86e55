/*
 * Interaction point that asks PlayerManager to try getting a resource, offered only while the
 * player's current resource count is above zero.
 */
using Nordetor.Management;
using Nordetor.Management.Interfaces;
using UnityEngine;

namespace Nordetor
{
    public class DepositRescource : MonoBehaviour, IInteractable
    {
        public void Activate()
        {
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.TryGetRescource();
        }

        public Transform GetTransform()
        {
           return transform;
        }

        public bool GetCanActivate(out InteractType interactType)
        {
            interactType = InteractType.Default;

            return GenericMonoBehaviourSingleton<PlayerManager>.Instance.CurrentRescourceCount > 0;
        }
    }

}
