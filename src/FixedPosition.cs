/*
 * In each LateUpdate, pins the object to a set world position and rotation, overriding movement
 * made earlier in the frame.
 */
using UnityEngine;

public class FixedPosition : MonoBehaviour {
    public Vector3 position;
    public Quaternion rotation;

	void LateUpdate () {
        this.transform.position = this.position;
        this.transform.rotation = this.rotation;
	}
}
