/*
 * Moves and turns the player from a 2D move input each frame. The input is rotated by
 * _forwardsAngle about the vertical axis, and the direction and facing are eased toward their
 * targets. The Rigidbody's horizontal velocity is set from the eased direction, and its vertical
 * velocity is left to gravity. On PlayerManager's death event the player object destroys itself
 * once.
 */
using Nordetor.Management;
using UnityEngine;
using UnityEngine.InputSystem;
namespace Nordetor
{
    [RequireComponent(typeof(Rigidbody))]
    public class PlayerController : MonoBehaviour
    {
        [Header("Limits")]
        [SerializeField]
        private float _maxPlayerSpeed = 1f;
        [SerializeField]
        private float _forwardsAngle = 45f;

        [Header("Input")]
        public InputActionProperty moveAction;



        private Rigidbody rb;

        private Vector3 currentDirection = Vector3.zero;
        private Vector3 targetDirection;
        private Quaternion currentRotation = Quaternion.identity;
        private Quaternion targetRotation;

        bool isPlayerDead = false;

        [RuntimeInitializeOnLoadMethod]
        static void EnableGlobalInputActions()
        {
            // Runs once at startup so every project-wide input action is enabled without any scene
            // object doing it.
            InputSystem.actions.Enable();
        }
        void Awake()
        {
            rb = transform.GetComponent<Rigidbody>();
        }
        void Start()
        {
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.PlayerDeathAction += PlayerDeath;
        }
        void Update()
        {
            var wsad = moveAction.action.ReadValue<Vector2>();
            if (wsad.magnitude != 0)
            {
                // With _forwardsAngle 45, pressing forward (0,1) becomes (0.707, 0, 0.707).
                targetDirection = Quaternion.Euler(0f, _forwardsAngle, 0f) * new Vector3(wsad.x, 0f, wsad.y);
                // Velocity follows the smoothed direction, so speed ramps up at about rate 2 per
                // second instead of snapping; the vertical velocity is kept for gravity.
                rb.linearVelocity = currentDirection * _maxPlayerSpeed + Vector3.up * rb.linearVelocity.y;
                // targetDirection is non-zero here, so LookRotation has a valid forward. Without
                // input, the last target is kept and the player keeps facing that way.
                targetRotation = Quaternion.LookRotation(targetDirection, Vector3.up);
            }
            else
            {
                // currentDirection then eases toward zero, so movement resumes from low speed.
                targetDirection = Vector3.zero;
                rb.linearVelocity = Vector3.Lerp(rb.linearVelocity, Vector3.up * rb.linearVelocity.y, Time.deltaTime*2f);
            }


            currentDirection = Vector3.Lerp(currentDirection, targetDirection, Time.deltaTime* 2f);
            currentRotation = Quaternion.Lerp(currentRotation, targetRotation, Time.deltaTime* 2f);

            transform.rotation = currentRotation;
        }
        private  void FixedUpdate()
        {
        }

        void PlayerDeath()
        {
            // Guards against a repeated death event. The handler is unsubscribed before Destroy so
            // the event holds no destroyed listener.
            if (isPlayerDead)
            {
                return ;
            }
            isPlayerDead = true;
            GenericMonoBehaviourSingleton<PlayerManager>.Instance.PlayerDeathAction -= PlayerDeath;

            Destroy(gameObject);
        }

    }
}
