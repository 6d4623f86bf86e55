/*
 * Shows a pooled decal for a set time, then returns it to its pool. Awake records the projector's
 * starting size, so InitializeDecal scales from that base on every reuse instead of compounding,
 * and it restores full opacity. RetrieveFromPool places and activates the object and starts the
 * timer coroutine. The timer fades the decal over the last fifth of its time and then calls
 * ReturnToPool, which stops the timer, deactivates the object and reports the key and priority
 * through the callback from Initialize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Nordetor.Interfaces;
using UnityEngine.Rendering.Universal;
using System;
using Nordetor;

namespace Nordetor.Management
{
    public class DecalPooledObject : MonoBehaviour, IPoolable
    {
        #region Variables
        [SerializeField] DecalProjector _decal;

        private Action<IPoolable, PoolTpe, int> returnToPool;
        private PoolTpe key;
        private int poolPriority;
        private Vector3 StartingDecalSize;
        #endregion Variables


        private void Awake()
        {
            StartingDecalSize = _decal.size; //initial size
        }
        public void InitializeDecal(float scale)
        {
            _decal.size = StartingDecalSize * scale;
            _decal.fadeFactor = 1.0f;
        }
        public void Initialize(Action<IPoolable, PoolTpe, int> returnAction, PoolTpe key)
        {
            returnToPool = returnAction;
            this.key = key;
        }

        private IEnumerator WaitForTime(float time) 
        {
            float clock = 0.0f;
            while (clock < 1.0f)
            {
                // clock is the elapsed fraction of time: with time 5, each frame adds deltaTime /
                // 5 until it reaches 1.
                clock += Time.deltaTime / time;//plays for time seconds

                // Maps clock 0.8..1.0 onto fade 1..0: at 0.9, 1 - (4.5 - 4) = 0.5.
                if (clock > 0.8f)//decal fading
                    _decal.fadeFactor = 1.0f - ((clock * 5.0f) - 4.0f);

                yield return null;
            }
            ReturnToPool();
        }

        public void ReturnToPool()
        {
            if (this == null)
                return;
            StopAllCoroutines();
            gameObject.SetActive(false);
            returnToPool?.Invoke(this, key, poolPriority);
        }
        public T RetrieveFromPool<T>(Vector3 pos, Quaternion rot, int poolPriority, float time = 60.0f) where T : Component {
            this.poolPriority = poolPriority;

            transform.position = pos;
            transform.rotation = rot;

            gameObject.SetActive(true);
            StartCoroutine(WaitForTime(time));
            return this as T;
        }
    }
}
