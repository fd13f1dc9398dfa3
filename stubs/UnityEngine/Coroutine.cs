// Stand-in for Unity's coroutines: YieldInstruction, WaitForSeconds, Coroutine (stepped after Update).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal bool _done;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _until;
        private int _frame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _owner = owner };
            c._stack.Push(routine);
            Engine.Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StepAll()
        {
            foreach (Coroutine c in Engine.Coroutines.ToArray())
            {
                bool waiting = c._wait is AsyncOperation op ? !op.isDone : c._wait is Coroutine inner ? !inner._done : Time.time < c._until;
                if (!c._done && !waiting && c._frame != Time.frameCount)
                {
                    c.Step();
                }
            }
            Engine.Coroutines.RemoveAll(c => c._done);
        }

        private void Step()
        {
            _frame = Time.frameCount;
            while (!_done)
            {
                if (!_owner || !_owner._gameObject.activeInHierarchy)
                {
                    _done = true;
                    break;
                }
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e, _owner, "Coroutine");
                    _done = true;
                    break;
                }
                if (!more)
                {
                    _stack.Pop();
                    _done = _stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                // Every other yielded value, a Unity yield instruction with its own timing
                // included, resumes only after a later frame's Update.
                _wait = top.Current;
                _until = _wait is WaitForSeconds w ? Time.time + w._seconds : 0f;
                break;
            }
        }
    }
}
