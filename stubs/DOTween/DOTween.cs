// Stand-in for DOTween's core: tweens and sequences advanced by the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG
{
    internal static class NamespaceMarker { }
}

namespace DG.Tweening.Core
{
    internal static class NamespaceMarker { }
}

namespace DG.Tweening.Plugins.Options
{
    internal static class NamespaceMarker { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType
    {
        Restart, Yoyo, Incremental
    }

    public enum RotateMode
    {
        Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd
    }

    public abstract class Tween
    {
        internal object _target;
        internal float _duration;
        internal int _loops = 1;
        internal LoopType _loopType;
        internal Ease _ease;
        internal bool _active = true;
        internal bool _playing = true;
        internal bool _started;
        internal bool _complete;
        internal bool _sequenced;
        internal float _elapsed;
        internal int _doneLoops;
        internal TweenCallback _onComplete;
        internal TweenCallback _onStepComplete;

        internal float FullDuration => _loops < 0 ? float.PositiveInfinity : _duration * _loops;

        internal bool TargetDestroyed => _target is UnityEngine.Object obj && obj == null;

        // One loop's value at eased fraction t (position pos seconds into loop number loop).
        internal abstract void Apply(float t, float pos, int loop);

        internal virtual void Startup()
        {
        }

        // Back to its first loop for a restarting sequence; start values stay as captured.
        internal virtual void ResetState()
        {
            _complete = false;
            _doneLoops = 0;
            _elapsed = 0f;
        }

        // Moves the tween to `total` seconds after its start, raising step and complete callbacks on the way.
        internal void Goto(float total)
        {
            if (!_active || _complete)
            {
                return;
            }
            if (!_started)
            {
                _started = true;
                Startup();
            }
            bool finish = _duration <= 0f || total >= FullDuration;
            int loopsDone = finish ? Math.Max(_loops, 1) : (int)(total / _duration);
            while (_doneLoops < loopsDone)
            {
                _doneLoops++;
                Render(_doneLoops - 1, _duration);
                if (!_active)
                {
                    return;
                }
                Invoke(_onStepComplete);
                if (!_active)
                {
                    return;
                }
            }
            if (finish)
            {
                _complete = true;
                Invoke(_onComplete);
                if (!_sequenced)
                {
                    _active = false;
                }
                return;
            }
            Render(loopsDone, loopsDone == 0 ? total : total - loopsDone * _duration);
        }

        private void Render(int loop, float pos)
        {
            float fraction = float.IsInfinity(_duration) ? 0f : _duration <= 0f ? 1f : pos / _duration;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1 && !float.IsInfinity(_duration))
            {
                fraction = 1f - fraction;
                pos = _duration - pos;
            }
            Apply(Easing.Evaluate(_ease, fraction), pos, loop);
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            _ease = Ease.OutQuad;
        }
    }

    // A value moved from its value at start-up to an end value; `lerp` may add extra motion (jumps, punches).
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly T _end;
        private readonly Func<T, T, float, T> _lerp;
        private T _start;

        public ValueTweener(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            _target = target;
            _getter = getter;
            _setter = setter;
            _end = end;
            _duration = duration;
            _lerp = lerp;
            TweenRunner.Add(this);
        }

        internal override void Startup()
        {
            _start = _getter();
        }

