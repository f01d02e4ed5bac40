/*
 * Lets the user drag a UI panel that is wider than the screen sideways, clamping its x position so
 * the panel keeps covering the screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggablePanel : MonoBehaviour, IDragHandler {
	RectTransform rect;
    public float draggingModifier = 1;
    float width;

	void Start() {
        rect = GetComponent<RectTransform>();
        // width is half the panel's extra width beyond the screen's aspect, in panel units. For
        // example, a 2000x1000 panel on a 16:9 screen gives (2 - 1.778) * 1000 / 2 ≈ 111.
        width = (rect.sizeDelta.x / rect.sizeDelta.y - (float)Screen.width / Screen.height) * rect.sizeDelta.y / 2;
	}
	
	public void OnDrag (PointerEventData data) {
        // A panel no wider than the screen's aspect gets a negative width and is never moved.
        if (width < 0) {
            return;
        }

        // The pixel delta is scaled by panel height over screen height to convert it into panel
        // units.
        rect.localPosition += new Vector3(data.delta.x, 0) * draggingModifier * rect.sizeDelta.y / Screen.height;
        if (rect.localPosition.x < -width) {
            rect.localPosition = new Vector3(-width, rect.localPosition.y);
        }
        if (rect.localPosition.x > width) {
            rect.localPosition = new Vector3(width, rect.localPosition.y);
        }
	}
}
