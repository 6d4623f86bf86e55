/*
 * Drives one procedural leg. Each frame it casts a ray down near an offset point, shifted by the
 * smoothed velocity, to place a ground target. When the foot tip drifts too far from that target,
 * it asks the parent LegSupervisor for permission, or steps at once if permission was already
 * granted through EnableMovement. A coroutine then arcs the IK target to the new spot and reports
 * back through FinishMovement. Between steps, the IK target stays pinned to the last landed world
 * position.
 */
using System.Collections;
using UnityEngine;
using Nordetor.Management;

namespace Nordetor
{
    public class LegController : MonoBehaviour
    {
        private LegSupervisor legSupervisor;
        [SerializeField] private Transform _IKTarget;

        [Header("TargetPositions")]
        [SerializeField] private Transform _FootTargetPosition;
        [SerializeField] private Transform _FootTargetPositionOffset;
        private Vector3 localRaycastPos;
        private Transform overrideTargetPosition;

        [Header("Bones")]
        [SerializeField] private Transform _Knee;
        [SerializeField] private Transform _Tip;

        /// <summary>
        /// Reach radius computed in Start. For example, knee z 1.0 plus tip z 1.5 minus 0.2 gives
        /// 2.3. MoveLeg clamps the target's local offset to this radius, and Update compares the
        /// tip's distance against it.
        /// </summary>
        private float IKLimit;
        private Vector3 currentPos;
        /// <summary>
        /// Set by EnableMovement and cleared by DisableMovement. Update only starts a regular step
        /// while this is true.
        /// </summary>
        private bool canMove;

        [Header("Stats")]
        [SerializeField] private float _BeginMoveDistance = 0.3f;
        [SerializeField] private float _MoveSpeed = 3f;
        [SerializeField] private float _StepHeightMultiplier = 1f;
        [SerializeField] private float _FootOffset = 3f;

        [Header("Ik Snap Prevention")]
        [SerializeField] private float _LimitDIfference = 0.2f;

        [Header("Audio")]
        [SerializeField] private AudioParams _stepAudio;

        [Header("VFX")]
        [SerializeField] private VFXParams _stepEffect;

        //Getters and Setters
        public bool hasMoved { get; private set; }
        public bool isLegMoving { get; private set; }

        void Start()
        {
            //Find limit at which IK wont snap: sum of the joint positions - slightly less to be safe
            IKLimit = (_Knee.localPosition.z + _Tip.localPosition.z) - _LimitDIfference;

            // The component must sit directly under an object carrying a LegSupervisor, since
            // Update and MoveLeg use it without a null check.
            legSupervisor = transform.parent.GetComponent<LegSupervisor>();

            currentPos = _IKTarget.position;
            localRaycastPos = _FootTargetPositionOffset.localPosition;
        }

        void Update() {
            //Snap leg to ground and update current position if not moving
            if (!isLegMoving) {
                _IKTarget.position = currentPos;

                // If leg can move but for some reason the target position is out of bounds, force move to that target position
                if ((transform.position - _Tip.position).sqrMagnitude > IKLimit * IKLimit)
                {
                    // A forced step still needs the target to be beyond the begin distance, but it
                    // skips the supervisor's permission.
                    if ((_Tip.position - _FootTargetPosition.position).sqrMagnitude > _BeginMoveDistance * _BeginMoveDistance)
                    {
                        StartCoroutine(MoveLeg());
                    }
                }
            }

            // Update leg placement on surfaces
            RaycastHit hit;
            Vector3 target;
            // An override transform replaces the velocity-led point entirely. Otherwise the foot
            // lands ahead of the body along its horizontal travel.
            if (overrideTargetPosition)
                target = overrideTargetPosition.position;
            else
                target = _FootTargetPositionOffset.position + new Vector3(legSupervisor.smoothVelocity.x, 0, legSupervisor.smoothVelocity.z);
            // Lerping in the leg's local space damps sudden target jumps. At 60 fps, each frame
            // closes 5% of the gap (3 / 60).
            localRaycastPos = Vector3.Lerp(localRaycastPos, transform.InverseTransformPoint(target), Time.deltaTime * 3f);
            // Casts downward from 10 units above, reaching up to 100 units, on the ground layer.
            // On a miss, the foot target keeps its previous position.
            if (Physics.Raycast(transform.TransformPoint(localRaycastPos) + new Vector3(0, 10, 0), -Vector3.up, out hit, 100, GenericMonoBehaviourSingleton<PlayerManager>.Instance._groundLayer))
            {
                _FootTargetPosition.position = hit.point;
                Debug.DrawLine(hit.point, hit.point + new Vector3(0, 100, 0), Color.red);
            }

            // Check if leg is in a valid position to move but isnt moving already
            if (!hasMoved && !isLegMoving) {
                // Compares squared distances. With a begin distance of 0.3, a step triggers once
                // the squared gap exceeds 0.09.
                if ((_Tip.position - _FootTargetPosition.position).sqrMagnitude > _BeginMoveDistance * _BeginMoveDistance) {

                    // if master leg decides this leg can move begin movement
                    if (canMove)
                    {
                        StartCoroutine(MoveLeg());
                    }
                    //else request to start moving
                    else
                    {
                        legSupervisor.requestMovement(this);
                    }
                }
            }
        }

