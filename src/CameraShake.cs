/*
 * Shakes this object in two stages. Shake first jumps it away from its recorded start position
 * along a direction. A coroutine then jitters it randomly while easing it back, with the jitter
 * shrinking by dieOffRate each frame, and finally moves it straight home. The first instance
 * becomes the static _instance, and Shake runs the coroutine on that instance.
 */
using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour {
	public static CameraShake _instance ;  // singleton

	[TooltipAttribute("How far screen initially moves")]
	public float panStrength = 1.0f;
	
	[TooltipAttribute("How much screen shakes")]
	public float shakeStrength = 1.0f;                

	[TooltipAttribute("How quickly screen moves to its desired position")]
	public float maxPanSpeed = 1.0f;

	[TooltipAttribute("How slowly screen shake effect wears off - 1.0 never dies off")]
	public float dieOffRate = 0.9f;

	[HideInInspector]
	public   Vector3	original_Position;

	void  Awake ()
	{
		if(_instance == null) {
			_instance = this;
		} else if(_instance != this) {
			// A later duplicate removes only this component, not its GameObject.
			Destroy(this);
		}
		
		original_Position = transform.position;
	}

	public void  Shake ( float amount ,   Vector3  direction ) 
	{
		transform.position = original_Position - direction * amount *panStrength; 
		// Stopping coroutines first lets a new shake replace one in progress instead of running
		// alongside it.
		_instance.StopAllCoroutines();
		_instance.StartCoroutine ( _instance.cShake(	amount * shakeStrength) );
	}

	public IEnumerator cShake ( float amount  ) 
	{
		// Example: with amount 1, dieOffRate 0.9, maxPanSpeed 1 and 60 fps, the loop ends once
		// amount falls below about 0.0167, after about 39 frames.
		while (  amount > maxPanSpeed * Time.deltaTime )
		{
			transform.localPosition = Vector3.Lerp ( 	
				transform.localPosition + Random.insideUnitSphere * amount * Time.deltaTime,       
				original_Position, 
				Time.deltaTime * maxPanSpeed
				);
			
			amount *= dieOffRate;

			yield return null;
		}
		
		// The exact comparison ends because MoveTowards lands on the target once it is within one
		// step.
		while ( !transform.localPosition.Equals(original_Position) ){
			transform.localPosition = Vector3.MoveTowards(transform.localPosition,       
				original_Position, 
				Time.deltaTime * maxPanSpeed * 2
				);
			yield return null;
		}
	}
}
