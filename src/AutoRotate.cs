/*
 * Spins the object about its own axes at per-axis degrees per second, except while paused.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour {

	public float xRotateSpeed, zRotateSpeed, yRotateSpeed = 180;

	void Start () {
		
	}

	void Update () {
		Vector3 rotation = new Vector3(xRotateSpeed, yRotateSpeed, zRotateSpeed);
		if (Time.timeScale > 0)
			transform.Rotate(rotation * Time.unscaledDeltaTime, Space.Self);
	}
}
