// Stand-in for DOTween (DG.Tweening), not the library: tweens, sequences, eases and the shortcuts that src/ calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Ends at InOutBounce, while DOTween's Ease also lists the Flash eases and its internal
    /// values.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce }
    /// <summary>
    /// Has no Incremental, which DOTween's LoopType also has.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true, playing = true, started, complete, killed;
        internal Sequence parent;
        internal TweenCallback onComplete;

        internal float Full => duration <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : duration * loops;
        internal abstract void Begin();
        internal abstract void Seek(float local);
        internal abstract bool Lost();

        // Moves to position p of the whole timeline (loops included), completing at its end.
        internal void To(float p)
        {
            if (!started) { started = true; Begin(); }
            float full = Full, q = Math.Min(p, full), local = duration;
            int k = 0;
            if (duration > 0)
            {
                k = (int)(q / duration);
                local = q - k * duration;
                if (loops >= 0 && k >= loops) { k = loops - 1; local = duration; }
            }
            Seek(loopType == LoopType.Yoyo && k % 2 == 1 ? duration - local : local);
            if (p >= full && !complete)
            {
                complete = true;
                playing = false;
                try { onComplete?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                if (autoKill && parent == null) killed = true;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;
        internal Tweener(object target, float duration, Func<Action<float>> setup) { this.target = target; this.duration = duration; this.setup = setup; }
        internal override void Begin() => apply = setup();
        internal override void Seek(float local) => apply(EaseCurve.Eval(ease, duration > 0 ? local / duration : 1f));
        internal override bool Lost() => target is UnityEngine.Object o && o == null;
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        internal Sequence() { }
        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            t.parent = this;
            items.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.Full);
            return this;
        }
        internal override void Begin() { }
        internal override void Seek(float local)
        {
            foreach ((float at, Tween t) in items)
            {
                float c = local - at;
                if ((c < 0 && !t.started) || (t.complete && c >= t.Full)) continue;
                if (c < t.Full) t.complete = false;
                t.To(Math.Max(c, 0));
            }
        }
        internal override bool Lost() => items.Exists(i => i.t.Lost());
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent host;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Add(new Tweener(null, duration, () => { float a = getter(); return e => setter(a + (endValue - a) * e); }));

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            if (host == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                host = go.AddComponent<DOTweenComponent>();
            }
            active.Add(t);
            return t;
        }

        internal static void Tick(float dt)
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.parent != null || !t.playing) continue;
                if (t.Lost()) { t.killed = true; continue; }
                t.elapsed += dt;
                t.To(t.elapsed);
            }
            active.RemoveAll(t => t.killed || t.parent != null);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
                if (!t.killed && t.parent == null && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Tick(Time.deltaTime);
    }

    static class EaseCurve
    {
        internal static float Eval(Ease ease, float t)
        {
            int i = (int)ease;
            if (i == 1) return t;
            if (i < 2 || i > 31) i = (int)Ease.OutQuad;
            int g = (i - 2) / 3;
            switch ((i - 2) % 3)
            {
                case 0: return In(g, t);
                case 1: return 1f - In(g, 1f - t);
                default: return t < 0.5f ? In(g, 2f * t, true) / 2f : 1f - In(g, 2f - 2f * t, true) / 2f;
            }
        }

        // g: 0 sine, 1..4 power 2..5, 5 expo, 6 circ, 7 elastic, 8 back, 9 bounce; the halves of an InOut (io) have
        // the wider elastic period (0.45 for 0.3) and back overshoot (1.70158 * 1.525) of the standard InOut curves.
        static float In(int g, float t, bool io = false) => g == 7 ? Elastic(t, io ? 0.45f : 0.3f) : g == 8 ? Back(t, io ? 1.70158f * 1.525f : 1.70158f) : g == 9 ? 1f - OutBounce(1f - t) : g == 0 ? 1f - (float)Math.Cos(t * Math.PI / 2) : g == 5 ? (t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1))) : g == 6 ? 1f - (float)Math.Sqrt(1 - t * t) : (float)Math.Pow(t, g + 1);
        static float Elastic(float t, float p) => t <= 0 || t >= 1 ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - p / 4) * 2 * Math.PI / p));
        static float Back(float t, float s) => t * t * ((s + 1) * t - s);
        static float OutBounce(float t) => t < 1 / 2.75f ? B(t, 0) : t < 2 / 2.75f ? B(t - 1.5f / 2.75f, 0.75f) : t < 2.5f / 2.75f ? B(t - 2.25f / 2.75f, 0.9375f) : B(t - 2.625f / 2.75f, 0.984375f);
        static float B(float x, float c) => 7.5625f * x * x + c;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !float.IsInfinity(t.Full)) t.To(t.Full);
            t.killed = true;
        }
        public static T Play<T>(this T t) where T : Tween { if (t != null && !t.killed && !t.complete) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && t.playing;
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(object target, float duration, Func<Action<float>> setup) => DOTween.Add(new Tweener(target, duration, setup));
        static Vector3 Lerp(Vector3 a, Vector3 b, float e) => a + (b - a) * e;
        static float Delta(float a, float b) => ((b - a) % 360f + 540f) % 360f - 180f;

        /// <summary>
        /// The snapping argument is ignored here and in DOMoveX, DOMoveY, DOMoveZ and DOJump; when
        /// it is true, DOTween rounds the tweened values to integers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => Make(t, duration, () => { Vector3 a = t.position; return e => t.position = Lerp(a, endValue, e); });
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, 0, endValue, duration, false);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, 1, endValue, duration, false);
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, 2, endValue, duration, false);
        /// <summary>
        /// Snapping here rounds only the end value, while DOTween rounds every value along the
        /// tween.
        /// </summary>
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false)
            => Axis(t, 2, snapping ? (float)Math.Round(endValue) : endValue, duration, true);

        static Tweener Axis(Transform t, int axis, float v, float duration, bool local) => Make(t, duration, () =>
        {
            Vector3 s = local ? t.localPosition : t.position;
            float a = axis == 0 ? s.x : axis == 1 ? s.y : s.z;
            return e =>
            {
                Vector3 p = local ? t.localPosition : t.position;
                float x = a + (v - a) * e;
                p = new Vector3(axis == 0 ? x : p.x, axis == 1 ? x : p.y, axis == 2 ? x : p.z);
                if (local) t.localPosition = p; else t.position = p;
            };
        });

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, endValue, duration, mode, true);

        // Fast: shortest way per axis; FastBeyond360: the full difference; WorldAxisAdd/LocalAxisAdd: adds endValue about the parent's/own axes.
        static Tweener Rotate(Transform t, Vector3 v, float duration, RotateMode mode, bool local) => Make(t, duration, () =>
        {
            Quaternion q0 = local ? t.localRotation : t.rotation;
            Vector3 a = local ? t.localEulerAngles : t.eulerAngles;
            Vector3 d = mode == RotateMode.Fast ? new Vector3(Delta(a.x, v.x), Delta(a.y, v.y), Delta(a.z, v.z)) : v - a;
            return e =>
            {
                Quaternion q = mode == RotateMode.WorldAxisAdd ? Quaternion.Euler(v * e) * q0 : mode == RotateMode.LocalAxisAdd ? q0 * Quaternion.Euler(v * e) : Quaternion.Euler(a + d * e);
                if (local) t.localRotation = q; else t.rotation = q;
            };
        });

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => Make(t, duration, () => { Vector3 a = t.localScale; return e => t.localScale = Lerp(a, endValue, e); });

        // Moves through random offsets within strength (vibrato per second), fading out and ending where it started.
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10) => Make(t, duration, () =>
        {
            Vector3 p0 = t.localPosition;
            int n = Math.Max(2, (int)(vibrato * duration));
            System.Random r = new System.Random();
            Vector3[] o = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
                o[i] = new Vector3(strength.x * R(r), strength.y * R(r), strength.z * R(r)) * (1f - (float)i / n);
            return e =>
            {
                float f = Math.Clamp(e, 0f, 1f) * n;
                int k = Math.Min((int)f, n - 1);
                t.localPosition = p0 + Lerp(o[k], o[k + 1], f - k);
            };
        });
        static float R(System.Random r) => (float)(r.NextDouble() * 2 - 1);

        // Goes to endValue while making numJumps parabolic jumps of height jumpPower.
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) => Make(t, duration, () =>
        {
            // This jump is a single Tweener, where DOTween's DOJump returns a Sequence.
            Vector3 a = t.position;
            return e =>
            {
                float f = e * Math.Max(numJumps, 1) % 1f;
                Vector3 p = Lerp(a, endValue, e);
                p.y += jumpPower * 4f * f * (1f - f);
                t.position = p;
            };
        });

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration)
            => Make(m, duration, () => { float a = m.GetFloat(property); return e => m.SetFloat(property, a + (endValue - a) * e); });

        public static int DOKill(this Material m, bool complete = false) => DOTween.KillTarget(m, complete);
        public static int DOKill(this Transform t, bool complete = false) => DOTween.KillTarget(t, complete);
    }
}
