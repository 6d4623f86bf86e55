/*
 * Tree pickup that stands still until cut, then falls away from the player and is removed five
 * seconds later.
 */
using Nordetor.Management;

using System.Collections;

using UnityEngine;

namespace Nordetor
{
    public class WoodRescourceNodeComponent : BaseRescourceNodeComponent
    {
		[SerializeField] private Rigidbody _treeRigidBody;
        [SerializeField] private float _cutForce;

		#region MonoBehavior
        void Start()
        {
            // Kinematic so that physics does not move the tree before it is cut.
            _treeRigidBody.isKinematic = true;

            if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 2f, 
                GenericMonoBehaviourSingleton<PlayerManager>.Instance._groundLayer,
                QueryTriggerInteraction.Ignore))
            {
                transform.position = hit.point;
            }
        }

        // reposition wood node slightly if needed
		#endregion

        protected override void GetRescourceActivated()
        {
            _treeRigidBody.isKinematic = false;
            // The force points from the player to the tree: with the player at the origin and the
            // tree at (3,0,4), the direction is (0.6,0,0.8), so a _cutForce of 100 pushes with
            // (60,0,80).
            _treeRigidBody.AddForce(Vector3.Normalize(transform.position - GenericMonoBehaviourSingleton<PlayerManager>.Instance.PlayerTransform.position) * _cutForce);

            StartCoroutine(DespawnDelay());
        }

        private IEnumerator DespawnDelay()
        {
            yield return new WaitForSeconds(5f);

            Destroy(gameObject);
        }
    }
}
