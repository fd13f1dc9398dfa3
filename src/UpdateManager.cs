/*
 * Keeps a doubly linked list of IUpdatable components and calls OnUpdate on each, from head to
 * tail, in the manager's own Update. Each component owns an UpdateNodeInfo holding its neighbours,
 * and the manager keeps only the head and the tail. Adding and removing therefore never searches
 * the list. A null UpdateNode marks a component as unlisted. Before each walk, Update also stores
 * RealDeltaTime as the wall-clock seconds since the previous frame.
 */
using System;
using UnityEngine;

namespace com.RalleVel
{
    public class UpdateManager : Singleton<UpdateManager>
    {
        public float RealDeltaTime { get { return _realDeltaTime; } }

        private IUpdatable _firstNode;
        private IUpdatable _lastNode;
        private DateTime _lastUpdateDateTime;
        private float _realDeltaTime;

        public void Add(IUpdatable component)
        {
            // Either end being null is taken as an empty list, and the component becomes the only
            // node.
            if (_firstNode == null || _lastNode == null)
            {
                component.UpdateNode = new UpdateNodeInfo(null, null);
                _firstNode = component;
                _lastNode = component;
            }
            else
            {
                // Assumes the component is not already listed, since its links are simply
                // replaced. Appending C to A,B sets B.Next to C and makes C the tail.
                component.UpdateNode = new UpdateNodeInfo(_lastNode, null);
                _lastNode.UpdateNode.Next = component;
                _lastNode = component;
            }
        }

        /// <summary>
        /// Puts the component ahead of the current head, so it runs first on the next walk.
        /// </summary>
        public void AddFirst(IUpdatable component)
        {
            if (_firstNode == null || _lastNode == null)
            {
                component.UpdateNode = new UpdateNodeInfo(null, null);
                _firstNode = component;
                _lastNode = component;
            }
            else
            {
                component.UpdateNode = new UpdateNodeInfo(null, _firstNode);
                _firstNode.UpdateNode.Previous = component;
                _firstNode = component;
            }
        }

        public void AddBefore(IUpdatable component, IUpdatable before)
        {
            // before must already be listed. For A,B and AddBefore(C, B), C gets (A, B), then
            // A.Next and B.Previous both become C, giving A,C,B.
            component.UpdateNode = new UpdateNodeInfo(before.UpdateNode.Previous, before);
            if (before == _firstNode)
                _firstNode = component;
            else
                before.UpdateNode.Previous.UpdateNode.Next = component;

            before.UpdateNode.Previous = component;
        }

        public void AddAfter(IUpdatable component, IUpdatable after)
        {
            // If after is the tail, the new component becomes the tail; otherwise the following
            // node's Previous is pointed at it.
            component.UpdateNode = new UpdateNodeInfo(after, after.UpdateNode.Next);
            if (after == _lastNode)
                _lastNode = component;
            else
                after.UpdateNode.Next.UpdateNode.Previous = component;

            after.UpdateNode.Next = component;
        }

        public void Remove(IUpdatable component)
        {
            // Removing an unlisted component does nothing, so repeated removal is harmless.
            if (component.UpdateNode == null)
            {
                return;
            }

            if (component != _firstNode)
                component.UpdateNode.Previous.UpdateNode.Next = component.UpdateNode.Next;
            else
                _firstNode = component.UpdateNode.Next;

            // Removing the sole node leaves both head and tail null, which Add treats as empty.
            if (component != _lastNode)
                component.UpdateNode.Next.UpdateNode.Previous = component.UpdateNode.Previous;
            else
                _lastNode = component.UpdateNode.Previous;

            // A null UpdateNode tells the walk in Update that this item removed itself during its
            // call.
            component.UpdateNode = null;
        }

        private void Start()
        {
            _lastUpdateDateTime = DateTime.Now;
        }

        private void Update()
        {
            // Seconds between two DateTime.Now stamps; a 33 ms frame gives about 0.033. The first
            // frame measures from Start.
            _realDeltaTime = (float)(DateTime.Now.Subtract(_lastUpdateDateTime)).TotalSeconds;
            _lastUpdateDateTime = DateTime.Now;

            for (IUpdatable item = _firstNode, next; item != null; item = next)
            {
                // The next node is read first so an item can remove itself during OnUpdate without
                // breaking the walk; if the item is still listed, the next node is read again after
                // the call in case the following node was removed.
                next = item.UpdateNode.Next;
                item.OnUpdate();
                if (item.UpdateNode != null)
                    next = item.UpdateNode.Next;
            }
        }
    }

    /// <summary>
    /// Link pair stored on each component: Previous is null on the head and Next is null on the
    /// tail.
    /// </summary>
    public class UpdateNodeInfo
    {
        public UpdateNodeInfo(IUpdatable previous, IUpdatable next) { _previous = previous; _next = next; }

        public IUpdatable Previous { get { return _previous; } set { _previous = value; } }
        public IUpdatable Next { get { return _next; } set { _next = value; } }

        private IUpdatable _previous;
        private IUpdatable _next;
    }
}
