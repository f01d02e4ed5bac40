// Stand-in for the Unity engine (UnityEngine.EventSystems): the UI pointer is whatever UI element the
// host says it is on (Engine.pointerUI); there is no layout or hit test.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        static GameObject Pointed => Engine.pointerUI != null && Engine.pointerUI.activeInHierarchy ? Engine.pointerUI : null;

        public bool IsPointerOverGameObject() => Pointed != null;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (Pointed != null) raycastResults.Add(new RaycastResult { gameObject = Pointed });
        }
    }

    public class PointerEventData
    {
        public Vector2 position, delta;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
