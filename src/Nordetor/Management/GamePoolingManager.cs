using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Nordetor.Interfaces;

namespace Nordetor.Management
{
    //THIS HAS TO BE INITIALIZED BEFORE ANY AWAKE(). I Put it in the Load script for this reason
    public class GamePoolingManager : GenericMonoBehaviourSingleton<GamePoolingManager>
    {
        /// <summary>
        /// Inspector settings for one pool: the total object cap and one entry per priority level.
        /// </summary>
        [Serializable]
        public struct PoolData
        {
            public PoolTpe PoolType;
            [Min(1)]
            public int MaxObjects;

            public PriorityData[] PriorityData;
        }
        [Serializable]
        public struct PriorityData
        {
            [SerializeField]private string description;
            [Min(1)]
            public int MaxObjects;
        }

        [Header("Pool Data")]
        [SerializeField]private PoolData[] poolData;

        /// <summary>
        /// One runtime pool per poolData entry, in the same order.
        /// </summary>
        private List<PooledObjectInfo> ObjectPools = new List<PooledObjectInfo>();
        /// <summary>
        /// Indexed by (int)PoolTpe when objects are spawned, so poolData has to be listed in enum
        /// declaration order with no gaps.
        /// </summary>
        private List<GameObject> PoolingParents = new List<GameObject>();

        private PoolTpe PoolingTYpe;

        protected override void OnSingletonAwake()
        {
            base.OnSingletonAwake();

            // Lambda subscription that is never removed; a second instance of this manager would
            // subscribe again.
            SceneManager.activeSceneChanged += (x, y) => ActiveSceneChange();


            #region ObjectCreation

            PoolingParents.Clear(); 

            for (int i = 0; i < poolData.Length; ++i)
            {
                //object parents to keep inside hierachy clean
                GameObject parentObject = new GameObject(poolData[i].PoolType.ToString());
                parentObject.transform.parent = transform;
                PoolingParents.Add(parentObject);

                //define how poolData is to be intialized
                PooledObjectInfo obj = new PooledObjectInfo { PoolType = poolData[i].PoolType, MaxPoolObjects = poolData[i].MaxObjects, PriorityData = poolData[i].PriorityData, ActiveObjectLists = new List<IPoolable>[poolData[i].PriorityData.Length] }; //super long line. Whatever. works as simple class defination

                //intialize priorty lists
                for (int j = 0; j < poolData[i].PriorityData.Length; j++)
                {
                    obj.ActiveObjectLists[j] = new List<IPoolable>();
                }
                ObjectPools.Add(obj);   //add data to list of Object pools
            }

            #endregion ObjectCreation
        }

        //return all active objects to pool
        private void ActiveSceneChange()
        {
            for (int i = 0; i < ObjectPools.Count; ++i)
            {
                for (int j = ObjectPools[i].ActiveObjectLists.Length - 1; j >= 0; --j)
                {
                    if (ObjectPools[i].ActiveObjectLists[j] != null)
                    {
                        // Walks backwards because ReturnToPool takes the object out of this same
                        // list.
                        for (int k = ObjectPools[i].ActiveObjectLists[j].Count - 1; k >= 0; --k)
                        {
                            ObjectPools[i].ActiveObjectLists[j][k].ReturnToPool();
                        }
                    }
                }
            }
        }

        //DO NOT MODIFY RETURN DATA USE THIS ONLY AS A SPAWNER
        public AttachtedComponent SpawnObject<AttachtedComponent>(GameObject obj, int poolPrriority, Vector3 pos, Quaternion rot, float time = 60.0f, PoolTpe type = PoolTpe.Generic) where AttachtedComponent : Component
        {
            PooledObjectInfo pool = ObjectPools.Find(p => p.PoolType == type);

            if (pool == null)
            {
                Debug.LogError("No Pool Found for " + type + this);
                return null;
            }

            #region Retrieval Logic

            IPoolable selectedObject = null;    //iterate and find first not null

            // Destroyed objects read as null only through UnityEngine.Object, so they are skipped
            // here and left in the list.
            foreach (IPoolable poolableObject in pool.InactiveObjects)  
            {
                if (poolableObject as UnityEngine.Object != null)
                {
                    selectedObject = poolableObject;
                    break;
                }
            }

            //if selecteded object is priority 2 (3, 4..) will check all lists and return, find object with lowest possible priority and return that back
            if (pool.ActiveObjectLists[poolPrriority].Count >= pool.PriorityData[poolPrriority].MaxObjects)
            {
                #region Retrieval By Priority
                pool.ActiveObjectLists[poolPrriority][0].ReturnToPool();
                // After ReturnToPool, the object just returned sits at the back of the list, so
                // index 0 may hold a different inactive object.
                selectedObject = pool.InactiveObjects[0];
                pool.InactiveObjects.Remove(selectedObject);
                #endregion Retrieval By Priority
            }

            //if no selected object and has space for a new one spawn it in
            if (selectedObject == null)
            {
                if (pool.TotalPoolObjects < pool.MaxPoolObjects)
                {
                    // Grows the pool until it reaches MaxPoolObjects; the prefab must carry an
                    // IPoolable component.
                    selectedObject = Instantiate(obj, PoolingParents[(int)type].transform).GetComponent<IPoolable>();
                    selectedObject.Initialize(ReturnObjectToPool, type);
                    pool.TotalPoolObjects++;
                }
                else   //else, check all priority levels above your selected one fn, look at highest
                {
                    // Takes the oldest object from the lowest priority that has one, never going
                    // past the requested level; if none has one, the result is null.
                    for (int i = pool.ActiveObjectLists.Length - 1; i >= poolPrriority; --i)
                    {
                        if (pool.ActiveObjectLists[i].Count > 0)
                        {
                            pool.ActiveObjectLists[i][0].ReturnToPool(); //sets to inactive list also
                            selectedObject = pool.InactiveObjects[0];
                            pool.InactiveObjects.Remove(selectedObject);
                            break;
                        }
                    }
                }
            }
            else //else if object was found in inacive list
            {
                pool.InactiveObjects.Remove(selectedObject);
            }
            #endregion Retrieval Logic

            //at this point there is hopefully an object to be used for retrieval
            if (selectedObject != null)
            {
                pool.ActiveObjectLists[poolPrriority].Add(selectedObject);
                // The component is looked up with an "as" cast, so T must be the pooled object's
                // own type, or null comes back.
                return selectedObject.RetrieveFromPool<AttachtedComponent>(pos, rot, poolPrriority, time);
            }
            return null;
        }
        //Sets to inactive and returns to parent when disable is called or time runs out
        public void ReturnObjectToPool(IPoolable obj, PoolTpe key, int priority)
        {
            PooledObjectInfo pool = ObjectPools.Find(p => p.PoolType == key);

            if (pool == null)
            {
                Debug.LogError("Release Not Pooled");
                return;
            }

            pool.ActiveObjectLists[priority].Remove(obj);   //removes from prroity list
            pool.InactiveObjects.Add(obj);  //adds to the back of working list
        }
    }

    [Tooltip("Single Pool")]
    public class PooledObjectInfo
    {
        public PoolTpe PoolType;

        public int MaxPoolObjects;
        public int TotalPoolObjects = 0;

        /// <summary>
        /// Index is the priority; each list's order is the eviction order, with index 0 the oldest.
        /// </summary>
        public List<IPoolable>[] ActiveObjectLists; // .Count for priority selection. Needs x lists for each list x=priority
        public GamePoolingManager.PriorityData[] PriorityData;

        public List<IPoolable> InactiveObjects = new List<IPoolable>(); //Pop's the first object in the scene here.
        
    }
}
