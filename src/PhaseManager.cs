/*
 * Runs a dice duel as a phase machine. Start picks the two sides, either a named computer opponent
 * or two local players, resets their points and installs the drag-and-drop rules for attacking and
 * casting. Dice report back through StoppedRolling, which rethrows cocked dice and then hands the
 * turn over in NextTurn before entering MULLIGAN or ATTACKING. FinishedAttacking checks for
 * victory and rolls the current side's dice again, so each side rolls at the end of its own turn
 * and the other side acts next. Turn and phase live in static fields, and every timed step runs as
 * a coroutine on the single instance.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(OpponentsManager))]
public class PhaseManager : MonoBehaviour {
	/// <summary>
	/// ENDED is final here: Roll, FinishedAttacking and the NextTurn callback all return early once
	/// it is set.
	/// </summary>
	public enum Phase { INITIAL_ROLLING, MULLIGAN, ROLLING, ATTACKING, CASTING, ENDED }
	public static PhaseManager instance;

	// When fading out UI elements when rolling, how transparent to make them
	[SerializeField, Tooltip("When fading out UI elements when rolling, how transparent to make them")] float fadeTransparency = 0.2f;
	/// <summary>
	/// These are the two sides only when opponentName is "Second player", which leaves computer
	/// null and makes the duel local versus.
	/// </summary>
	public static Player localP1, localP2;
	public static string opponentName = "Victor";
	/// <summary>
	/// A null victoryCutscene sends both Victory and Defeat to the same fixed level. A null
	/// lossCutscene makes Defeat play the built-in defeat cutscene instead.
	/// </summary>
	public static string victoryCutscene, lossCutscene;

	public GameObject playerDiceContainer;
	public GameObject opponentDiceContainer;

	[SerializeField] Renderer playerGlyph;
	[SerializeField] Renderer opponentGlyph;
	[SerializeField] GameObject finishRollingButton;
	public GameObject passTurnButton;
	[SerializeField] GameObject passTurnHighlight;
	[SerializeField] GameObject victoryIndicator;
	[SerializeField] GameObject defeatIndicator;
	[SerializeField] GameObject localVersusEndedIndicator;
	[SerializeField] GameObject separator;
	[SerializeField] TextMeshProUGUI turnIndicator;
	[SerializeField] Image playerPortrait;
	[SerializeField] Image opponentPortrait;
	public TextMeshProUGUI playerPoints;
	public TextMeshProUGUI opponentPoints;
	public GameObject cm;

	public static Player player, opponent;
	public static Opponent computer;
	public static Phase phase;
	/// <summary>
	/// This is the side whose dice are rolling or who is acting, and NextTurn swaps it between
	/// player and opponent.
	/// </summary>
	public static Player currentTurn;
	/// <summary>
	/// During INITIAL_ROLLING, currentTurn is compared with this to tell whether the second side
	/// still has to roll.
	/// </summary>
	public static Player firstTurn;
	private static bool _effectUsed;
	/// <summary>
	/// This reads as false whenever DiceManager allows several effects per turn, so the one-effect
	/// limit applies only when that setting is off. The setter stores the raw flag either way.
	/// </summary>
	public static bool effectUsed {
		get {
			return !DiceManager.instance.allowMultipleEffectsPerTurn && _effectUsed;
		}
		set {
			_effectUsed = value;
		}
	}
	/// <summary>
	/// Attack sets this and FinishedAttacking clears it. While it is set, further die-to-die drags
	/// are blocked and the pass-turn highlight can light.
	/// </summary>
	public static bool attackUsed;

	/// <summary>
	/// This counts the dice still expected in StoppedRolling. The turn advances once it reaches
	/// zero and no die has landed cocked.
	/// </summary>
	public static int rollingDice;
	DraggableObject dragManager;

	/// <summary>
	/// The scene's DraggableObject is found here so that Start can install the duel's drag rules on
	/// it.
	/// </summary>
	void Awake() {
		instance = this;
		dragManager = FindObjectOfType<DraggableObject>();
	}

	void Start() {
		// "Second player" selects local versus, and any other name is looked up as a computer
		// opponent.
		computer = opponentName == "Second player" ? null : OpponentsManager.Get(opponentName);
		player = computer == null ? localP1 : PlayerManager.player;
		opponent = computer == null ? localP2 : computer.GetPlayer();
		player.points = 0;
		opponent.points = 0;
		playerPortrait.sprite = PlayerManager.playerPortrait.sprite;
		opponentPortrait.sprite = computer == null ? PlayerManager.localOpponentPortrait.sprite : computer.portrait.sprite;
		player.Init(playerDiceContainer);
		opponent.Init(opponentDiceContainer);
		phase = Phase.INITIAL_ROLLING;
		foreach (DieState state in player.states) state.GetComponent<Selectable>().onDown = true;
		foreach (DieState state in opponent.states) state.GetComponent<Selectable>().onDown = true;

		// A die can be dragged only by a side allowed to attack, and only while no dice are
		// selected. Otherwise SelectionManager decides, and a draggable item uses its first child
		// as the cursor with UI checks off until the drop or cancel.
		dragManager.isValidSubject = gameObject => {
			if (gameObject.GetComponent<DieState>() != null && IsPlayerTurn(true) && SelectionManager.selectedDice.Count == 0) return true;
			if (SelectionManager.IsDraggable(gameObject)) {
				dragManager.cursor = gameObject.transform.GetChild(0).gameObject;
				dragManager.checkUI = false;
				return true;
			}
			return false;
		};

		// A dragged die is valid on an action. It is also valid on a living die of the other side,
		// provided the dragged die belongs to the current side, is selectable and no attack has
		// been used this turn.
		dragManager.isValidTarget = (subject, target) => {
			DieState targetState = target.GetComponent<DieState>();
			if (subject.GetComponent<DieState>() != null) {
				if (SelectionManager.IsAction(target) || (subject.GetComponent<DieState>().isSelectable && targetState != null && !attackUsed && System.Array.IndexOf(currentTurn.states, targetState) == -1 && System.Array.IndexOf(currentTurn.states, subject.GetComponent<DieState>()) > -1 && targetState.health > 0))
					return true;
			}
			// A dragged action needs a living die other than the action wheel's own die. Attack
			// actions need a die outside the current side, while other actions ask the effect on
			// the wheel die's current face whether it can be cast on that target.
			return targetState != null && SelectionManager.IsAction(subject) && SelectionManager.actionWheelTarget != targetState && targetState.health > 0 && (
				SelectionManager.IsAttackAction(subject) ? System.Array.IndexOf(currentTurn.states, targetState) == -1 : DiceEffectsManager.effectsDictionary[SelectionManager.actionWheelTarget.currentFace.effect].CanCast(SelectionManager.actionWheelTarget, targetState)
			);
		};

		dragManager.getSubjectPosition = subject => {
			if (SelectionManager.IsAction(subject)) {
				// Actions sit in screen space, so their position is converted to world space and
				// flattened to a height of 0.0005. Dice are lifted by almost half a unit.
				Vector3 worldPosition = Camera.main.ScreenToWorldPoint(subject.transform.position);
				worldPosition.y = 0.0005f;
				return worldPosition;
			}
			return subject.transform.position + Vector3.up * 0.499f;
		};

		// For a die dropped on a die, and for an attack action, the attacker passed to Attack is
		// the action wheel's die, not the dragged object. A die dropped on anything else clicks
		// that target's Button. Remaining actions make the wheel's die the caster and pick the
		// target.
		dragManager.callback = (subject, target) => {
			if (subject.GetComponent<DieState>() != null) {
				if (target.GetComponent<DieState>() != null) {
					Attack(SelectionManager.actionWheelTarget, target.GetComponent<DieState>());
					SelectionManager.instance.CloseActionWheel();
				} else {
					target.GetComponent<Button>().onClick.Invoke();
				}
			} else if (SelectionManager.IsAttackAction(subject)) {
				Attack(SelectionManager.actionWheelTarget, target.GetComponent<DieState>());
				SelectionManager.instance.CloseActionWheel();
			} else {
				SelectionManager.caster = SelectionManager.actionWheelTarget;
				SelectionManager.SelectEffectTarget(target.GetComponent<DieState>());
			}
			dragManager.checkUI = true;
		};

		// A cancelled drag closes the wheel when nothing is selected. A plain click on an
		// unselected die while the wheel is open clears its onDown flag, and any other click
		// deselects the die.
		dragManager.cancel = (subject, dragged) => {
			if (dragged) {
				if (SelectionManager.selectedDice.Count == 0) {
					SelectionManager.instance.CloseActionWheel();
				}
				if (subject.GetComponent<Selectable>() != null) {
					subject.GetComponent<Selectable>().onDown = true;
				}
			} else {
				DieState state = subject.GetComponent<DieState>();
				if (state != null) {
					if (!SelectionManager.selectedDice.ContainsKey(state) && SelectionManager.actionWheelTarget != null) {
						subject.GetComponent<Selectable>().onDown = false;
					} else {
						SelectionManager.DeselectDie(state);
					}
				}
			}
			// This restores the UI check that isValidSubject may have turned off.
			dragManager.checkUI = true;
		};

		// The escape menu stays shut while the selection blackout is up, and opening it closes any
		// inspect view.
		var menu = FindObjectOfType<EscapeMenu>();
		menu.canOpenMenu = () => !SelectionManager.instance.blackout.activeSelf;
		menu.cancelOpen = () => SelectionManager.instance.CloseInspect();
	}

	/// <summary>
	/// Once every die of the rolling side is still, each die is sent back with MoveBack. The
	/// initial roll waits until both sides are still.
	/// </summary>
	void Update() {
		if (phase == Phase.ROLLING || phase == Phase.MULLIGAN) {
			if (CheckStill(currentTurn)) {
				for (int i = 0; i < currentTurn.dice.Length; i++) {
					currentTurn.states[i].gameObject.GetComponent<Rollable>().MoveBack();
				}
			}
		} else if (phase == Phase.INITIAL_ROLLING && CheckStill(player) && CheckStill(opponent)) {
			for (int i = 0; i < player.dice.Length; i++) {
				player.states[i].gameObject.GetComponent<Rollable>().MoveBack();
			}
			for (int i = 0; i < opponent.dice.Length; i++) {
				opponent.states[i].gameObject.GetComponent<Rollable>().MoveBack();
			}
		}

		// The glyph of the side whose turn it is moves toward full emission and the other moves
		// toward zero, at one unit per unscaled second, so the change ignores time scale.
		if (currentTurn == player) {
			playerGlyph.material.SetFloat("_EmissionMultipleAmount", Mathf.MoveTowards(playerGlyph.material.GetFloat("_EmissionMultipleAmount"), 1f, Time.unscaledDeltaTime));
			opponentGlyph.material.SetFloat("_EmissionMultipleAmount", Mathf.MoveTowards(opponentGlyph.material.GetFloat("_EmissionMultipleAmount"), 0f, Time.unscaledDeltaTime));
		} else {
			playerGlyph.material.SetFloat("_EmissionMultipleAmount", Mathf.MoveTowards(playerGlyph.material.GetFloat("_EmissionMultipleAmount"), 0f, Time.unscaledDeltaTime));
			opponentGlyph.material.SetFloat("_EmissionMultipleAmount", Mathf.MoveTowards(opponentGlyph.material.GetFloat("_EmissionMultipleAmount"), 1f, Time.unscaledDeltaTime));
		}
	}

	/// <summary>
	/// The loop runs to dice.Length but reads states, so states needs at least that many entries.
	/// </summary>
	bool CheckStill(Player player) {
		for (int i = 0; i < player.dice.Length; i++) {
			if (!player.states[i].gameObject.GetComponent<Rollable>().isStill) return false;
		}
		return true;
	}

	/// <summary>
	/// This rolls the current side's dice, and the returned count drives StoppedRolling. A roll
	/// that starts no dice calls StoppedRolling at once so the turn still advances.
	/// </summary>
	public static void Roll() {
		// A duel forfeited or won while this roll was waiting stays ended.
		if (phase == Phase.ENDED) return;
		SelectionManager.instance.CloseActionWheel();
		SelectionManager.DeselectAll();
		instance.dragManager.Stop();
		phase = Phase.ROLLING;
		rollingDice = currentTurn.Roll();
		if (rollingDice <= 0) instance.StoppedRolling();
		FadeAway();
	}

	/// <summary>
	/// Each call counts one die down. On the last one, cocked dice are added back and rethrown
	/// after the longest RemoveEffects duration. For example, with three dice rolled and one
	/// cocked, the count goes from 3 to 0 and back to 1, so the method returns and waits for that
	/// reroll.
	/// </summary>
	public void StoppedRolling() {
		rollingDice--;
		if (rollingDice <= 0) {
			// Dice that land cocked are counted as rolling again. They are thrown once their
			// removed effects finish animating, so the turn waits for their rerolls.
			DieState[] cocked = currentTurn.states.Where(state => state.gameObject.GetComponent<Rollable>().isCocked).ToArray();
			rollingDice += cocked.Length;
			float maxDuration = 0f;
			foreach (DieState state in cocked) maxDuration = Mathf.Max(maxDuration, state.RemoveEffects());
			// This is scheduled even when nothing is cocked; with an empty array the delay is zero
			// and the callback throws nothing.
			Delay(maxDuration, () => {
				foreach (DieState state in cocked) state.gameObject.GetComponent<Rollable>().Roll();
			});

			if (rollingDice > 0) return;
			FadeIn();
			NextTurn(() => {
				// A duel that ended while the dice rolled or a tutorial line showed stays ended.
				if (phase == Phase.ENDED) return;
				if (phase == Phase.INITIAL_ROLLING) {
					// During INITIAL_ROLLING the other side rolls after the first one. Once
					// currentTurn is no longer firstTurn, both sides have rolled and the duel
					// moves to MULLIGAN.
					if (currentTurn == firstTurn) {
						currentTurn = firstTurn == player ? opponent : player;
						FadeAway();
						rollingDice = currentTurn.Roll();
					} else {
						phase = Phase.MULLIGAN;
						instance.separator.SetActive(true);
						// The computer picks its rerolls through the Mulligan coroutine, while a
						// human side gets the finish-rolling button instead.
						if (currentTurn == opponent && computer != null) {
							instance.StartCoroutine(instance.Mulligan());
						} else {
							instance.finishRollingButton.SetActive(true);
						}
					}
				} else {
					phase = Phase.ATTACKING;
					if (currentTurn == opponent && computer != null) {
						Delay(0.5f, computer.Act);
					} else {
						// For the opponent's side the button anchors to the left edge and moves
						// 82.5 units inward. For the player's side it anchors to the right edge
						// and moves 82.5 units inward.
						instance.passTurnButton.SetActive(true);
						RectTransform rt = instance.passTurnButton.GetComponent<RectTransform>();
						rt.anchorMin = rt.anchorMax = new Vector2(currentTurn == opponent ? 0f : 1f, 0.5f);
						rt.anchoredPosition = new Vector2(currentTurn == opponent ? 82.5f : -82.5f, 26f);
						instance.passTurnButton.GetComponent<Button>().interactable = true;
						instance.passTurnHighlight.SetActive(false);
					}
				}
			});
		}
	}

	/// <summary>
	/// This ends an attack turn by resetting the per-turn flags and checking for victory. If the
	/// duel goes on, the current side rolls after half a second, which leads through StoppedRolling
	/// to the other side's turn.
	/// </summary>
	public void FinishedAttacking() {
		instance.passTurnButton.SetActive(false);
		if (phase == Phase.ENDED) return;
		effectUsed = false;
		attackUsed = false;
		CheckVictory();
		if (phase == Phase.ENDED) return;
		if (currentTurn == opponent) {
			Delay(0.5f, () => {
				Roll();
			});
		} else {
			Delay(0.5f, () => {
				Roll();
			});
		}
	}

	/// <summary>
	/// The highlight lights only after an attack has been made this turn.
	/// </summary>
	public static void CheckPassTurnHighlight() {
		if (!attackUsed) return;
		instance.passTurnHighlight.SetActive(true);
	}

	/// <summary>
	/// A side loses when none of its dice has an armored face. The player side is checked first, so
	/// if both sides are wiped at once, the player's loss is the one shown.
	/// </summary>
	public static void CheckVictory() {
		bool sideLost = true;
		for (int i = 0; i < player.states.Length; i++) {
			if (player.states[i].hasArmoredFace) {
				sideLost = false;
				break;
			}
		}
		if (sideLost) {
			// Without a computer opponent, the shared local-versus banner names the winner.
			if (computer == null) {
				instance.localVersusEndedIndicator.SetActive(true);
				instance.localVersusEndedIndicator.GetComponentInChildren<TextMeshProUGUI>().text = "Second Player Won!";
			} else {
				instance.defeatIndicator.SetActive(true);
			}
			phase = Phase.ENDED;
			MusicManager.Instance.Stop();
			return;
		}

		sideLost = true;
		for (int i = 0; i < opponent.states.Length; i++) {
			if (opponent.states[i].hasArmoredFace) {
				sideLost = false;
				break;
			}
		}
		if (sideLost) {
			if (computer == null) {
				instance.localVersusEndedIndicator.SetActive(true);
				instance.localVersusEndedIndicator.GetComponentInChildren<TextMeshProUGUI>().text = "First Player Won!";
			} else {
				instance.victoryIndicator.SetActive(true);
			}
			phase = Phase.ENDED;
			MusicManager.Instance.Stop();
			return;
		}
	}

	/// <summary>
	/// This rerolls the dice picked during MULLIGAN. rollingDice is set to the number of selected
	/// dice before they are thrown and the selection is cleared. With nothing selected,
	/// StoppedRolling runs directly so the duel still moves on.
	/// </summary>
	public void FinishRolling() {
		instance.finishRollingButton.SetActive(false);
		var enumerator = SelectionManager.selectedDice.Keys.GetEnumerator();
		rollingDice = SelectionManager.selectedDice.Count;
		while (enumerator.MoveNext()) enumerator.Current.gameObject.GetComponent<Rollable>().Roll();
		SelectionManager.DeselectAll();
		if (rollingDice == 0) instance.StoppedRolling();
		FadeAway();
	}

	/// <summary>
	/// In INITIAL_ROLLING the turn is not swapped; the indicator text is set and the callback runs
	/// at once. Otherwise the outgoing side's effects tick down, the turn swaps and the incoming
	/// side's effects tick down, each step waiting for the duration DecrementEffects returns. Then
	/// points are granted and the tutorial hook runs the callback.
	/// </summary>
	void NextTurn(System.Action callback) {
		if (phase == Phase.INITIAL_ROLLING) {
			if (currentTurn == player) {
				turnIndicator.text = computer == null ? "First player selecting dice to reroll" : "Select dice to reroll";
			} else {
				currentTurn = opponent;
				turnIndicator.text = opponentName + " selecting dice to reroll";
			}
			callback();
		} else {
			Delay(currentTurn.DecrementEffects(), () => {
				if (currentTurn == player) {
					currentTurn = opponent;
					turnIndicator.text = opponentName + "'s turn";
				} else {
					currentTurn = player;
					turnIndicator.text = computer == null ? "First player's Turn" : "Your turn";
				}
				Delay(currentTurn.DecrementEffects(), () => {
					Vector3 beginning = Vector3.up * 5f;
					// The round reward spawns five units above the world origin. The dead-die
					// reward spawns five units above each dead die of the incoming side.
					if (PointsManager.instance.rewardPerRound) {
						PointsManager.SpawnPoint(beginning, currentTurn);
					}
					if (PointsManager.instance.rewardPerDeadDiePerRound) {
						foreach (DieState state in currentTurn.states) {
							if (state.health <= 0) PointsManager.SpawnPoint(state.transform.position + beginning, currentTurn);
						}
					}
					TutorialManager.YourTurn(() => callback());
				});
			});
		}
	}

	/// <summary>
	/// With no computer opponent, either side counts as the player. attackPhaseOnly limits the
	/// check to ATTACKING; otherwise CASTING and MULLIGAN count as well.
	/// </summary>
	public static bool IsPlayerTurn(bool attackPhaseOnly = false) {
		return (currentTurn == player || computer == null) && (phase == Phase.ATTACKING || (!attackPhaseOnly && (phase == Phase.CASTING || phase == Phase.MULLIGAN)));
	}

	/// <summary>
	/// The wait runs as a coroutine on the instance, so it stops if that object is disabled or
	/// destroyed.
	/// </summary>
	public static void Delay(float seconds, System.Action callback) {
		instance.StartCoroutine(instance.DelayInternal(seconds, callback));
	}

	/// <summary>
	/// The pass-turn button stays disabled until the Attack's callback runs, and that callback also
	/// re-checks victory and the highlight. At impact both dice damage each other, attacker first.
	/// </summary>
	public static Attack Attack(DieState attacker, DieState defender) {
		instance.passTurnButton.GetComponent<Button>().interactable = false;
		attackUsed = true;
		Attack attack = attacker.gameObject.AddComponent<Attack>();
		attack.target = defender;
		attack.isAttackingOpponent = System.Array.IndexOf(opponent.states, defender) > -1;
		attack.impact = () => {
			instance.Damage(attacker, defender);
			instance.Damage(defender, attacker);
		};
		attack.callback = () => {
			CheckVictory();
			CheckPassTurnHighlight();
			instance.passTurnButton.GetComponent<Button>().interactable = true;
		};
		SelectionManager.DeselectAll();
		return attack;
	}

	/// <summary>
	/// An attacker whose current face has no armor deals nothing. Damage reaches health only when
	/// the defender's face armor is already zero; otherwise it wears the armor down to no less than
	/// zero, with no spill-over. For example, armor 2 against damage 3 leaves armor 0 and health
	/// unchanged, and that defender's return blow then deals 0.
	/// </summary>
	void Damage(DieState attacker, DieState defender) {
		int damage = attacker.faces[attacker.face].armor > 0 ? attacker.faces[attacker.face].damage : 0;
		int armor = defender.faces[defender.face].armor;
		if (armor == 0) {
			defender.health -= damage;
		} else {
			defender.faces[defender.face].armor = System.Math.Max(0, armor - damage);
		}
	}

	/// <summary>
	/// Every Image under both portraits' parents fades to fadeTransparency over 0.1 seconds,
	/// ignoring time scale. FadeIn restores full alpha the same way.
	/// </summary>
	public static void FadeAway() {
		var playerImages = instance.playerPortrait.transform.parent.GetComponentsInChildren<Image>();
		for (int i = 0; i < playerImages.Length; i++) {
			playerImages[i].CrossFadeAlpha(instance.fadeTransparency, 0.1f, true);
		}

		var opponentImages = instance.opponentPortrait.transform.parent.GetComponentsInChildren<Image>();
		for (int i = 0; i < opponentImages.Length; i++) {
			opponentImages[i].CrossFadeAlpha(instance.fadeTransparency, 0.1f, true);
		}
	}

	public static void FadeIn() {
		var playerImages = instance.playerPortrait.transform.parent.GetComponentsInChildren<Image>();
		for (int i = 0; i < playerImages.Length; i++) {
			playerImages[i].CrossFadeAlpha(1f, 0.1f, true);
		}

		var opponentImages = instance.opponentPortrait.transform.parent.GetComponentsInChildren<Image>();
		for (int i = 0; i < opponentImages.Length; i++) {
			opponentImages[i].CrossFadeAlpha(1f, 0.1f, true);
		}
	}

	System.Collections.IEnumerator DelayInternal(float seconds, System.Action callback) {
		yield return new WaitForSeconds(seconds);
		callback();
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so with five dice the computer rerolls
	/// between zero and four. Because rerolls stays below the die count, an unselected die always
	/// exists and the picking loop ends.
	/// </summary>
	IEnumerator Mulligan() {
		int rerolls = Random.Range(0, currentTurn.states.Length);
		while (rerolls > 0) {
			yield return new WaitForSeconds(0.5f);
			DieState die = null;
			while (die == null || SelectionManager.selectedDice.ContainsKey(die)) die = currentTurn.states[Random.Range(0, currentTurn.states.Length)];
			SelectionManager.SelectDie(die);
			rerolls--;
		}
		yield return new WaitForSeconds(0.5f);
		FinishRolling();
	}

	/// <summary>
	/// Without a victory cutscene the duel returns to a fixed level. Otherwise the cutscene is
	/// stored and saved in PlayerManager, and the cutscene level loads.
	/// </summary>
	public void Victory() {
		if (PhaseManager.victoryCutscene == null) {
			LevelManager.Instance.LoadLevel("02a_City");
		} else {
			PlayerManager.cutscene = PhaseManager.victoryCutscene;
			LevelManager.Instance.LoadLevel("00CS");
		}
	}

	/// <summary>
	/// This ends the duel as a loss and clears lossCutscene, so Defeat plays the built-in defeat
	/// cutscene unless victoryCutscene is null.
	/// </summary>
	public void Forfeit() {
		FindObjectOfType<EscapeMenu>().ToggleMenu();
		defeatIndicator.SetActive(true);
		phase = Phase.ENDED;
		MusicManager.Instance.Stop();
		PhaseManager.lossCutscene = null;
	}

	/// <summary>
	/// With no victory cutscene, this loads the same level as Victory. With no loss cutscene, it
	/// hides the banner and plays the built-in cutscene through Delay. Otherwise it stores the loss
	/// cutscene and loads its level.
	/// </summary>
	public void Defeat() {
		if (PhaseManager.victoryCutscene == null) {
			LevelManager.Instance.LoadLevel("02a_City");
		} else if (PhaseManager.lossCutscene == null) {
			defeatIndicator.SetActive(false);
			Delay(0f, () => {
				TutorialManager.PlayCutscene("Defeat", () => { });
			});
		} else {
			PlayerManager.cutscene = PhaseManager.lossCutscene;
			LevelManager.Instance.LoadLevel("00CS");
		}
	}
}
