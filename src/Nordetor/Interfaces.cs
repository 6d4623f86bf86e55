/*
 * Declares the pool categories and the contract a pooled component follows: set up with a return
 * callback and its category, fetched with position, rotation and priority, then returned.
 */
using System;
using UnityEngine;

namespace Nordetor
{
    namespace Interfaces
    {
        public enum PoolTpe
        {
            SFX = 0, VFX = 1, Decal = 2, Generic = 3
        }
        public interface IPoolable
        {
            void Initialize(Action<IPoolable, PoolTpe, int> returnAction, PoolTpe key);
            T RetrieveFromPool<T>(Vector3 pos, Quaternion rot, int poolPrriority, float time = 60f) where T : Component;
            void ReturnToPool();
        }
    }
}
