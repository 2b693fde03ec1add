// Stand-in for Unity's UnityEngine.EventSystems: EventSystem.current with the selected object, a UI raycast
// against the screen rectangles of active Graphics, and pointer enter/exit/down/up/click and submit events
// sent from the mouse (left button) and the Return key each frame.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left }

        public InputButton button;
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected, hovered, pressed, clickTarget;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject => selected;

        /// <summary>
        /// Unity also sends deselect and select events to the old and new objects; this stub only
        /// stores the object.
        /// </summary>
        public void SetSelectedGameObject(GameObject go)
        {
            selected = go;
        }

        public bool IsPointerOverGameObject()
        {
            return Raycast(Input.mousePosition) != null;
        }

        void OnEnable()
        {
            systems.Add(this);
        }

        void OnDisable()
        {
            systems.Remove(this);
        }

        /// <summary>
        /// In Unity the input module reads input and sends these events; this stub reads the mouse
        /// and the Return key itself, handles only the left button and sends no drag, scroll or
        /// move events.
        /// </summary>
        void Update()
        {
            if (current != this)
            {
                return;
            }
            var data = new PointerEventData(this) { position = Input.mousePosition };
            var hit = Raycast(data.position);
            var enter = Handler<IPointerEnterHandler>(hit);
            if (enter != hovered)
            {
                Get<IPointerExitHandler>(hovered)?.OnPointerExit(data);
                hovered = enter;
                Get<IPointerEnterHandler>(hovered)?.OnPointerEnter(data);
            }
            if (Input.GetMouseButtonDown(0))
            {
                pressed = Handler<IPointerDownHandler>(hit);
                clickTarget = Handler<IPointerClickHandler>(hit);
                Get<IPointerDownHandler>(pressed)?.OnPointerDown(data);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Get<IPointerUpHandler>(pressed)?.OnPointerUp(data);
                if (clickTarget != null && Handler<IPointerClickHandler>(hit) == clickTarget)
                {
                    Get<IPointerClickHandler>(clickTarget)?.OnPointerClick(data);
                }
                pressed = clickTarget = null;
            }
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Get<ISubmitHandler>(selected)?.OnSubmit(new BaseEventData(this));
            }
        }

        static T Get<T>(GameObject go) where T : class
        {
            if (go == null || !go.activeInHierarchy)
            {
                return null;
            }
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                if (c is T t && c.enabled)
                {
                    return t;
                }
            }
            return null;
        }

        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Get<T>(t.gameObject) != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the order of sibling indices down the hierarchy picks the topmost hit; Unity's
        /// raycasters also weigh canvas sorting and CanvasGroup raycast blocking.
        /// </summary>
        static GameObject Raycast(Vector2 point)
        {
            Graphic top = null;
            List<int> topOrder = null;
            foreach (var g in Graphic.Active)
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !g.ContainsScreenPoint(point))
                {
                    continue;
                }
                var canvas = g.GetComponentInParent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    continue;
                }
                var order = new List<int>();
                for (var t = g.transform; t != null; t = t.parent)
                {
                    order.Insert(0, t.GetSiblingIndex());
                }
                if (top == null || Later(order, topOrder))
                {
                    top = g;
                    topOrder = order;
                }
            }
            return top != null ? top.gameObject : null;
        }

        static bool Later(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i] > b[i];
                }
            }
            return a.Count > b.Count;
        }
    }
}
