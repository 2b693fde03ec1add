// Stand-in for Unity's UI module types in the UnityEngine namespace: Canvas (a screen-space overlay canvas, so
// its world units are screen pixels), CanvasGroup (alpha), UISystemProfilerApi (a profiler marker: nothing to
// record) and RectTransformUtility.ScreenPointToLocalPointInRectangle.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public static class UISystemProfilerApi
    {
        public static void AddMarker(string name, Object obj)
        {
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(screenPoint);
                float den = Vector3.Dot(rect.forward, ray.direction);
                if (Mathf.Abs(den) < 1e-6f)
                {
                    localPoint = Vector2.zero;
                    return false;
                }
                world = ray.origin + ray.direction * (Vector3.Dot(rect.forward, rect.position - ray.origin) / den);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
