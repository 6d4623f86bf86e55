/*
 * On Awake, reparents this transform under the assigned parent, if one is set.
 */
using UnityEngine;

public class ParentOnAwake : MonoBehaviour {

    [SerializeField] private Transform _parent;

    private void Awake()
    {
        if (_parent != null) { transform.parent = _parent; }
    }
}
