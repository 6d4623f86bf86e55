/*
 * Pool member that shows a visual effect for a limited time. RetrieveFromPool stores the pool
 * priority, places and activates the object, and starts a timer (60 seconds by default) that hands
 * the object back. PlayVisualEffect swaps in an effect asset and plays it. Given a follow
 * transform, it also copies that transform's position and rotation every frame, and returns the
 * object as soon as that transform is destroyed. Every return goes through ReturnToPool, which
 * reports the key from Initialize and the stored priority to the pool's callback.
 */
using System;
using System.Collections;
using Nordetor.Interfaces;
using UnityEngine;
using UnityEngine.VFX;

namespace Nordetor.Management
{
    /// <summary>
    /// Pooled visual effect that returns itself after its lifetime, or sooner when its follow
    /// target is destroyed.
    /// </summary>
    public class VFXPooledObject : MonoBehaviour, IPoolable
    {
        [SerializeField] VisualEffect _visualEffect;

        private Action<IPoolable, PoolTpe, int> returnToPool;
        private PoolTpe key;
        private int poolPriority;

        public void Initialize(Action<IPoolable, PoolTpe, int> returnAction, PoolTpe key)
        {
            returnToPool = returnAction;
            this.key = key;
        }

        private IEnumerator WaitForDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            ReturnToPool();
        }
        private IEnumerator FollowTarget(Transform followTarget)
        {
            while (followTarget != null)
            {
                transform.position = followTarget.position;
                transform.rotation = followTarget.rotation;
                yield return null;
            }
            ReturnToPool();
        }
        public void ReturnToPool()
        {
            // Unity's overloaded == makes this true once the object has been destroyed, so a late
            // call from a coroutine or the pool does nothing.
            if (this == null)
                return;
            // Stopping the coroutines first keeps the lifetime timer and the follow loop from
            // returning the object a second time.
            StopAllCoroutines();
            gameObject.SetActive(false);
            // Without a prior Initialize the callback is null, and the object is only deactivated.
            returnToPool?.Invoke(this, key, poolPriority);
        }
        public T RetrieveFromPool<T>(Vector3 pos, Quaternion rot, int poolPriority, float time = 60.0f) where T : Component
        {
            this.poolPriority = poolPriority;

            transform.position = pos;
            transform.rotation = rot;

            gameObject.SetActive(true);
            StartCoroutine(WaitForDelay(time));
            return this as T;
        }

        public void PlayVisualEffect(VisualEffectAsset visualEffectAsset, in Transform follow)
        {
            _visualEffect.visualEffectAsset = visualEffectAsset;
            _visualEffect.Play();

            if (follow != null)
            {
                StartCoroutine(FollowTarget(follow));
            }
        }
    }
}
