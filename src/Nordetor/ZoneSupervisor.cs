using Nordetor.Management;
using Nordetor.Management.Interfaces;

using UnityEngine;

namespace Nordetor
{
    /// <summary>
    /// Shrinks the safe zone from _statringScale along a curve and kills the player once the timer
    /// runs out.
    /// </summary>
    public class ZoneSupervisor : MonoBehaviour
    {
		#region References
        [Header("References")]
        [SerializeField] private Transform _zoneTransform;
		#endregion
		
		#region Base Options
        [SerializeField] private float _startingTime = 60;

        [Header("Base Options")]
        [SerializeField] private float _statringScale;
		
        [SerializeField] private AnimationCurve _shrinkCurve;
		#endregion
		
		#region Working
        private float currentShrinkValue;

        private float speedOverride = 1f;
		#endregion

		#region MonoBehaviours
        void Start()
        {
            _zoneTransform.localScale = Vector3.one * _statringScale;
            currentShrinkValue = 1f;

            // register to the player manager set speed override action for when user is not in the safezone
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.SetSpeedOverrideAction += SetSpeedOverride;
        }

		#region Updates
        void Update()
        {
            // -- sets the timer for the zone
            if (currentShrinkValue > 0)
            {
                // At speedOverride 1 the value falls from 1 to 0 in _startingTime seconds, e.g. 60
                // seconds by default.
                currentShrinkValue -= (Time.deltaTime * (1/_startingTime)) * speedOverride;

                // The curve runs from 1 at the start to 0 when closed; the same value drives the
                // player manager, the zone size and the shader radius.
                GenericMonoBehaviourSingleton<PlayerManager>.Instance.ScaleSet(_shrinkCurve.Evaluate(currentShrinkValue));

                float newScale = _shrinkCurve.Evaluate(currentShrinkValue) * _statringScale;
                _zoneTransform.localScale = Vector3.one * newScale;

                // to shader
                GenericMonoBehaviourSingleton<SDFpositions>.Instance.SetMainRadius(newScale);
            }
            else if (!GenericMonoBehaviourSingleton<PlayerManager>.Instance.IsPlayerDead) // if player is dead dont trigger again
            {
                currentShrinkValue = 0f;

                GenericMonoBehaviourSingleton<PlayerManager>.Instance.PlayerDeath();
            }
        }
		#endregion
		#endregion
		
		#region OnChanges
        // - is called by the action in the playermanager when player goes in or out of zone - so they can be damaged by it
        public void SetSpeedOverride(float speed) 
        {
            speedOverride = speed;
        }
		#endregion
    }
}
