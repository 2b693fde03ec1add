// Stand-in for Unity's UnityEngine.UI graphics, mask and layout: Graphic (color, raycastTarget, hit test on its
// screen rectangle for the EventSystem), Image, RawImage, Text, RectMask2D and the horizontal/vertical layout
// groups, which place their active children one after another along their axis and centre them across it.
// Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static readonly List<Graphic> enabledGraphics = new List<Graphic>();

        public Color color = Color.white;
        public bool raycastTarget = true;

        internal static List<Graphic> Active
        {
            get
            {
                enabledGraphics.RemoveAll(g => g == null);
                return new List<Graphic>(enabledGraphics);
            }
        }

        protected virtual void OnEnable()
        {
            enabledGraphics.Add(this);
        }

        protected virtual void OnDisable()
        {
            enabledGraphics.Remove(this);
        }

        internal bool ContainsScreenPoint(Vector2 point)
        {
            var rt = transform as RectTransform;
            if (rt == null)
            {
                return false;
            }
            var r = rt.rect;
            var a = rt.TransformPoint(new Vector3(r.x, r.y, 0));
            var b = rt.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            return point.x >= Mathf.Min(a.x, b.x) && point.x <= Mathf.Max(a.x, b.x)
                && point.y >= Mathf.Min(a.y, b.y) && point.y <= Mathf.Max(a.y, b.y);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    /// <summary>
    /// padding is stored but nothing is clipped in this stub, whereas Unity's RectMask2D clips its
    /// children.
    /// </summary>
    public class RectMask2D : UIBehaviour
    {
        public Vector4 padding;
    }

    [RequireComponent(typeof(RectTransform))]
    public class HorizontalLayoutGroup : UIBehaviour
    {
        public float spacing;

        public void SetLayoutHorizontal()
        {
            Layout(false);
        }

        public void SetLayoutVertical()
        {
            Layout(true);
        }

        /// <summary>
        /// Unity's group also applies padding, child alignment and child size control; this stub
        /// keeps each child's size, packs children from the left edge and centres them vertically.
        /// </summary>
        private void Layout(bool yAxis)
        {
            var r = ((RectTransform)transform).rect;
            float pos = yAxis ? r.y + r.height : r.x;
            float dir = yAxis ? -1 : 1;
            for (int i = 0; i < transform.childCount; i++)
            {
                var c = transform.GetChild(i) as RectTransform;
                if (c == null || !c.gameObject.activeSelf)
                {
                    continue;
                }
                float size = yAxis ? c.rect.height : c.rect.width;
                float pivot = yAxis ? c.pivot.y : c.pivot.x;
                float v;
                if (!yAxis)
                {
                    v = pos + dir * size * (yAxis ? 1 - pivot : pivot);
                    pos += dir * (size + spacing);
                }
                else
                {
                    v = (yAxis ? r.y + r.height / 2 : r.x + r.width / 2) + (pivot - 0.5f) * size;
                }
                var p = c.localPosition;
                if (yAxis)
                {
                    p.y = v;
                }
                else
                {
                    p.x = v;
                }
                c.localPosition = p;
            }
        }
    }
}
