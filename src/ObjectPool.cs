using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.RalleVel
{
    /// <summary>
    /// Free slots hold an object and taken slots are null, so a null entry means that instance is
    /// out in the world.
    /// </summary>
    public class ObjectPool<TObject> : BetterBehaviour
        where TObject : BetterBehaviour
    {
        /// <summary>
        /// With a value of 5, an exhausted pool of 10 grows to 15, and picking continues from the
        /// new slots.
        /// </summary>
        [SerializeField]
        [Tooltip("Use 0 if you don't want to resize on demand, or the number of objects that you want to add to the pool")]
        protected int _resizeObjectPoolOnDemand = 0;
        /// <summary>
        /// When false, Initialize must be called before any pick, or _pool is still null.
        /// </summary>
        [SerializeField] private bool _initializeOnAwake = true;
        private TObject[] _pool = null;
        [SerializeField] protected TObject _objectPrefab = null;
        [SerializeField] protected int _objectPoolSize = 0;

        private void Awake()
        {
            if (_initializeOnAwake)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Pick an object from the pool, parent it and activate it
        /// </summary>
        public TObject PickFromPoolAndSetInWorld(Transform parent)
        {
            // Pick an object from the pool
            TObject obj = PickFromPool();
            if (obj == null) return null;

            // Set in world state
            obj.Transform.SetParent(parent, false);
            // SetParent with false keeps the prefab's local pose relative to the new parent.
            obj.gameObject.SetActive(true);

            return obj;
        }

        /// <summary>
        /// Pick an object from the pool, set in world and set in an specific position
        /// </summary>
        public TObject PickFromPoolAndSetInWorld(Transform parent, Vector3 position, bool worldPosition = false)
        {
            // Pick an object from the pool
            TObject obj = PickFromPoolAndSetInWorld(parent);
            if (obj == null) return null;

            // Set at position
            if (worldPosition)
            {
                obj.Transform.position = position;
            }
            else
            {
                obj.Transform.localPosition = position;
            }

            return obj;
        }

        /// <summary>
        /// Pick an object from the pool, set in world, position and rotation
        /// </summary>
        public TObject PickFromPoolAndSetInWorld(Transform parent, Vector3 position, Quaternion rotation, bool worldPosition = false)
        {
            // Pick an object from the pool
            TObject obj = PickFromPoolAndSetInWorld(parent);
            if (obj == null) return null;

            // Set at position and rotation
            if (worldPosition)
            {
                obj.Transform.position = position;
                obj.Transform.rotation = rotation;
            }
            else
            {
                obj.Transform.localPosition = position;
                obj.Transform.localRotation = rotation;
            }

            return obj;
        }

        /// <summary>
        /// Pick one of the objects from the pool
        /// </summary>
        public TObject PickFromPool(int i = 0)
        {
            TObject obj = null;
            // i is not reset after ResizePool, so the search resumes at the old length, where the
            // new instances start.
            while (obj == null)
            {
                for (; i < _pool.Length; i++)
                {
                    if (_pool[i] != null)
                    {
                        obj = _pool[i];
                        _pool[i] = null;
                        return obj;
                    }
                }

                // With on-demand resizing off, an empty pool gives null instead of growing.
                if (_resizeObjectPoolOnDemand <= 0)
                {
                    return null;
                }
                ResizePool();
            }

            return null;
        }

        /// <summary>
        /// Return the object to the pool
        /// </summary>
        public void ReturnToPool(TObject obj)
        {
            // Unparent and deactivate
            obj.Transform.SetParent(null, false);
            // The object is detached and hidden before it goes back into a free slot.
            obj.gameObject.SetActive(false);

            // Set back in pool
            for (int i = 0; i < _pool.Length; i++)
            {
                if (_pool[i] == null)
                {
                    _pool[i] = obj;
                    return;
                }
            }
        }

        /// <summary>
        /// Perform the initial instantiation of all the objects
        /// </summary>
        public void Initialize()
        {
            // Any pool already built is replaced without destroying its instances, so call Clear
            // first.
            _pool = new TObject[_objectPoolSize];
            for (int i = 0; i < _objectPoolSize; i++)
            {
                _pool[i] = Instantiate(_objectPrefab);
                _pool[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Destroy alll
        /// </summary>
        public void Clear()
        {
            if (_pool != null)
            {
                for (int i = 0; i < _objectPoolSize; i++)
                {
                    if (_pool[i] != null) Destroy(_pool[i].gameObject);
                }

                // After this, Initialize must run again before the next pick.
                _pool = null;
            }
        }

        /// <summary>
        /// Perform a resize increasing the size of the pool with '_resizeObjectPoolOnDemand' objects
        /// </summary>
        private void ResizePool()
        {
            TObject[] prevPool = _pool;

            // Resize
            _pool = new TObject[prevPool.Length + _resizeObjectPoolOnDemand];
            // Existing entries keep their indices, including null slots for objects still in use.
            prevPool.CopyTo(_pool, 0);

            // Instantiate new objects
            for (int i = prevPool.Length; i < _pool.Length; i++)
            {
                _pool[i] = Instantiate(_objectPrefab);
                _pool[i].gameObject.SetActive(false);
            }

            prevPool = null;
        }
    }
}
