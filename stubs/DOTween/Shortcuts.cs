// Stand-in for DOTween's shortcut extensions (Transform, Material, UI, SpriteRenderer and the Pro TextMeshPro ones) the game calls.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    internal static class Make
    {
        public static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
            new ValueTweener<float>(target, get, set, end, duration, Mathf.LerpUnclamped);

        public static Tweener Vec2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration) =>
            new ValueTweener<Vector2>(target, get, set, end, duration, Vector2.LerpUnclamped);

        public static Tweener Vec3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            new ValueTweener<Vector3>(target, get, set, end, duration, Vector3.LerpUnclamped);

        public static Tweener Col(object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
            new ValueTweener<Color>(target, get, set, end, duration, Color.LerpUnclamped);

        public static Tweener Alpha(object target, Func<Color> get, Action<Color> set, float end, float duration) =>
            Float(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end, duration);

        /// <summary>
        /// Only Fast takes the short way round here; WorldAxisAdd and LocalAxisAdd move straight to
        /// the given angles like FastBeyond360, unlike DOTween, which adds them to the current
        /// rotation.
        /// </summary>
        public static Tweener Rotation(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, RotateMode mode) =>
            new ValueTweener<Vector3>(target, get, set, end, duration, (s, e, t) =>
                Vector3.LerpUnclamped(s, mode == RotateMode.Fast ? Shortest(s, e) : e, t));

        // Each angle moves the short way round, e.g. 350 -> 10 turns by +20.
        private static Vector3 Shortest(Vector3 from, Vector3 to) =>
            new Vector3(from.x + Delta(from.x, to.x), from.y + Delta(from.y, to.y), from.z + Delta(from.z, to.z));

        private static float Delta(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        // A jump arcs `power` units up (numJumps arcs) while moving to the end; returned as a sequence, like DOTween.
        public static Sequence Jump<T>(object target, Func<T> get, Action<T> set, T end, float power, int numJumps, float duration,
            Func<T, T, float, T> lerp, Func<T, float, T> addUp)
        {
            // Each arc here is an absolute sine added on top of a linear move, unlike DOTween,
            // which builds every rise and fall from OutQuad-eased yoyo loops on the vertical axis.
            var jump = new ValueTweener<T>(target, get, set, end, duration, (s, e, t) =>
                addUp(lerp(s, e, t), power * MathF.Abs(MathF.Sin(MathF.PI * Math.Max(numJumps, 1) * t))));
            jump._ease = Ease.Linear;
            Sequence sequence = DOTween.Sequence().Append(jump);
            sequence._target = target;
            return sequence;
        }

        public static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;

        public static float Snap(float v, bool snapping) => snapping ? MathF.Round(v) : v;
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => TweenRunner.Kill(target, complete);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Make.Vec3(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            Make.Float(t, () => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; }, endValue, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            Make.Vec3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Make.Float(t, () => t.localPosition.x, x => { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Make.Float(t, () => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);

        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration) =>
            Make.Float(t, () => t.localPosition.z, z => { Vector3 p = t.localPosition; p.z = z; t.localPosition = p; }, endValue, duration);

        /// <summary>
        /// snapping is ignored here, unlike DOTween, which rounds the jumped position to whole
        /// values.
        /// </summary>
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Make.Jump(t, () => t.localPosition, v => t.localPosition = v, endValue, jumpPower, numJumps, duration,
                Vector3.LerpUnclamped, (v, up) => new Vector3(v.x, v.y + up, v.z));

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Make.Vec3(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            Make.Float(t, () => t.localScale.x, x => { Vector3 s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration) =>
            Make.Float(t, () => t.localScale.y, y => { Vector3 s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make.Rotation(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make.Rotation(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, mode);

        // Swings by `punch` and back, vibrato times, settling where it started.
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // elasticity is ignored here and the swing is a sine that fades out linearly, unlike
            // DOTween, where elasticity sets how far each swing goes back past the start (0 never
            // passes it, 1 swings fully to the opposite side).
            var tweener = new ValueTweener<Vector3>(t, () => t.localEulerAngles, v => t.localEulerAngles = v, punch, duration,
                (s, p, f) => s + p * (MathF.Sin(f * MathF.PI * 2f * Math.Max(vibrato, 1)) * (1f - f)));
            tweener._ease = Ease.Linear;
            return tweener;
        }

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration) =>
            Make.Float(m, () => m.GetFloat(property), v => m.SetFloat(property, v), endValue, duration);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Make.Vec2(t, () => t.anchoredPosition, v => t.anchoredPosition = Make.Snap(v, snapping), endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Make.Float(t, () => t.anchoredPosition.x,
                x => { Vector2 p = t.anchoredPosition; p.x = Make.Snap(x, snapping); t.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Make.Float(t, () => t.anchoredPosition.y,
                y => { Vector2 p = t.anchoredPosition; p.y = Make.Snap(y, snapping); t.anchoredPosition = p; }, endValue, duration);

        public static Sequence DOJumpAnchorPos(this RectTransform t, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Make.Jump(t, () => t.anchoredPosition, v => t.anchoredPosition = Make.Snap(v, snapping), endValue, jumpPower, numJumps, duration,
                Vector2.LerpUnclamped, (v, up) => new Vector2(v.x, v.y + up));

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Make.Vec2(t, () => t.sizeDelta, v => t.sizeDelta = Make.Snap(v, snapping), endValue, duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Make.Alpha(g, () => g.color, c => g.color = c, endValue, duration);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            Make.Col(g, () => g.color, c => g.color = c, endValue, duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            Make.Float(g, () => g.alpha, a => g.alpha = a, endValue, duration);

        public static Tweener DOValue(this Slider s, float endValue, float duration, bool snapping = false) =>
            Make.Float(s, () => s.value, v => s.value = Make.Snap(v, snapping), endValue, duration);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) =>
            Make.Alpha(r, () => r.color, c => r.color = c, endValue, duration);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text text, float endValue, float duration) =>
            Make.Alpha(text, () => text.color, c => text.color = c, endValue, duration);

        public static Tweener DOColor(this TMP_Text text, Color endValue, float duration) =>
            Make.Col(text, () => text.color, c => text.color = c, endValue, duration);
    }
}
