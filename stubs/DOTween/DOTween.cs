// Stand-in for DOTween (DG.Tweening): the Transform shortcuts, settings and callbacks the game calls,
// as real tweens stepped by the stand-in engine's frame loop (Engine.onFrame, game time).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();
    /// <summary>
    /// This stub knows only seven of DOTween's many eases.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>One tween of a Vector3 (some axes of it) read and written through get/set.</summary>
    public class Tween {
        internal object target;
        internal Func<Vector3> get;
        internal Action<Vector3> set;
        internal Vector3 end, from, to, punch;
        internal int axes = 7, loops = 1, loop, vibrato;   // axes: bit 0 x, 1 y, 2 z
        internal float duration, delay, position;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool speedBased, relative, snapping, wrapAngles, isPunch, started, active = true;
        internal TweenCallback onComplete, onUpdate, onStepComplete;

        void begin() {
            started = true;
            from = get();
            to = relative ? from + end : end;
            if (wrapAngles) to = from + new Vector3(deltaAngle(from.x, to.x), deltaAngle(from.y, to.y), deltaAngle(from.z, to.z));
            if (speedBased) duration = duration > 0 ? masked(to - from).magnitude / duration : 0;
        }
        static float deltaAngle(float a, float b) { float d = (b - a) % 360; if (d > 180) d -= 360; if (d < -180) d += 360; return d; }
        Vector3 masked(Vector3 v) { return new Vector3((axes & 1) != 0 ? v.x : 0, (axes & 2) != 0 ? v.y : 0, (axes & 4) != 0 ? v.z : 0); }

        void apply(float t) {
            Vector3 v;
            if (isPunch) v = from + punch * ((float)Math.Sin(t * vibrato * Math.PI) * (1 - t));
            else {
                if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
                v = from + (to - from) * DOTween.evaluate(ease, t);
            }
            if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            Vector3 c = get();
            set(new Vector3((axes & 1) != 0 ? v.x : c.x, (axes & 2) != 0 ? v.y : c.y, (axes & 4) != 0 ? v.z : c.z));
        }

        internal void step(float dt) {
            if (target is UnityEngine.Object o && o == null) { active = false; return; }
            if (!started) {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                begin();
            }
            position += dt;
            while (active) {
                if (duration > 0 && position < duration) {
                    apply(position / duration);
                    onUpdate?.Invoke();
                    return;
                }
                apply(1);
                onUpdate?.Invoke();
                loop++;
                if (loops >= 0 && loop >= Math.Max(loops, 1)) {
                    active = false;
                    onStepComplete?.Invoke();
                    onComplete?.Invoke();
                    return;
                }
                onStepComplete?.Invoke();
                if (loopType == LoopType.Incremental) { Vector3 d = to - from; from = to; to += d; }
                if (duration <= 0) return;
                position -= duration;
            }
        }

        /// <summary>DOKill(true): to the end value of the last loop, then OnComplete (an endless tween just stops).</summary>
        internal void complete() {
            active = false;
            if (loops < 0) return;
            if (!started) begin();
            int last = Math.Max(loops, 1) - 1;
            if (loopType == LoopType.Incremental) { Vector3 d = (to - from) * (last - loop); from += d; to += d; }
            loop = last;
            apply(1);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween {
        static readonly List<Tween> tweens = new List<Tween>(), added = new List<Tween>();
        static bool hooked;

        internal static Tweener add(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, int axes) {
            if (!hooked) {
                hooked = true;
                Engine.onFrame += update;
                Engine.onReset += () => { tweens.Clear(); added.Clear(); };
            }
            Tweener t = new Tweener { target = target, get = get, set = set, end = end, duration = duration, axes = axes };
            added.Add(t);
            return t;
        }

        static void update() {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray()) if (t.active) t.step(dt);
            tweens.RemoveAll(t => !t.active);
            tweens.AddRange(added.FindAll(t => t.active));
            added.Clear();
        }

        static IEnumerable<Tween> alive(object target) {
            foreach (Tween t in tweens.ToArray()) if (t.active && ReferenceEquals(t.target, target)) yield return t;
            foreach (Tween t in added.ToArray()) if (t.active && ReferenceEquals(t.target, target)) yield return t;
        }

        public static bool IsTweening(object target) {
            foreach (Tween t in alive(target)) return true;
            return false;
        }

        internal static int kill(object target, bool complete = false) {
            int n = 0;
            foreach (Tween t in new List<Tween>(alive(target))) {
                n++;
                if (complete) t.complete(); else t.active = false;
            }
            return n;
        }

        internal static float evaluate(Ease ease, float t) {
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.OutBack: { float s = 1.70158f, u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2 - t);   // OutQuad, DOTween's default
            }
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (!t.isPunch) t.relative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
    }

    /// <summary>The Transform shortcuts (DOMoveY, DOLocalMove..., DOScale, DORotate, DOPunchRotation) and DOKill.</summary>
    public static class ShortcutExtensions {
        static Tweener pos(Transform t, Vector3 end, float d, int axes, bool snapping) {
            Tweener tw = DOTween.add(t, () => t.position, v => t.position = v, end, d, axes);
            tw.snapping = snapping;
            return tw;
        }
        static Tweener local(Transform t, Vector3 end, float d, int axes, bool snapping) {
            Tweener tw = DOTween.add(t, () => t.localPosition, v => t.localPosition = v, end, d, axes);
            tw.snapping = snapping;
            return tw;
        }
        static Tweener scale(Transform t, Vector3 end, float d, int axes) { return DOTween.add(t, () => t.localScale, v => t.localScale = v, end, d, axes); }
        static Tweener rotate(Transform t, bool world, Vector3 end, float d, RotateMode mode) {
            Tweener tw = world ? DOTween.add(t, () => t.eulerAngles, v => t.eulerAngles = v, end, d, 7)
                               : DOTween.add(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, d, 7);
            tw.wrapAngles = mode == RotateMode.Fast;
            tw.relative = mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd;   // z rotations: adding on either axis set is the same
            return tw;
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return pos(t, new Vector3(0, endValue, 0), duration, 2, snapping); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return local(t, endValue, duration, 7, snapping); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return local(t, new Vector3(endValue, 0, 0), duration, 1, snapping); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return local(t, new Vector3(0, endValue, 0), duration, 2, snapping); }
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return local(t, new Vector3(0, 0, endValue), duration, 4, snapping); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return scale(t, endValue, duration, 7); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return scale(t, new Vector3(endValue, endValue, endValue), duration, 7); }
        public static Tweener DOScaleZ(this Transform t, float endValue, float duration) { return scale(t, new Vector3(0, 0, endValue), duration, 4); }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return rotate(t, true, endValue, duration, mode); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return rotate(t, false, endValue, duration, mode); }

        /// <summary>Shakes the local rotation by punch, vibrato half-swings that die out back to where it was.</summary>
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) {
            // The elasticity argument is ignored in this stub: the sine always swings fully to
            // both sides of the start, as DOTween does only with elasticity 1.
            Tweener tw = DOTween.add(t, () => t.localEulerAngles, v => t.localEulerAngles = v, Vector3.zero, duration, 7);
            tw.isPunch = true;
            tw.punch = punch;
            tw.vibrato = Math.Max(vibrato, 1);
            tw.ease = Ease.Linear;
            return tw;
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.kill(target, complete); }
    }
}
