using UnityEngine;

namespace Nordetor
{
    /// <summary>
    /// Copies a target's position each frame; having a target is what marks this slot as in use for
    /// the SDF tracker.
    /// </summary>
    public class PositionFollow : MonoBehaviour
    {
        [SerializeField] private Transform _transformToFollow;

        public bool IsFollowActive => _transformToFollow != null;

        public void SetFollowtransform(Transform trans) 
        {
            _transformToFollow = trans;
        }

        /// <summary>
        /// Only the follower tracking trans clears its target and moves 50 units below its parent;
        /// every other follower is left alone.
        /// </summary>
        public void StopFollowTransform(Transform trans)
        {
            // check to see if we are the current follow item (other tells us to stop following)
            if(_transformToFollow == trans) 
            {
                _transformToFollow = null;

                // move out of way
                transform.localPosition = Vector3.zero + -Vector3.up * 50f;
            }
        }

        private void Update()
        {
            if (_transformToFollow != null) 
            {
                transform.position = _transformToFollow.position;
            }
        }
    }
}
