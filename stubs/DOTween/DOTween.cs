// Stand-in for DOTween (Demigiant), not DOTween's code: written from the game's calls. Tweens move their
// target's value linearly from its value at the first frame to the end value, once a frame (EngineLoop.OnFrame).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();

        /// <summary>Stops the running tweens of one target where they are.</summary>
        internal static void Kill(UnityEngine.Object target)
        {
            foreach (var t in running) if (t is Tweener w && w.target == target) t.Kill();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            running.Add(t);
            EngineLoop.OnFrame -= Frame; // EngineLoop.Reset drops the subscription: subscribe again, once
            EngineLoop.OnFrame += Frame;
            return t;
        }

        static void Frame()
        {
            foreach (var t in running.ToArray()) if (!t.Step(Time.deltaTime)) running.Remove(t);
            if (running.Count == 0) EngineLoop.OnFrame -= Frame;
        }
    }

    public abstract class Tween
    {
        internal bool killed;
        public void Kill() { killed = true; }
        /// <summary>Advances one frame; false once finished, killed or its target destroyed.</summary>
        internal abstract bool Step(float dt);
    }

    public class Tweener : Tween
    {
        internal readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<Action<float>> start;
        Action<float> apply;
        float elapsed;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> start)
        {
            this.target = target; this.duration = duration; this.start = start;
        }

        internal override bool Step(float dt)
        {
            if (killed || target == null) return false;
            if (apply == null) apply = start();
            elapsed += dt;
            // Progress here is linear in elapsed time, so every tween in this stub moves evenly
            // between its start and end values. DOTween itself applies its default ease, OutQuad,
            // unless SetEase is called. Mid-tween values therefore differ from the real library's,
            // but the end value is the same.
            float t = duration <= 0 || elapsed >= duration ? 1 : elapsed / duration;
            apply(t);
            return t < 1;
        }
    }

    public static class ShortcutExtensions
    {
        public static void DOKill(this Component target) { DOTween.Kill(target); }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale, to = Vector3.one * endValue;
                return t => target.localScale = t >= 1 ? to : Vector3.LerpUnclamped(from, to, t);
            }));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t =>
                {
                    float y = t >= 1 ? endValue : from + (endValue - from) * t;
                    var p = target.localPosition;
                    target.localPosition = new Vector3(p.x, snapping ? MathF.Round(y) : y, p.z);
                };
            }));
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.Add(new Tweener(target, duration, () =>
            {
                Color a = target.color, b = endValue;
                return t => target.color = t >= 1 ? b
                    : new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
            }));
        }
    }
}

namespace DG.Tweening.Plugins
{
    public class Vector3Plugin { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
}
