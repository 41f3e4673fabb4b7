// Stand-in for the DOTween plug-in (DG.Tweening): DOMove, DORotate, DOScale, DOAnchorPos; tweens run over the frames
// (DOTween's default ease, out-quad), advanced by a hidden updater object's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        public TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal Action<float> apply;

        /// <summary>Stops the tween: where it is, or (complete) at its end, calling onComplete; nothing once it has ended.</summary>
        public void Kill(bool complete = false)
        {
            if (TweenUpdater.tweens.Remove(this) && complete)
            {
                apply(1);
                onComplete?.Invoke();
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return TweenUpdater.Add(target, duration, k => target.position = Vector3.Lerp(start, endValue, k));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = target.rotation, end = Quaternion.Euler(endValue);
            return TweenUpdater.Add(target, duration, k => target.rotation = Quaternion.Slerp(start, end, k));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return TweenUpdater.Add(target, duration, k => target.localScale = Vector3.Lerp(start, endValue, k));
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 start = target.anchoredPosition;
            return TweenUpdater.Add(target, duration, k => target.anchoredPosition = start + (endValue - start) * k);
        }
    }

    internal class TweenUpdater : MonoBehaviour
    {
        private static TweenUpdater instance;
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            if (instance == null)
            {
                tweens.Clear();
                instance = new GameObject("[DOTween]").AddComponent<TweenUpdater>();
            }
            var tween = new Tweener { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        private void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                float t = tween.duration > 0 ? Mathf.Clamp01(tween.elapsed / tween.duration) : 1;
                // Real DOTween can pick another curve with SetEase; here every tween uses this
                // out-quad value, so t = 0.5 applies 0.75.
                tween.apply(1 - (1 - t) * (1 - t));
                if (t >= 1)
                {
                    tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }
}
