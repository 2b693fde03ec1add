// Stand-in for DOTween (DG.Tweening): tweens advance with the frames from a runner object kept with
// DontDestroyOnLoad, ease, loop, play backwards, complete (calling onComplete) and are killed on completion
// (autoKill) or when their target is destroyed. DOTweenAnimation builds its tween from its fields.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        public TweenCallback onComplete;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, playing = true, backwards, active = true;
        private readonly Object target;
        private readonly float duration;
        private readonly Action<float> setter;
        private float position, waited;

        internal Tween(Object target, float duration, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.setter = setter;
            DOTweenRunner.Add(this);
        }

        private float Total => loops < 0 ? float.MaxValue : duration * loops;

        internal void Step(float dt)
        {
            if (target == null)
            {
                Kill();
                return;
            }
            if (!playing)
            {
                return;
            }
            if (!backwards && waited < delay)
            {
                waited += dt;
                if (waited < delay)
                {
                    return;
                }
                dt = waited - delay;
            }
            Goto(position + (backwards ? -dt : dt));
        }

        internal void Goto(float to)
        {
            position = Mathf.Clamp(to, 0, Total);
            float t = 1;
            if (duration > 0 && position < Total)
            {
                int loop = (int)(position / duration);
                t = position / duration - loop;
                if (loopType == LoopType.Yoyo && loop % 2 == 1)
                {
                    t = 1 - t;
                }
            }
            else if (loopType == LoopType.Yoyo && loops % 2 == 0)
            {
                t = 0;
            }
            setter(Eval(t));
            if (!backwards && position >= Total)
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
                playing = false;
            }
        }

        private float Eval(float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                default: return t;
            }
        }

        internal void Complete()
        {
            if (active && loops >= 0)
            {
                backwards = false;
                Goto(Total);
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

    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { Move, LocalMove, Scale, Fade, Color }

        public AnimationType animationType;
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true;
        public bool autoKill = true;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor = Color.white;
        private Tween tween;

        private void Start()
        {
            if (autoPlay)
            {
                Create();
            }
        }

        private Tween Create()
        {
            if (tween == null || !tween.active)
            {
                tween = new Tweener(this, duration, Setter());
                tween.delay = delay;
                tween.ease = easeType;
                tween.loops = loops;
                tween.loopType = loopType;
                tween.autoKill = autoKill;
            }
            return tween;
        }

        private Action<float> Setter()
        {
            var t = transform;
            var e = endValueV3;
            var graphic = GetComponent<Graphic>();
            switch (animationType)
            {
                case AnimationType.Move:
                    var p = t.position;
                    return v => t.position = p + (e - p) * v;
                case AnimationType.LocalMove:
                    var lp = t.localPosition;
                    return v => t.localPosition = lp + (e - lp) * v;
                case AnimationType.Scale:
                    var s = t.localScale;
                    return v => t.localScale = s + (e - s) * v;
                case AnimationType.Fade:
                    var group = GetComponent<CanvasGroup>();
                    if (group != null)
                    {
                        float a = group.alpha;
                        return v => group.alpha = a + (endValueFloat - a) * v;
                    }
                    float ga = graphic.color.a;
                    return v =>
                    {
                        var c = graphic.color;
                        c.a = ga + (endValueFloat - ga) * v;
                        graphic.color = c;
                    };
                default:
                    var from = graphic.color;
                    var to = endValueColor;
                    return v => graphic.color = from * (1 - v) + to * v;
            }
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
