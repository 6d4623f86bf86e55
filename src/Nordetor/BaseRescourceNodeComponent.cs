/*
 * Base class for world pickups the player can activate once. Activation plays a sound and an
 * effect at the node's position, hands the configured resource to the player manager, and then
 * calls the subclass hook for the node's own teardown.
 */
using Nordetor.Management;
using Nordetor.Management.Interfaces;

using UnityEngine;

namespace Nordetor
{
    public abstract class BaseRescourceNodeComponent : MonoBehaviour, IInteractable
    {
		[SerializeField] private RescourceDefinition _rescource;
        /// <summary>
        /// Set on the first activation and never cleared, so later calls do nothing and
        /// GetCanActivate reports false.
        /// </summary>
        private bool isActivated;

		#region Audio
        [Header("Audio")]
        [SerializeField] protected AudioParams _pickedUpAudio;
		#endregion

		#region VFX
        [Header("VFX")]
        [SerializeField] protected VFXParams _pickedUpEffect;
		#endregion

		#region Arch
        /// <summary>
        /// Runs last in Activate, after the resource has been handed over.
        /// </summary>
        protected abstract void GetRescourceActivated();

        #region IInteractable

        public void Activate()
        {
            if (isActivated)
            {
                return;
            }

            isActivated = true;

            // has player picked up interactable - activate particle affect and play audio
            GenericMonoBehaviourSingleton<GameAudioManager>.Instance.PlaySound(_pickedUpAudio, transform.position);
            GenericMonoBehaviourSingleton<GameEffectsManager>.Instance.PlayEffect(_pickedUpEffect, transform.position, Quaternion.identity);
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.PickUpRescource(_rescource);

            GetRescourceActivated();
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public bool GetCanActivate(out InteractType interactType)
        {
            interactType = InteractType.Pickup;
            // Returns false once activated; the type is Pickup either way.
            return !isActivated;
        }
        #endregion
		#endregion
    }
}
