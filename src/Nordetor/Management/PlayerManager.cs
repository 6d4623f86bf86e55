using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nordetor.Management
{
    /// <summary>
    /// The player's hub: carries picked-up resources and pylons, and relays speed, zone scale and
    /// death to whoever listens.
    /// </summary>
    public class PlayerManager : GenericMonoBehaviourSingleton<PlayerManager>
    {
        #region Variables
        [Header("References")]
        public Transform PlayerTransform;
        public LayerMask _groundLayer;

        private List<RescourceDefinition> rescources = new List<RescourceDefinition>();

        public int CurrentRescourceCount => rescources.Count;
        public int CurrentPylonCount { get; private set; }
        public float CurrentZoneScale { get; private set; }
        public bool IsPlayerDead { get; private set; }
        #endregion Variables

        #region Actions
        public Action<RescourceDefinition> DeliverRescourceAction;
        public Action<float> SetSpeedOverrideAction;
        public Action PlayerDeathAction;
        #endregion Actions

        #region Rescources
        public void PickUpRescource(RescourceDefinition rescource)
        {
            rescources.Add(rescource);
        }

        /// <summary>
        /// Hands every carried resource on to the listeners and empties the load.
        /// </summary>
        public void TryGetRescource()
        {
            foreach (var rescource in rescources)
            {
                DeliverRescourceAction?.Invoke(rescource);
            }
            rescources.Clear();
        }

        public void RecivedPylon()
        {
            CurrentPylonCount++;
        }
        #endregion Rescources

        #region Zone
        public void SetSpeedOverride(float speed)
        {
            SetSpeedOverrideAction?.Invoke(speed);
        }

        public void ScaleSet(float scale)
        {
            CurrentZoneScale = scale;
        }
        #endregion Zone

        #region Death
        /// <summary>
        /// Only the first call counts; later ones are ignored.
        /// </summary>
        public void PlayerDeath()
        {
            if (IsPlayerDead)
            {
                return;
            }
            IsPlayerDead = true;
            PlayerDeathAction?.Invoke();
        }

        public void PlayerDeathSequenceComplete()
        {
            GenericMonoBehaviourSingleton<GameSceneManager>.Instance.LoadMainScene();
        }
        #endregion Death
    }
}
