/*
 * Stand-in for DOTween (DG.Tweening): the Transform shortcuts that the game calls. A tween moves its
 * value from where it was to the end value frame by frame with Time.deltaTime, driven, as DOTween
 * is, by a component on a hidden object. A Yoyo loop goes back; OnComplete runs once after the
 * last loop; a tween whose target was destroyed, or that DOKill stops, ends quietly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum LoopType
    {
        Yoyo
    }

    public class Tween
    {
        internal Transform target;
        internal Action<Vector3> set;
        internal Vector3 from;
        internal Vector3 to;
        internal float duration;
        internal float elapsed;
        internal int loops = 1;
        internal Action onComplete;

        public Tween OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        // Sets the value for the time passed and tells whether the last loop has ended.
        internal bool Advance()
        {
            elapsed += Time.deltaTime;
            int loop = (int)(elapsed / duration);
            if (loop >= loops)
            {
                set(loops % 2 == 0 ? from : to);
                return true;
            }
            float t = elapsed / duration - loop;
            set(from + (to - from) * (loop % 2 == 0 ? t : 1 - t));
            return false;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static Tween Add(Transform target, Vector3 from, Vector3 to, float duration, Action<Vector3> set)
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            Tween tween = new Tween { target = target, from = from, to = to, duration = duration, set = set };
            instance.tweens.Add(tween);
            return tween;
        }

        internal static int Kill(Transform target)
        {
            return instance == null ? 0 : instance.tweens.RemoveAll(tween => tween.target == target);
        }

        private void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                }
                else if (tween.Advance())
                {
                    tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        // Stops the target's tweens where they stand; their OnComplete does not run.
        public static int DOKill(this Transform target, bool complete = false)
        {
            return DOTweenComponent.Kill(target);
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTweenComponent.Add(target, target.position, endValue, duration, v => target.position = v);
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 p = target.position;
            return target.DOMove(new Vector3(p.x, endValue, p.z), duration);
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTweenComponent.Add(target, target.localPosition, endValue, duration, v => target.localPosition = v);
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            Vector3 p = target.localPosition;
            return target.DOLocalMove(new Vector3(endValue, p.y, p.z), duration);
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 p = target.localPosition;
            return target.DOLocalMove(new Vector3(p.x, endValue, p.z), duration);
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return DOTweenComponent.Add(target, target.localScale, new Vector3(endValue, endValue, endValue), duration, v => target.localScale = v);
        }

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTweenComponent.Add(target, target.eulerAngles, endValue, duration, v => target.eulerAngles = v);
        }
    }
}
