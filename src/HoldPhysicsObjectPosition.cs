/*
 * Every physics step, resets the local position to a fixed serialized offset.
 */
using UnityEngine;

public class HoldPhysicsObjectPosition : MonoBehaviour {

    [SerializeField] private Vector3 _holdingPosition;

    private void FixedUpdate()
	{
        transform.localPosition = _holdingPosition;
    }
}