        internal override void Apply(float t, float pos, int loop)
        {
            _setter(_lerp(_start, _end, _loopType == LoopType.Incremental ? loop + t : t));
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsert;
        private int _lastLoop;

        internal Sequence()
        {
            _ease = Ease.Linear;
            TweenRunner.Add(this);
        }

        public Sequence Append(Tween tween)
        {
            return Insert(_duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(_lastInsert, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            if (tween == null || tween._sequenced)
            {
                return this;
            }
            tween._sequenced = true;
            TweenRunner.Remove(tween);
            _items.Add(new Item { At = atPosition, Tween = tween });
            _lastInsert = atPosition;
            _duration = Math.Max(_duration, atPosition + tween.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add(new Item { At = _duration, Callback = callback });
            return this;
        }

        internal override void ResetState()
        {
            base.ResetState();
            _lastLoop = 0;
            ResetItems();
        }

        private void ResetItems()
        {
            foreach (Item item in _items)
            {
                item.Fired = false;
                item.Tween?.ResetState();
            }
        }

        internal override void Apply(float t, float pos, int loop)
        {
            if (loop != _lastLoop)
            {
                _lastLoop = loop;
                ResetItems();
            }
            float time = float.IsInfinity(_duration) ? pos : t * _duration;
            foreach (Item item in _items.ToArray())
            {
                if (!_active)
                {
                    return;
                }
                if (time < item.At)
                {
                    continue;
                }
                if (item.Tween != null && item.Tween.TargetDestroyed)
                {
                    item.Tween._active = false;
                }
                else if (item.Tween != null)
                {
                    item.Tween.Goto(time - item.At);
                }
                else if (!item.Fired)
                {
                    item.Fired = true;
                    Invoke(item.Callback);
                }
            }
        }

        internal void KillItems()
        {
            foreach (Item item in _items)
            {
                if (item.Tween != null)
                {
                    item.Tween._active = false;
                    (item.Tween as Sequence)?.KillItems();
                }
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    // Runs every live top-level tween once a frame; nested tweens are driven by their sequence.
    internal static class TweenRunner
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static bool _hooked;

        public static void Add(Tween tween)
        {
            if (!_hooked)
            {
                _hooked = true;
                Engine.OnUpdate += Update;
                Engine.OnReset += Reset;
            }
            _tweens.Add(tween);
        }

        public static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        // Kills the live top-level tweens made on `target`; returns how many.
        public static int Kill(object target, bool complete)
        {
            int killed = 0;
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween._active && !tween._sequenced && ReferenceEquals(tween._target, target))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        private static void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in _tweens.ToArray())
            {
                if (!tween._active || !tween._playing || tween._sequenced)
                {
                    continue;
                }
                try
                {
                    if (tween.TargetDestroyed)
                    {
                        tween.Kill();
                        continue;
                    }
                    tween._elapsed += deltaTime;
                    tween.Goto(tween._elapsed);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    tween.Kill();
                }
            }
            _tweens.RemoveAll(t => !t._active || t._sequenced);
        }

        private static void Reset()
        {
            foreach (Tween tween in _tweens)
            {
                tween._active = false;
            }
            _tweens.Clear();
            // Engine.Reset may also clear its events; subscribe again on the next tween.
            Engine.OnUpdate -= Update;
            Engine.OnReset -= Reset;
            _hooked = false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            if (tween != null)
            {
                tween._ease = ease;
            }
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (tween != null && !tween._started)
            {
                tween._loops = loops < 0 ? -1 : Math.Max(loops, 1);
                tween._loopType = loopType;
            }
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            if (tween != null)
            {
                tween._onComplete = action;
            }
            return tween;
        }

        public static T OnStepComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            if (tween != null)
            {
                tween._onStepComplete = action;
            }
            return tween;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween tween, bool complete = false)
        {
            if (tween == null || !tween._active)
            {
                return;
            }
            if (complete && !float.IsInfinity(tween.FullDuration))
            {
                tween.Goto(tween.FullDuration);
            }
            tween._active = false;
            (tween as Sequence)?.KillItems();
        }

        public static T Pause<T>(this T tween) where T : Tween
        {
            if (tween != null)
            {
                tween._playing = false;
            }
            return tween;
        }

        public static T Play<T>(this T tween) where T : Tween
        {
            if (tween != null)
            {
                tween._playing = true;
            }
            return tween;
        }
    }

    internal static class Easing
    {
        private const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                // Flash eases become plain quad curves here, unlike DOTween, where they flash back
                // and forth between start and end.
                case Ease.InQuad: case Ease.InFlash: return In(t, 2);
                case Ease.OutQuad: case Ease.OutFlash: case Ease.Unset: return Out(t, 2);
                case Ease.InOutQuad: case Ease.InOutFlash: case Ease.Flash: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InBack: return (Overshoot + 1f) * t * t * t - Overshoot * t * t;
                case Ease.OutBack:
                    float u = t - 1f;
                    return 1f + (Overshoot + 1f) * u * u * u + Overshoot * u * u;
                // Elastic, Bounce, Circ, InOutExpo and InOutBack fall through to linear here,
                // unlike DOTween, which gives each of them its own curve.
                default: return t;
            }
        }

        private static float In(float t, int power) => MathF.Pow(t, power);

        private static float Out(float t, int power) => 1f - MathF.Pow(1f - t, power);

        private static float InOut(float t, int power) =>
            t < 0.5f ? MathF.Pow(2f, power - 1) * MathF.Pow(t, power) : 1f - MathF.Pow(-2f * t + 2f, power) / 2f;
    }
}
