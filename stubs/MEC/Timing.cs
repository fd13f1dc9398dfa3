// Stand-in for More Effective Coroutines (MEC): IEnumerator<float> coroutines run on the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int _id;

        internal CoroutineHandle(int id)
        {
            _id = id;
        }

        internal int Id => _id;

        public bool IsValid => _id != 0;

        public bool IsRunning => Timing.IsRunning(this);

        public bool Equals(CoroutineHandle other) => _id == other._id;

        public override bool Equals(object obj) => obj is CoroutineHandle other && Equals(other);

        public override int GetHashCode() => _id;

        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) => a._id == b._id;

        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) => a._id != b._id;
    }

    // Real MEC's Timing is a MonoBehaviour; the game only calls its statics.
    public static class Timing
    {
        private sealed class Routine
        {
            public int Id;
            public IEnumerator<float> Body;
            public float ResumeAt;
            public int WaitingOn;
            public bool Paused;
            public bool Done;
        }

        private static readonly List<Routine> _routines = new List<Routine>();
        private static int _nextId;
        private static int _pendingWait;
        private static bool _hooked;

        public static float LocalTime { get; private set; }

        public static float DeltaTime { get; private set; }

        // Yield values: "resume when LocalTime reaches this"; anything not in the future resumes next frame.
        public static float WaitForOneFrame => float.NegativeInfinity;

        public static float WaitForSeconds(float seconds)
        {
            return LocalTime + seconds;
        }

        public static float WaitUntilDone(CoroutineHandle handle)
        {
            if (!IsRunning(handle))
            {
                return 0f;
            }
            _pendingWait = handle.Id;
            return float.NaN;
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null)
            {
                return default;
            }
            Hook();
            var routine = new Routine { Id = ++_nextId, Body = coroutine };
            _routines.Add(routine);
            Step(routine);
            return new CoroutineHandle(routine.Id);
        }

        public static CoroutineHandle CallDelayed(float delay, Action action)
        {
            return RunCoroutine(Delayed(delay, action));
        }

        public static CoroutineHandle CallDelayed(float delay, Action action, GameObject cancelWith)
        {
            return RunCoroutine(Delayed(delay, action).CancelWith(cancelWith));
        }

        public static CoroutineHandle CallPeriodically(float timeframe, float period, Action action, Action onDone = null)
        {
            return RunCoroutine(Periodically(timeframe, period, action, onDone));
        }

        public static bool IsRunning(CoroutineHandle handle)
        {
            return Find(handle) != null;
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            Routine routine = Find(handle);
            if (routine == null)
            {
                return 0;
            }
            Finish(routine);
            return 1;
        }

        public static int PauseCoroutines(CoroutineHandle handle)
        {
            return SetPaused(handle, true);
        }

        public static int ResumeCoroutines(CoroutineHandle handle)
        {
            return SetPaused(handle, false);
        }

        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
        }

        private static IEnumerator<float> Delayed(float delay, Action action)
        {
            yield return WaitForSeconds(delay);
            action?.Invoke();
        }

        private static IEnumerator<float> Periodically(float timeframe, float period, Action action, Action onDone)
        {
            float end = LocalTime + timeframe;
            while (true)
            {
                yield return WaitForSeconds(period);
                if (LocalTime > end)
                {
                    break;
                }
                action?.Invoke();
            }
            onDone?.Invoke();
        }

        private static int SetPaused(CoroutineHandle handle, bool paused)
        {
            Routine routine = Find(handle);
            if (routine == null)
            {
                return 0;
            }
            routine.Paused = paused;
            return 1;
        }

        private static Routine Find(CoroutineHandle handle)
        {
            if (!handle.IsValid)
            {
                return null;
            }
            foreach (Routine routine in _routines)
            {
                if (routine.Id == handle.Id && !routine.Done)
                {
                    return routine;
                }
            }
            return null;
        }

        private static void Hook()
        {
            if (_hooked)
            {
                return;
            }
            _hooked = true;
            Engine.OnUpdate += Update;
            Engine.OnReset += Reset;
        }

        private static void Reset()
        {
            foreach (Routine routine in _routines)
            {
                routine.Done = true;
            }
            _routines.Clear();
            LocalTime = 0f;
            DeltaTime = 0f;
            _pendingWait = 0;
            // Engine.Reset may also clear its events; subscribe again on the next use.
            Engine.OnUpdate -= Update;
            Engine.OnReset -= Reset;
            _hooked = false;
        }

        /// <summary>
        /// In this stub every coroutine runs here, once per Engine.OnUpdate tick, using
        /// Time.deltaTime. MEC's other segments, such as FixedUpdate and LateUpdate, are not
        /// modelled, and no RunCoroutine overload takes a segment.
        /// </summary>
        private static void Update()
        {
            DeltaTime = Time.deltaTime;
            LocalTime += DeltaTime;
            foreach (Routine routine in _routines.ToArray())
            {
                if (!routine.Done && !routine.Paused && routine.WaitingOn == 0 && !(routine.ResumeAt > LocalTime))
                {
                    Step(routine);
                }
            }
            _routines.RemoveAll(r => r.Done);
        }

        private static void Step(Routine routine)
        {
            bool more;
            _pendingWait = 0;
            try
            {
                more = routine.Body.MoveNext();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                more = false;
            }
            int waitFor = _pendingWait;
            _pendingWait = 0;
            if (routine.Done)
            {
                return;
            }
            if (!more)
            {
                Finish(routine);
                return;
            }
            float next = routine.Body.Current;
            if (float.IsNaN(next) && waitFor != 0 && waitFor != routine.Id && Find(new CoroutineHandle(waitFor)) != null)
            {
                routine.WaitingOn = waitFor;
            }
            else
            {
                routine.ResumeAt = float.IsNaN(next) ? 0f : next;
            }
        }

        private static void Finish(Routine routine)
        {
            routine.Done = true;
            foreach (Routine other in _routines)
            {
                if (other.WaitingOn == routine.Id)
                {
                    other.WaitingOn = 0;
                    other.ResumeAt = float.NegativeInfinity;
                }
            }
        }
    }
}
