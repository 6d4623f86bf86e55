using UnityEngine;
using System.Linq;

namespace Nordetor
{
    /// <summary>
    /// Drives two alternating sets of legs: only the active set may step, and once every leg in it
    /// reports hasMoved the other set takes over.
    /// </summary>
    public class LegSupervisor : MonoBehaviour
    {
        [Header("Leg Referances")]
        [SerializeField] private LegController[] Set1;
        [SerializeField] private LegController[] Set2;
        private LegController[] CurrentActiveSet;
       
        [Header("Stats")]
        [SerializeField] public AnimationCurve HeightCurve;
        [Header("Stats 2")]
        [SerializeField] private float _LegStepHeight = 1.5f;
        [SerializeField] private float _LegMoveSpeed = 1.5f;

        [HideInInspector]
        public float LegStepHeightMultiplier = 1f;
        [HideInInspector]
        public float LegMoveMultiplier = 1f;
        [HideInInspector]
        public float FootOffsetMultiplier = 1f;

        private Vector3 velocity;
        public Vector3 smoothVelocity { get; private set; }

        void Update()
        {
            SetSpeedAndHeight();
        }


        private void Start()
        {
            // Set1 always starts as the active set; Set2 is disabled first so both sets never step
            // together on the first frame.
            CurrentActiveSet = Set1;
            for (int x = 0; x < Set2.Length; x++)
            {
                Set2[x].DisableMovement();
            }

            for (int x = 0; x < CurrentActiveSet.Length; x++)
            {
                CurrentActiveSet[x].EnableMovement();
            }
        }
        /// <summary>
        /// Pushes the same speed and step height, each times its multiplier, and foot offset to
        /// both sets every frame, so inspector changes apply to idle legs too.
        /// </summary>
        void SetSpeedAndHeight() 
        {
            for (int x = 0; x < Set1.Length; x++)
            {
                Set1[x].SetValues(_LegMoveSpeed * LegMoveMultiplier, _LegStepHeight * LegStepHeightMultiplier, FootOffsetMultiplier);
            }
            
            for (int x = 0; x < Set2.Length; x++)
            {
                Set2[x].SetValues(_LegMoveSpeed * LegMoveMultiplier, _LegStepHeight * LegStepHeightMultiplier, FootOffsetMultiplier);
            }
        }

        /// <summary>
        /// The result of Contains is discarded, so this call has no effect on which leg may move.
        /// </summary>
        public void requestMovement(LegController controller)
        {
            CurrentActiveSet.Contains(controller); // check if leg is currently active
        }

        /// <summary>
        /// Meant to be called by a leg after its step; the set only swaps once the last leg in the
        /// active set has moved.
        /// </summary>
        public void FinishMovement()
        {
            bool allLegsMoved = true;
            for (int x = 0; x < CurrentActiveSet.Length; x++)
            {
                if (!CurrentActiveSet[x].hasMoved) // check that all the legs in the current active set have completed them movement
                {
                    allLegsMoved = false;
                }
            }

            if (allLegsMoved)
            {
                SwapSet(); // when all legs have moved swap set
            }
        }

        /// <summary>
        /// Compares by reference, so CurrentActiveSet must be one of the two serialized arrays, not
        /// a copy.
        /// </summary>
        void SwapSet()
        {
            if (CurrentActiveSet == Set1) // -- disables and enables the set depending on the current state
            {
                CurrentActiveSet = Set2;

                for (int x = 0; x < Set1.Length; x++)
                {
                    Set1[x].DisableMovement();
                }

                for (int x = 0; x < Set2.Length; x++)
                {
                    Set2[x].EnableMovement();
                }
            }
            else
            {
                CurrentActiveSet = Set1;

                for (int x = 0; x < Set1.Length; x++)
                {
                    Set1[x].EnableMovement();
                }

                for (int x = 0; x < Set2.Length; x++)
                {
                    Set2[x].DisableMovement();
                }
            }
        }
    }
}
