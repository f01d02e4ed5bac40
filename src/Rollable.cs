/*
 * Gives a game die its roll: Roll waits for the DieState to rise, then throws it with physics, and
 * Update counts how long it stays nearly still. Other code reads isStill and calls MoveBack, which
 * freezes physics and finds the top face. The die then returns to originalPosition, turns to that
 * face's rotation for its face count, sinks, applies its effects, and reports to PhaseManager that
 * it stopped. Collisions play die-on-die or die-on-felt sounds.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(DieState))]
public class Rollable : MonoBehaviour {
	
	private Rigidbody rb;
	private BoxCollider bc;
	private bool movingBack;
	private DieState state;
	private float timeStill = -1;
	/// <summary>
	/// Set by other code; the return target in local space.
	/// </summary>
	[HideInInspector] public Vector3 originalPosition;
	[HideInInspector] public bool isCocked;

	/// <summary>
	/// True from Roll's callback until MoveBack.
	/// </summary>
	public bool isRolling { get { return timeStill > -1; } }
	/// <summary>
	/// With a stillness duration of 0.5, a count of 0.6 reads as still. Unlike FirstTurnDie, this
	/// class never calls MoveBack itself.
	/// </summary>
	public bool isStill { get { return timeStill == -1 || timeStill >= DiceManager.instance.diceStillnessDuration; } }

	private void Awake() {
		rb = GetComponent<Rigidbody>();
		bc = GetComponent<BoxCollider>();
		state = GetComponent<DieState>();
	}

	private void Update() {
		UpdateRolling();
	}

	/// <summary>
	/// Checks if this <c>Die</c> is moving.
	/// </summary>
	private void UpdateRolling() {
		if (movingBack) {
			// Move back to its starting position.
			float step = Time.timeScale > 0 ? DiceManager.instance.diceReturnSpeed * Time.unscaledDeltaTime : 0;
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, originalPosition, step);
			step = Time.timeScale > 0 ? DiceManager.instance.diceRotateSpeed * Time.unscaledDeltaTime : 0;
			// The rotation table is keyed by face count, then by the face index FaceUp stored.
			Quaternion faceRotation = DiceManager.dieFaceRotations[state.faces.Length][state.face];
			bool rotated = Quaternion.Angle(transform.rotation, faceRotation) < step;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, faceRotation, step);
			if (transform.localPosition.Equals(originalPosition) && rotated) {
				// AddEffects' return value is used as the delay before StoppedRolling. Clearing
				// movingBack right away makes this block run once, while the callbacks finish
				// later.
				state.Sink(() => {
					PhaseManager.Delay(state.AddEffects(), () => {
						PhaseManager.instance.StoppedRolling();
					});
				});
				rb.isKinematic = true;
				movingBack = false;
			}
			
		} else if (timeStill > -1) {
			// Track how long the Die has been almost still.
			if (rb.velocity.magnitude < DiceManager.instance.diceMovementThreshold) {
				timeStill += Time.deltaTime;
			}
			else
				timeStill = 0;
		}
	}

	/// <summary>
	/// Moves the <c>Die</c> back to its original position.
	/// </summary>
	public void MoveBack() {
		if (timeStill == -1) return;
		movingBack = true;
		timeStill = -1;
		rb.isKinematic = true;
		bc.isTrigger = true;
		// The cocked flag is only recorded here for other code to read.
		isCocked = !FaceUp(state);
	}

	/// <summary>
	/// Rolls the <c>Die</c>.
	/// </summary>
	public void Roll() {
		// timeStill stays -1 until Raise calls back, so isRolling is false while the die rises.
		state.Raise(() => {
			Tooltip tooltip = state.gameObject.GetComponent<Tooltip>();
			// Hides any open tooltip before the throw.
			if (tooltip != null) tooltip.OnMouseExit();
			timeStill = 0;
			isCocked = false;
			rb.isKinematic = false;
			bc.isTrigger = false;
			Vector3 force = Vector3.up;
			while (Vector3.Angle(force, Vector3.up) < DiceManager.instance.thrownUpwardsThreshold)
				force = UnityEngine.Random.onUnitSphere + new Vector3(0, 2, 0);
			rb.AddForce(force * DiceManager.instance.diceForce);
			rb.AddTorque(UnityEngine.Random.onUnitSphere * DiceManager.instance.diceForce);
		});
	}

	/// <summary>
	/// Static so the facing of any DieState can be read; it writes the nearest face index into
	/// state.face.
	/// </summary>
	public static bool FaceUp(DieState state) {
		float faceAngle = float.MaxValue;
		Vector3[] faces = DiceManager.dieFaces[state.faces.Length];
		Vector3 localUp = state.transform.InverseTransformDirection(Vector3.up);
		for (int i = 0; i < faces.Length; i++) {
			float angle = Vector3.Angle(localUp, faces[i]);
			if (angle < faceAngle) {
				faceAngle = angle;
				state.face = i;
			}
		}
		return faceAngle < DiceManager.instance.cockedDieThreshold;
	}

	private void OnCollisionEnter(Collision collision) {
		AudioClip[] sounds = null;

		DieState otherDie = collision.gameObject.GetComponent<DieState>();
		// Another DieState picks the die-on-die sounds; anything else, such as the table, gets the
		// felt sounds. The first contact point places the sound.
		sounds = otherDie == null ? SoundsManager.instance.dieOnFeltSounds : SoundsManager.instance.dieOnDieSounds;

		if (sounds != null) SoundsManager.PlaySound(sounds, collision.contacts[0].point);
	}
}