        public void EnableMovement()
        {
            canMove = true;
            // Clearing hasMoved lets Update consider this leg again. After a step, it stays true
            // until the supervisor re-enables the leg.
            hasMoved = false;
        }

        public void DisableMovement()
        {
            canMove = false;
        }

        private IEnumerator MoveLeg() {
            isLegMoving = true;

            float lerp = 0f;
            // Varies step duration. With speed 3, a step lasts from about 0.28 s (factor 1.2) to
            // 0.42 s (factor 0.8).
            float randomTimeShift = Random.Range(0.8f, 1.2f);
            Vector3 startingLocalPosition = _IKTarget.localPosition;

            while (lerp < 1)
            {
                lerp += Time.deltaTime * _MoveSpeed * randomTimeShift; //Change time of movement slightly
                // Re-read every frame, so the foot follows a target that moves mid-step.
                Vector3 endPos = transform.InverseTransformPoint(_FootTargetPosition.position);

                Vector3 r = Vector3.Lerp(startingLocalPosition, endPos, lerp);
                float h = legSupervisor.HeightCurve.Evaluate(lerp) * _StepHeightMultiplier;
                // The curve lifts the foot along the arc, and ClampMagnitude keeps the local
                // offset within IKLimit.
                _IKTarget.localPosition = Vector3.ClampMagnitude(new Vector3(r.x, r.y + h, r.z), IKLimit);

                yield return null;
            }

            // Storing the landed world position lets Update hold the foot in place while the body
            // keeps moving.
            currentPos = _IKTarget.position;

            isLegMoving = false;
            hasMoved = true;
            // Frees the supervisor to hand movement to another leg.
            legSupervisor.FinishMovement();
            LegFinishedMovement();
        }

        private void LegFinishedMovement()
        {
            GenericMonoBehaviourSingleton<GameAudioManager>.Instance.PlaySound(_stepAudio, _Tip.position);
            GenericMonoBehaviourSingleton<GameEffectsManager>.Instance.PlayEffect(_stepEffect, _Tip.position, Quaternion.identity);

            RaycastHit hit;
            Physics.Raycast(_Tip.position + new Vector3(0, 1, 0), -Vector3.up, out hit, 2, GenericMonoBehaviourSingleton<PlayerManager>.Instance._groundLayer);
        }

        public void SetTargetOverride(Transform target)
        {
            overrideTargetPosition = target;
        }

        public void SetValues(float speed, float height, float foot)
        {
            _MoveSpeed = speed;
            _StepHeightMultiplier = height;
            // Places the offset point 0.5 up and forward by _FootOffset times foot. For example, 3
            // × 0.5 gives z 1.5.
            _FootTargetPositionOffset.localPosition = new Vector3(0, 0.5f, _FootOffset * foot);
        }
    }
}
