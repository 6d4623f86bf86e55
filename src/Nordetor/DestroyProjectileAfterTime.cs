/*
 * Destroys its GameObject once the serialized delay, in seconds counted from Start, has passed.
 */
using UnityEngine;
using System.Collections;

namespace Nordetor
{
    public class DestroyProjectileAfterTime : MonoBehaviour
    {
        [SerializeField] float _DestroyTime;
        IEnumerator Start()
        {
            yield return new WaitForSeconds(_DestroyTime);
            Destroy(gameObject);
        }
    }
}
