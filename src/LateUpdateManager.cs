/*
 * Keeps a doubly linked list of ILateUpdatable components and calls OnLateUpdate on each, from
 * head to tail, in Unity's LateUpdate. Each component carries its own links in a
 * LateUpdateNodeInfo, while the manager tracks only the head and the tail. Insertion and removal
 * are therefore constant-time pointer changes. A null node info marks a component as unlisted.
 * RealDeltaTime is refreshed in Update, so it is ready before the walk runs in the same frame.
 */
using System;
using UnityEngine;

namespace com.RalleVel
{
    public class LateUpdateManager : Singleton<LateUpdateManager>
    {
        public float RealDeltaTime { get { return _realDeltaTime; } }

        private ILateUpdatable _firstNode;
        private ILateUpdatable _lastNode;
        private DateTime _lastUpdateDateTime;
        private float _realDeltaTime;

        public void Add(ILateUpdatable component)
        {
            // A null head or tail counts as an empty list, so the component becomes the only node.
            if (_firstNode == null || _lastNode == null)
            {
                component.LateUpdateNode = new LateUpdateNodeInfo(null, null);
                _firstNode = component;
                _lastNode = component;
            }
            else
            {
                // The component must not already be listed, since its links are overwritten.
                // Appending C to A,B links B.Next to C and makes C the new tail.
                component.LateUpdateNode = new LateUpdateNodeInfo(_lastNode, null);
                _lastNode.LateUpdateNode.Next = component;
                _lastNode = component;
            }
        }

        /// <summary>
        /// Links the component in front of the current head, so it runs before all others on the
        /// next walk.
        /// </summary>
        public void AddFirst(ILateUpdatable component)
        {
            if (_firstNode == null || _lastNode == null)
            {
                component.LateUpdateNode = new LateUpdateNodeInfo(null, null);
                _firstNode = component;
                _lastNode = component;
            }
            else
            {
                component.LateUpdateNode = new LateUpdateNodeInfo(null, _firstNode);
                _firstNode.LateUpdateNode.Previous = component;
                _firstNode = component;
            }
        }

        public void AddBefore(ILateUpdatable component, ILateUpdatable before)
        {
            // before must be listed, because its node info is read. For A,B and AddBefore(C, B), C
            // gets (A, B), then A.Next and B.Previous both point to C, giving A,C,B.
            component.LateUpdateNode = new LateUpdateNodeInfo(before.LateUpdateNode.Previous, before);
            if (before == _firstNode)
                _firstNode = component;
            else
                before.LateUpdateNode.Previous.LateUpdateNode.Next = component;

            before.LateUpdateNode.Previous = component;
        }

        public void AddAfter(ILateUpdatable component, ILateUpdatable after)
        {
            // If after is the tail, the new component takes over as tail; otherwise the old
            // following node's Previous is repointed.
            component.LateUpdateNode = new LateUpdateNodeInfo(after, after.LateUpdateNode.Next);
            if (after == _lastNode)
                _lastNode = component;
            else
                after.LateUpdateNode.Next.LateUpdateNode.Previous = component;

            after.LateUpdateNode.Next = component;
        }

        public void Remove(ILateUpdatable component)
        {
            // A component with no node info is not listed, so removing it again is a no-op.
            if (component.LateUpdateNode == null)
            {
                return;
            }

            if (component != _firstNode)
                component.LateUpdateNode.Previous.LateUpdateNode.Next = component.LateUpdateNode.Next;
            else
                _firstNode = component.LateUpdateNode.Next;

            // When the removed node was the only one, head and tail both become null, leaving the
            // list empty for Add.
            if (component != _lastNode)
                component.LateUpdateNode.Next.LateUpdateNode.Previous = component.LateUpdateNode.Previous;
            else
                _lastNode = component.LateUpdateNode.Previous;

            // Nulling the links is what the walk in LateUpdate checks to tell whether an item
            // removed itself.
            component.LateUpdateNode = null;
        }

        private void Start()
        {
            _lastUpdateDateTime = DateTime.Now;
        }

        /// <summary>
        /// Only the timing is refreshed here. Unity runs LateUpdate after every Update in a frame,
        /// so the listed items see this frame's RealDeltaTime.
        /// </summary>
        private void Update()
        {
            // Wall-clock seconds between frames from DateTime.Now; a 20 ms frame yields about
            // 0.02. The first value counts from Start.
            _realDeltaTime = (float)(DateTime.Now.Subtract(_lastUpdateDateTime)).TotalSeconds;
            _lastUpdateDateTime = DateTime.Now;
        }

        private void LateUpdate()
        {
            for (ILateUpdatable item = _firstNode, next; item != null; item = next)
            {
                // The next node is read first so an item can remove itself during OnLateUpdate
                // without breaking the walk; if the item is still listed, the next node is read
                // again after the call in case the following node was removed.
                next = item.LateUpdateNode.Next;
                item.OnLateUpdate();
                if (item.LateUpdateNode != null)
                    next = item.LateUpdateNode.Next;
            }
        }
    }

    /// <summary>
    /// Holds a component's neighbours in the list: Previous is null on the head and Next is null on
    /// the tail.
    /// </summary>
    public class LateUpdateNodeInfo
    {
        public LateUpdateNodeInfo(ILateUpdatable previous, ILateUpdatable next) { _previous = previous; _next = next; }

        public ILateUpdatable Previous { get { return _previous; } set { _previous = value; } }
        public ILateUpdatable Next { get { return _next; } set { _next = value; } }

        private ILateUpdatable _previous;
        private ILateUpdatable _next;
    }
}
