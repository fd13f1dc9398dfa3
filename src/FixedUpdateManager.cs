/*
 * Keeps a doubly linked list of IFixedUpdatable components and calls OnFixedUpdate on each, from
 * head to tail, once per Unity Update frame. Each component stores its own links in a
 * FixedUpdateNodeInfo, and the manager holds only the head and the tail. Because of that, every
 * insert and remove runs in constant time without searching. A component whose node info is null
 * counts as unlisted, which both Remove and the walk rely on. The same Update also records
 * RealDeltaTime, the wall-clock seconds since the previous frame.
 */
using System;
using UnityEngine;

namespace com.RalleVel
{
    public class FixedUpdateManager : Singleton<FixedUpdateManager>
    {
        public float RealDeltaTime { get { return _realDeltaTime; } }

        private IFixedUpdatable _firstNode;
        private IFixedUpdatable _lastNode;
        private DateTime _lastUpdateDateTime;
        private float _realDeltaTime;

        public void Add(IFixedUpdatable component)
        {
            // If either end is null the list is treated as empty, so the component becomes both
            // head and tail with no neighbours.
            if (_firstNode == null || _lastNode == null)
            {
                component.FixedUpdateNode = new FixedUpdateNodeInfo(null, null);
                _firstNode = component;
                _lastNode = component;
            }
            else
            {
                // Expects a component that is not already listed, because its old links are
                // replaced rather than unlinked. Appending C to A,B sets B.Next to C and makes C
                // the tail.
                component.FixedUpdateNode = new FixedUpdateNodeInfo(_lastNode, null);
                _lastNode.FixedUpdateNode.Next = component;
                _lastNode = component;
            }
        }

        /// <summary>
        /// Mirrors Add but links the component ahead of the current head, so it is called first in
        /// the next walk.
        /// </summary>
        public void AddFirst(IFixedUpdatable component)
        {
            if (_firstNode == null || _lastNode == null)
            {
                component.FixedUpdateNode = new FixedUpdateNodeInfo(null, null);
                _firstNode = component;
                _lastNode = component;
            }
            else
            {
                component.FixedUpdateNode = new FixedUpdateNodeInfo(null, _firstNode);
                _firstNode.FixedUpdateNode.Previous = component;
                _firstNode = component;
            }
        }

        public void AddBefore(IFixedUpdatable component, IFixedUpdatable before)
        {
            // before must already be listed, since its node info is read here. For A,B and
            // AddBefore(C, B), C gets links (A, B), then A.Next and B.Previous both become C,
            // giving A,C,B.
            component.FixedUpdateNode = new FixedUpdateNodeInfo(before.FixedUpdateNode.Previous, before);
            if (before == _firstNode)
                _firstNode = component;
            else
                before.FixedUpdateNode.Previous.FixedUpdateNode.Next = component;

            before.FixedUpdateNode.Previous = component;
        }

        public void AddAfter(IFixedUpdatable component, IFixedUpdatable after)
        {
            // Mirrors AddBefore: if after is the tail, the new component becomes the tail instead
            // of a following node being patched.
            component.FixedUpdateNode = new FixedUpdateNodeInfo(after, after.FixedUpdateNode.Next);
            if (after == _lastNode)
                _lastNode = component;
            else
                after.FixedUpdateNode.Next.FixedUpdateNode.Previous = component;

            after.FixedUpdateNode.Next = component;
        }

        public void Remove(IFixedUpdatable component)
        {
            // Unlisted components are ignored, so a second Remove of the same component does
            // nothing.
            if (component.FixedUpdateNode == null)
            {
                return;
            }

            if (component != _firstNode)
                component.FixedUpdateNode.Previous.FixedUpdateNode.Next = component.FixedUpdateNode.Next;
            else
                _firstNode = component.FixedUpdateNode.Next;

            // Removing the only node sets both head and tail to null, which Add then treats as an
            // empty list.
            if (component != _lastNode)
                component.FixedUpdateNode.Next.FixedUpdateNode.Previous = component.FixedUpdateNode.Previous;
            else
                _lastNode = component.FixedUpdateNode.Previous;

            // Clearing the links marks the component as unlisted, which the walk in Update checks
            // after each call.
            component.FixedUpdateNode = null;
        }

        private void Start()
        {
            _lastUpdateDateTime = DateTime.Now;
        }

        private void Update()
        {
            // Difference of two DateTime.Now stamps, in seconds; a 16 ms gap gives about 0.016.
            // The first frame measures from the stamp taken in Start.
            _realDeltaTime = (float)(DateTime.Now.Subtract(_lastUpdateDateTime)).TotalSeconds;
            _lastUpdateDateTime = DateTime.Now;

            for (IFixedUpdatable item = _firstNode, next; item != null; item = next)
            {
                // The next node is read before the call, so an item can remove itself during its
                // own call without ending the walk; if the item is still listed, the next node is
                // read again after the call in case the following node was removed.
                next = item.FixedUpdateNode.Next;
                item.OnFixedUpdate();
                if (item.FixedUpdateNode != null)
                    next = item.FixedUpdateNode.Next;
            }
        }
    }

    /// <summary>
    /// Per-component link pair: Previous is null on the head and Next is null on the tail.
    /// </summary>
    public class FixedUpdateNodeInfo
    {
        public FixedUpdateNodeInfo(IFixedUpdatable previous, IFixedUpdatable next) { _previous = previous; _next = next; }

        public IFixedUpdatable Previous { get { return _previous; } set { _previous = value; } }
        public IFixedUpdatable Next { get { return _next; } set { _next = value; } }

        private IFixedUpdatable _previous;
        private IFixedUpdatable _next;
    }
}
