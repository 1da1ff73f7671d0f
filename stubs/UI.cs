// Stand-in for Unity UI, its events and raycasting, TextMeshPro's text and the editor's
// persistent-listener calls (what the Inspector writes into a button's onClick). Written from
// what src/ calls; it is not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>A call set in the Inspector: a target object, a method and an optional argument.</summary>
        internal sealed class PersistentCall
        {
            internal Object target;
            internal MethodInfo method;
            internal object argument;
            internal bool hasArgument;
        }

        internal List<PersistentCall> persistent = new List<PersistentCall>();

        internal UnityEventBase CopyWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in persistent)
                copy.persistent.Add(new PersistentCall
                {
                    target = remap(p.target),
                    method = p.method,
                    argument = p.argument is Object o ? remap(o) : p.argument,
                    hasArgument = p.hasArgument,
                });
            return copy;
        }

        protected void InvokePersistent()
        {
            foreach (var p in persistent.ToList())
            {
                if (p.target == null) continue;
                try { p.method.Invoke(p.target, p.hasArgument ? new[] { p.argument } : new object[0]); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke()
        {
            InvokePersistent();
            foreach (var c in _calls.ToList()) c();
        }
    }
}

namespace UnityEditor.Events
{
    /// <summary>What the Inspector does when a method is dragged onto an event.</summary>
    public static class UnityEventTools
    {
        static void Add(UnityEventBase ev, Delegate call, object argument, bool hasArgument) =>
            ev.persistent.Add(new UnityEventBase.PersistentCall
            {
                target = (UnityEngine.Object)call.Target,
                method = call.Method,
                argument = argument,
                hasArgument = hasArgument,
            });

        public static void AddPersistentListener(UnityEventBase ev, UnityAction call) => Add(ev, call, null, false);
        public static void AddObjectPersistentListener<T>(UnityEventBase ev, UnityAction<T> call, T argument) where T : UnityEngine.Object => Add(ev, call, argument, true);
        public static void AddBoolPersistentListener(UnityEventBase ev, UnityAction<bool> call, bool argument) => Add(ev, call, argument, true);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class LayoutElement : Behaviour
    {
        public bool ignoreLayout;
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    /// <summary>Places the active children every frame and on Canvas.ForceUpdateCanvases.</summary>
    public abstract class LayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();

        internal abstract void Place(RectTransform rect, List<RectTransform> children);

        internal static void RunAll()
        {
            var groups = Engine.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<LayoutGroup>()).Where(g => g.enabled)
                .OrderBy(g => Depth(g.transform)).ToList();
            foreach (var g in groups)
                g.Place((RectTransform)g.transform, g.transform._children
                    .Where(c => c.gameObject._activeSelf && (c.GetComponent<LayoutElement>() == null || !c.GetComponent<LayoutElement>().ignoreLayout))
                    .Cast<RectTransform>().ToList());
        }

        static int Depth(Transform t) => t._parent == null ? 0 : 1 + Depth(t._parent);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        /// <summary>
        /// The default constraint here is FixedColumnCount with 2 columns, whereas Unity's
        /// GridLayoutGroup defaults to Flexible; its FixedRowCount option is also absent.
        /// </summary>
        public Constraint constraint = Constraint.FixedColumnCount;
        public int constraintCount = 2;

        /// <summary>Rows from the top, each row centred.</summary>
        internal override void Place(RectTransform rect, List<RectTransform> children)
        {
            if (children.Count == 0) return;
            var r = rect.rect;
            int cols = constraint == Constraint.FixedColumnCount ? Math.Max(1, constraintCount)
                : Math.Max(1, (int)((r.width - padding.left - padding.right + spacing.x) / (cellSize.x + spacing.x)));
            int used = Math.Min(cols, children.Count);
            float width = used * cellSize.x + (used - 1) * spacing.x;
            for (int i = 0; i < children.Count; i++)
            {
                int c = i % cols, row = i / cols;
                children[i].sizeDelta = cellSize;
                // The block of used columns is centred on the rect, and no alignment setting or
                // left padding plays a part, whereas Unity's grid with its default upper-left
                // alignment starts at the left padding. For example, 3 columns of 100 with spacing
                // 10 in a rect centred at 0 give a width of 320 and x = -110, 0 and 110.
                children[i].localPosition = new Vector3(
                    r.center.x - width / 2 + c * (cellSize.x + spacing.x) + cellSize.x / 2,
                    r.yMax - padding.top - row * (cellSize.y + spacing.y) - cellSize.y / 2);
            }
        }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing;

        internal override void Place(RectTransform rect, List<RectTransform> children)
        {
            var r = rect.rect;
            float y = r.yMax - padding.top;
            foreach (var child in children)
            {
                float h = child.size.y;
                child.localPosition = new Vector3(r.center.x, y - h / 2);
                y -= h + spacing;
            }
        }
    }

    public class GraphicRaycaster : Behaviour
    {
        /// <summary>The active graphics under the pointer, topmost first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var hits = Engine.Subtree(gameObject).Where(o => o.activeInHierarchy)
                .SelectMany(o => o.GetComponents<Graphic>())
                .Where(g => g.enabled && g.raycastTarget && ((RectTransform)g.transform).worldRect.Contains(eventData.position))
                .Reverse();
            foreach (var g in hits) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
