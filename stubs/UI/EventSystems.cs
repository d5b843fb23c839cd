// Stand-in for UnityEngine.EventSystems (not Unity itself): the selection, and a pointer that
// clicks what lies under the mouse when its left button is released.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { if (current == this) current = null; }

        /// <summary>Deselects the old object and selects the new one (null selects nothing).</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var data = new BaseEventData(this);
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (old != null) foreach (Selectable s in old.GetComponents<Selectable>()) s.OnDeselect(data);
            if (selected != null) foreach (Selectable s in selected.GetComponents<Selectable>()) s.OnSelect(data);
        }

        /// <summary>A left click on the topmost hit Selectable selects it and presses it.</summary>
        void Update()
        {
            if (!Input.GetMouseButtonUp(0)) return;
            var pointer = new PointerEventData(this) { position = Input.mousePosition };
            var hits = new List<RaycastResult>();
            foreach (GraphicRaycaster raycaster in FindObjectsOfType<GraphicRaycaster>()) raycaster.Raycast(pointer, hits);
            Selectable target = hits.Select(h => h.gameObject.GetComponentInParent<Selectable>()).LastOrDefault(s => s != null && s.interactable);
            if (target == null) return;
            target.Select();
            target.Press();
        }
    }
}
