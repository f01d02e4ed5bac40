/*
 * Lets the user spin a die by dragging over this object, then after a delay snaps the die to the
 * face left on top. Mouse-down records the pointer and cancels a pending snap. Drag turns the
 * target about world axes. Mouse-up starts the snap coroutine, which calls Rollable.FaceUp and
 * then rotates toward the stored rotation for the die's face.
 */
using System.Collections;
using UnityEngine;

public class ObjectRotator : MonoBehaviour {
    [HideInInspector] public DieState target;
    Vector2 mousePos;
    public float rotateStrength = 10;
    public float nearestFaceDelay = 1;
	
	void OnMouseDown () {
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
            // A press over UI does not cancel a snap that is already running.
            StopAllCoroutines();
        }
        mousePos = Input.mousePosition;
	}

    void OnMouseDrag () {
        // Pixel movement is divided by screen height. For example, with rotateStrength 10, a drag
        // of one full screen height turns the die 10 degrees.
        Vector3 offset = (Input.mousePosition - new Vector3(mousePos.x, mousePos.y)) * rotateStrength / Screen.height;
        mousePos = Input.mousePosition;
        // Horizontal drag turns the die about world forward, and vertical drag turns it about
        // world left.
        target.transform.Rotate(Vector3.forward, -offset.x, Space.World);
        target.transform.Rotate(Vector3.left, -offset.y, Space.World);
	}

    void OnMouseUp () {
        StartCoroutine(RotateTowardsNearestFace());
	}

    private IEnumerator RotateTowardsNearestFace () {
        yield return new WaitForSeconds(this.nearestFaceDelay);
        Rollable.FaceUp(target);
        Quaternion targetRotation = DiceManager.dieFaceRotations[this.target.faces.Length][this.target.face];
        // step is computed once from the first frame's deltaTime and reused on each later frame.
        float step = DiceManager.instance.diceRotateSpeed * Time.deltaTime;
        while (true) {
            // Completion is tested before the final RotateTowards, so the last frame lands exactly
            // on the target.
            bool rotationComplete = Quaternion.Angle(this.target.transform.rotation, targetRotation) < step;
            this.target.transform.rotation = Quaternion.RotateTowards(this.target.transform.rotation, targetRotation, step);
            if (rotationComplete) break;
            yield return null;
        }
    }
}
