/*
 * Plays a pooled sound and hands itself back to its pool when done. The pooling manager calls
 * Initialize with its return callback and pool key, then RetrieveFromPool places and activates the
 * object. SetAudio has the audio manager configure the AudioSource, starts a timer for the clip's
 * playback length, and follows a target each frame when one is given. When the timer ends or the
 * target is destroyed, ReturnToPool runs: it stops both coroutines, deactivates the object and
 * reports the key and priority.
 */
using System;
using System.Collections;
using Nordetor.Interfaces;
using UnityEngine;
namespace Nordetor.Management
{
    public class AudioPooledObject : MonoBehaviour, IPoolable
    {
        [SerializeField] AudioSource source;

        private Action<IPoolable, PoolTpe, int> returnToPool;
        private Coroutine delay;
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
            if (followTarget != null)
            {
                while (followTarget != null)
                {
                    transform.position = followTarget.position;
                    yield return null;
                }
            }
            ReturnToPool();
        }
        public void ReturnToPool()
        {
            // Unity's overloaded null check is true once this object is destroyed, so a late
            // callback does nothing.
            if (this == null)
                return;
            StopAllCoroutines();
            gameObject.SetActive(false);
            returnToPool?.Invoke(this, key, poolPriority);
        }
        public T RetrieveFromPool<T>(Vector3 pos, Quaternion rot, int poolPriority, float time = 60.0f) where T : Component
        {
            this.poolPriority = poolPriority;

            transform.position = pos;
            transform.rotation = rot;

            gameObject.SetActive(true);
            return this as T;
        }

        public void SetAudio(in AudioParams audioParams, in Transform followTarget)
        {
            GenericMonoBehaviourSingleton<GameAudioManager>.Instance.SetSoundSource(audioParams, source);

            // Playback time shrinks as pitch rises: a 2 s clip at pitch 2 returns after 1 s.
            delay = StartCoroutine(WaitForDelay(source.clip.length / source.pitch));

            if (followTarget != null)
            {
                StartCoroutine(FollowTarget(followTarget));
            }
        }
    }
}
