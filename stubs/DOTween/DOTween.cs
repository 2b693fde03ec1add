// Stand-in for DOTween (DG.Tweening): tweens advance linearly with the frames from a runner object kept with
// DontDestroyOnLoad, play backwards, complete (calling onComplete) and are killed on completion (autoKill) or
// when their target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;
        internal bool autoKill = true, playing = true, backwards, active = true;
        private readonly Object target;
        private readonly float duration;
        private readonly Action<float> setter;
        private float position;

        internal Tween(Object target, float duration, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.setter = setter;
            DOTweenRunner.Add(this);
        }

        internal void Step(float dt)
        {
            if (target == null)
            {
                Kill();
                return;
            }
            if (playing)
            {
                Goto(position + (backwards ? -dt : dt));
            }
        }

        internal void Goto(float to)
        {
            position = Mathf.Clamp(to, 0, duration);
            setter(duration > 0 ? position / duration : 1);
            if (!backwards && position >= duration)
            {
                playing = false;
                onComplete?.Invoke();
                if (autoKill)
                {
                    Kill();
                }
            }
            else if (backwards && position <= 0)
            {
                // Reaching the start while playing backwards only pauses the tween here; real
                // DOTween also calls an OnRewind callback, which this stub does not have.
                playing = false;
            }
        }

        internal void Complete()
        {
            if (active)
            {
                backwards = false;
                Goto(duration);
            }
        }

        internal void Kill()
        {
            active = false;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Object target, float duration, Action<float> setter) : base(target, duration, setter)
        {
        }
    }

    internal class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner instance;
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                instance = go.AddComponent<DOTweenRunner>();
                DontDestroyOnLoad(go);
            }
            tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.active)
                {
                    t.Step(Time.deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The start height is read here, when the tween is made; real DOTween reads it when the
        /// tween first starts, and its version also takes an optional snapping flag.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.y;
            return new Tweener(target, duration, v =>
            {
                var p = target.localPosition;
                p.y = start + (endValue - start) * v;
                target.localPosition = p;
            });
        }
    }

    // Fades its CanvasGroup in over the duration when it starts.
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1;
        public bool autoKill = true;
        private Tween tween;

        private void Start()
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            tween = new Tweener(this, duration, v => group.alpha = v) { autoKill = autoKill };
        }

        public void DOPlayBackwards()
        {
            if (tween != null && tween.active)
            {
                tween.backwards = true;
                tween.playing = true;
            }
        }

        public void DOComplete()
        {
            tween?.Complete();
        }

        public void DOKill()
        {
            tween?.Kill();
            tween = null;
        }
    }
}
