/*
 * Metal pickup that snaps onto the ground at start and destroys itself on activation.
 */
using UnityEngine;
using Nordetor.Management;

namespace Nordetor
{
    public class MetalRescourceNodeComponent : BaseRescourceNodeComponent
    {
        #region MonoBehavior
        void Start()
        {
            // Looks at most 2 units straight down on the ground layer, ignoring triggers; with no
            // hit the node keeps its placed position.
            if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 2f,
                GenericMonoBehaviourSingleton<PlayerManager>.Instance._groundLayer,
                QueryTriggerInteraction.Ignore))
            {
                transform.position = hit.point;
            }
        }
        #endregion

        protected override void GetRescourceActivated()
        {
            if (gameObject)
            {
                Destroy(gameObject);
            }
        }
    }
}
