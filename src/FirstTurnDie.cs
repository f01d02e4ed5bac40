/*
 * Rolls a six-sided die that decides who moves first. Start sets a random face, paints the first
 * three children with the player's portrait and the rest with the opponent's, then rolls after a
 * delay and the tutorial step. Update counts how long the die stays nearly still; MoveBack then
 * freezes its physics and reads the top face. The die returns to the center and turns to that
 * face's set rotation. A cocked die rolls again; otherwise it slides off to one side, hands the
 * first turn to a player, starts that player's roll and destroys itself.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class FirstTurnDie : MonoBehaviour {
	
	private Rigidbody rb;
	private BoxCollider bc;
	private bool movingBack;
    /// <summary>
    /// Starts at the center; later moved to a side. The check in UpdateRolling uses this value to
    /// tell the first return from the exit slide.
    /// </summary>
    private Vector3 originalPosition = new Vector3(0, 0.5f, 0);
    /// <summary>
    /// -1 means not rolling; from zero up it counts seconds spent below the movement threshold.
    /// </summary>
    private float timeStill = -1f;
	private bool isCocked;
	private int face = -1;

	private void Awake() {
		rb = GetComponent<Rigidbody>();
		bc = GetComponent<BoxCollider>();
	}

	private void Start() {
		// Random.Range with ints excludes the upper bound, so face is 0 to 5.
		transform.rotation = DiceManager.dieFaceRotations[6][face = Random.Range(0, 6)];
		// The opponent's portrait comes from the computer when there is one, otherwise from the
		// local opponent; each child needs a MeshRenderer.
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).GetComponent<MeshRenderer>().material = (i < 3 ? PlayerManager.playerPortrait : PhaseManager.computer == null ? PlayerManager.localOpponentPortrait : PhaseManager.computer.portrait).material;
		PhaseManager.Delay(1f, () => {
			TutorialManager.FirstTurn(() => {
				PhaseManager.Delay(2f, () => {
					PhaseManager.FadeAway();
					Roll();
				});
			});
		});
	}

	private void Update() {
		UpdateRolling();
	}

	/// <summary>
	/// Checks if this <c>Die</c> is moving.
	/// </summary>
	private void UpdateRolling() {
		if (movingBack) {
            // Move to original position and rotation.
			float step = Time.timeScale > 0 ? DiceManager.instance.diceReturnSpeed * Time.unscaledDeltaTime : 0;
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, originalPosition, step);
			step = Time.timeScale > 0 ? DiceManager.instance.diceRotateSpeed * Time.unscaledDeltaTime : 0;
			Quaternion faceRotation = DiceManager.dieFaceRotations[6][face];
			// Measured before turning, so rotated is true on the frame that closes the remaining
			// angle.
			bool rotated = Quaternion.Angle(transform.rotation, faceRotation) < step;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, faceRotation, step);
            // Exact equality works because MoveTowards lands on the target once it is within one
            // step.
            if (transform.localPosition.Equals(originalPosition) && rotated) {
                movingBack = false;

                if (originalPosition == new Vector3(0, 0.5f, 0)) {
					if (isCocked)
						Roll();
					else
						PhaseManager.Delay(0.5f, () => {
							movingBack = true;
                            // Face indices 0 to 2 send the die 6 units forward and give the
                            // opponent the first turn; indices 3 to 5 send it back and give it to
                            // the player.
                            originalPosition = (face < 3 ? Vector3.forward : Vector3.back) * 6f + Vector3.up * 0.5f;
							// The wait is the time to cover those 6 units, scaled by DiceManager's
							// timeScale: at speed 12 and timeScale 1, that is 0.5 s.
							PhaseManager.Delay(6 / DiceManager.instance.diceReturnSpeed * DiceManager.instance.timeScale, () => {
								Player turn = face < 3 ? PhaseManager.opponent : PhaseManager.player;
								PhaseManager.currentTurn = turn; PhaseManager.firstTurn = turn;
								PhaseManager.rollingDice = PhaseManager.currentTurn.Roll(); // local
								Destroy(gameObject);
							});
						});
				}
            }

        } else if (timeStill > -1) {
            // Wait until the Die is almost still to move it back.
            if (rb.velocity.magnitude < DiceManager.instance.diceMovementThreshold) {
                timeStill += Time.deltaTime;
                if (timeStill >= DiceManager.instance.diceStillnessDuration) {
                    MoveBack();
                }
            }
            else
                timeStill = 0;
        }
    }

	/// <summary>
	/// Moves the <c>Die</c> back to its original position.
	/// </summary>
	public void MoveBack() {
		// Ignored when no roll is being tracked.
		if (timeStill == -1) return;
		movingBack = true;
		timeStill = -1;
        // Kinematic plus trigger stops the die from reacting to physics while it is moved by hand.
        rb.isKinematic = true;
        bc.isTrigger = true;
		// FaceUp also sets face to the nearest face, which the return rotation uses.
		isCocked = !FaceUp();
	}

	/// <summary>
	/// Rolls the <c>Die</c>.
	/// </summary>
	public void Roll() {
		timeStill = 0;
		isCocked = false;
		rb.isKinematic = false;
		bc.isTrigger = false;
		Vector3 force = Vector3.up;
		// Starting at up makes the loop run at least once for any positive threshold. A unit
		// vector plus (0,2,0) lies within 30 degrees of up, and vectors closer than the threshold
		// are drawn again.
		while (Vector3.Angle(force, Vector3.up) < DiceManager.instance.thrownUpwardsThreshold)
			force = Random.onUnitSphere + new Vector3(0, 2, 0);
		rb.AddForce(force * DiceManager.instance.diceForce);
		rb.AddTorque(Random.onUnitSphere * DiceManager.instance.diceForce);
	}

	/// <summary>
	/// Turns world up into the die's local space and picks the face normal at the smallest angle
	/// from it. It stores that index in face and returns whether the die lies flat within
	/// cockedDieThreshold.
	/// </summary>
	public bool FaceUp() {
		float faceAngle = float.MaxValue;
		Vector3[] faces = DiceManager.dieFaces[6];
		Vector3 localUp = transform.InverseTransformDirection(Vector3.up);
		for (int i = 0; i < faces.Length; i++) {
			float angle = Vector3.Angle(localUp, faces[i]);
			if (angle < faceAngle) {
				faceAngle = angle;
				face = i;
			}
		}
		return faceAngle < DiceManager.instance.cockedDieThreshold;
	}
}
