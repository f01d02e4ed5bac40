/*
 * Routes clicks on dice by game phase, tracks which dice are selected, and drives the on-screen
 * action wheels. Shared static state ties this together: selectedDice holds each selected die with
 * its indicator object, actionWheelTarget names the die whose wheel is open, and caster holds the
 * die casting a targeted effect. Static methods reach serialized objects through instance, so
 * Awake must run first. Wheel buttons lead to attacking, casting, flipping or picking a face, and
 * each of these deducts points from PhaseManager.currentTurn and refreshes that side's points
 * label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class SelectionManager : MonoBehaviour
{
	public static SelectionManager instance;

	/// <summary>
	/// Each value is the indicator object instantiated under its die, so removing an entry without
	/// destroying the value would leave the indicator showing. SelectDefender treats the first key
	/// enumerated as the attacker.
	/// </summary>
	public static Dictionary<DieState, GameObject> selectedDice = new Dictionary<DieState, GameObject>();

	public GameObject tooltipCanvas;

	[SerializeField] GameObject actionWheel;
	[SerializeField] GameObject actionWheelOpponent;
	[SerializeField] GameObject actionWheelBlockout;

	public GameObject blackout;
	[SerializeField] GameObject buttons;
	[SerializeField] GameObject selectedDieIndicatorPrefab;

	[SerializeField] GameObject faceSelector;

	/// <summary>
	/// Null means no wheel is open. Inspect and SelectFace set it again after closing the wheel, so
	/// later calls still know which die is meant.
	/// </summary>
	public static DieState actionWheelTarget;
	public static DieState caster;

	void Awake()
	{
		instance = this;
		// The selection is static, so a new duel clears what the last one left selected.
		selectedDice.Clear();
		actionWheelTarget = null;
	}

	/// <summary>
	/// In ATTACKING, clicking one of the current side's dice toggles it: a selected die is
	/// deselected, and otherwise its wheel opens only when nothing is selected. Clicking another
	/// die makes it the defender if an attacker is selected, or else opens the opponent wheel. In
	/// CASTING, clicking the selected caster cancels back to ATTACKING, and any living die becomes
	/// the target. In MULLIGAN, selectable own dice toggle an indicator without a wheel.
	/// </summary>
	public static void SelectDie(DieState die)
	{
		switch (PhaseManager.phase)
		{
			case PhaseManager.Phase.ATTACKING:
				// Array.IndexOf returns -1 when the die is not among the current turn's states.
				if (System.Array.IndexOf(PhaseManager.currentTurn.states,die) > -1)
				{
					if (selectedDice.ContainsKey(die))
					{
						DeselectDie(die);
					}
					else if (selectedDice.Count <= 0)
					{
						OpenActionWheel(die);
					}
				}
				else if (PhaseManager.IsPlayerTurn(false))
				{
					if (selectedDice.Count > 0)
					{
						instance.SelectDefender(die);
					}
					else
					{
						OpenOpponentActionWheel(die);
					}
				}
				break;
			case PhaseManager.Phase.CASTING:
				if (selectedDice.ContainsKey(die))
				{
					DeselectDie(die);
					PhaseManager.phase = PhaseManager.Phase.ATTACKING;
				}
				else if (die.health > 0)
				{
					SelectEffectTarget(die);
				}
				break;
			case PhaseManager.Phase.MULLIGAN:
				if (System.Array.IndexOf(PhaseManager.currentTurn.states,die) > -1)
				{
					if (selectedDice.ContainsKey(die))
					{
						DeselectDie(die);
					}
					else if (die.isSelectable)
					{
						selectedDice.Add(die,Instantiate(instance.selectedDieIndicatorPrefab,die.gameObject.transform));
						// The indicator is parented to the die, so its rotation is reset to keep
						// it from taking on the die's tilt.
						selectedDice[die].transform.rotation = Quaternion.identity;
					}
				}
				break;
		}
	}

	public void ClickBlockout()
	{
		// The count is read only when the delayed callback runs, not at the moment of the click,
		// and the wheel stays open while any die is selected.
		PhaseManager.Delay(0f,()=>{
			if (selectedDice.Count == 0)
			{
				CloseActionWheel();
			}
		});
	}

	public static void DeselectDie(DieState die)
	{
		// This closes the wheel when it belongs to this die, even if the die itself was never
		// selected.
		if (actionWheelTarget == die)
		{
			instance.CloseActionWheel();
		}

		if (!selectedDice.ContainsKey(die))
		{
			return;
		}

		Destroy(selectedDice[die]);
		selectedDice.Remove(die);
	}

	public static void DeselectAll()
	{
		// Indicators are destroyed here, and the whole map is cleared afterwards.
		var keys = selectedDice.Keys.GetEnumerator();
		while (keys.MoveNext())
		{
			Destroy(selectedDice[keys.Current]);
		}

		selectedDice.Clear();
	}

	/// <summary>
	/// Clicking the die whose wheel is already open closes it and returns false, so callers skip
	/// filling in the buttons. The screen position is divided by the canvas scale to get canvas
	/// units. For example, a die at screen (800,400) under a canvas scaled 0.5 gives
	/// anchoredPosition (1600,800). Both wheels are hidden before the requested one is shown with
	/// the blockout.
	/// </summary>
	public static bool OpenWheel(DieState die,GameObject actionWheel)
	{
		if (actionWheelTarget == die)
		{
			instance.CloseActionWheel();
			return false;
		}

		if (actionWheelTarget != null)
		{
			actionWheelTarget.GetComponent<Selectable>().onDown = true;
		}

		Vector3 actionWheelPosition = Camera.main.WorldToScreenPoint(die.gameObject.transform.position);
		Vector3 canvasScale = actionWheel.GetComponentInParent<Canvas>().GetComponent<RectTransform>().localScale;
		actionWheelPosition.x /= canvasScale.x;
		actionWheelPosition.y /= canvasScale.y;
		actionWheelPosition.z /= canvasScale.z;
		actionWheel.GetComponent<RectTransform>().anchoredPosition = actionWheelPosition;

		if (instance.actionWheel.activeSelf)
		{
			instance.actionWheel.SetActive(false);
		}

		if (instance.actionWheelOpponent.activeSelf)
		{
			instance.actionWheelOpponent.SetActive(false);
		}

		actionWheel.SetActive(true);
		instance.actionWheelBlockout.SetActive(true);

		actionWheelTarget = die;

		return true;
	}

	public static void OpenActionWheel(DieState die)
	{
		if (!OpenWheel(die,instance.actionWheel))
		{
			return;
		}

		// Child 0 is the attack button. It is only enabled for a selectable die while no attack
		// has been used.
		instance.actionWheel.transform.GetChild(0).gameObject.GetComponent<Button>().interactable = die.isSelectable && !PhaseManager.attackUsed;

		// "none" marks a face without an effect, and checking it first keeps it from being looked
		// up in effectsDictionary.
		bool isTargeted = die.currentFace.effect != "none" && DiceEffectsManager.effectsDictionary[die.currentFace.effect].isTargeted;

		// Children 2 and 3 are the untargeted and targeted versions of the effect button, and only
		// one is shown. The targeted version holds its icon one level deeper.
		Transform effectButton = isTargeted ? instance.actionWheel.transform.GetChild(3) : instance.actionWheel.transform.GetChild(2);
		instance.actionWheel.transform.GetChild(2).gameObject.SetActive(!isTargeted);
		instance.actionWheel.transform.GetChild(3).gameObject.SetActive(isTargeted);

		Image effectImage = (isTargeted ? effectButton.GetChild(0).GetChild(0) : effectButton.GetChild(0)).gameObject.GetComponent<Image>();
		effectImage.sprite = die.currentFace.effect == "none" ? null : DiceEffectsManager.effectIconSpritesDictionary[die.currentFace.effect];
		effectImage.color = die.currentFace.effect == "none" ? Color.clear : Color.white;

		// Every condition must hold: the die is selectable, the face has an effect, no effect has
		// been used this turn or on this face, points cover the cost, and the effect's CanCast
		// accepts the die.
		effectButton.gameObject.GetComponent<Button>().interactable = die.isSelectable && die.currentFace.effect != "none" && !PhaseManager.effectUsed && !die.currentFace.effectUsed && PhaseManager.currentTurn.points >= die.die.set.dieEffectCost && DiceEffectsManager.effectsDictionary[die.currentFace.effect].CanCast(die);

		// The cost badge is hidden when the cost is 0 or there is no effect.
		effectButton.GetChild(1).gameObject.SetActive(die.die.set.dieEffectCost > 0 && die.currentFace.effect != "none");
		effectButton.GetChild(1).gameObject.GetComponentInChildren<TextMeshProUGUI>().text = die.die.set.dieEffectCost.ToString();

		GameObject flipButton = instance.actionWheel.transform.GetChild(4).gameObject;
		// Flip and select-face only need a living die and enough points; isSelectable is not
		// checked.
		flipButton.GetComponent<Button>().interactable = die.health > 0 && PhaseManager.currentTurn.points >= PointsManager.instance.flipDieCost;
		flipButton.GetComponentInChildren<TextMeshProUGUI>().text = PointsManager.instance.flipDieCost.ToString();

		GameObject faceButton = instance.actionWheel.transform.GetChild(5).gameObject;
		faceButton.GetComponent<Button>().interactable = die.health > 0 && PhaseManager.currentTurn.points >= PointsManager.instance.selectFaceCost;
		faceButton.GetComponentInChildren<TextMeshProUGUI>().text = PointsManager.instance.selectFaceCost.ToString();
	}

	public static void OpenOpponentActionWheel(DieState die)
	{
		if (!OpenWheel(die,instance.actionWheelOpponent))
		{
			return;
		}

		// The opponent wheel has only flip (child 1) and select-face (child 2).
		GameObject flipButton = instance.actionWheelOpponent.transform.GetChild(1).gameObject;
		flipButton.GetComponent<Button>().interactable = die.health > 0 && PhaseManager.currentTurn.points >= PointsManager.instance.flipDieCost;
		flipButton.GetComponentInChildren<TextMeshProUGUI>().text = PointsManager.instance.flipDieCost.ToString();

		GameObject faceButton = instance.actionWheelOpponent.transform.GetChild(2).gameObject;
		faceButton.GetComponent<Button>().interactable = die.health > 0 && PhaseManager.currentTurn.points >= PointsManager.instance.selectFaceCost;
		faceButton.GetComponentInChildren<TextMeshProUGUI>().text = PointsManager.instance.selectFaceCost.ToString();
	}

	public void CloseActionWheel()
	{
		// Calling this with no open wheel does nothing, which makes repeated closes harmless.
		if (actionWheelTarget == null)
		{
			return;
		}

		actionWheel.SetActive(false);
		actionWheelOpponent.SetActive(false);
		actionWheelBlockout.SetActive(false);

		if (actionWheelTarget.GetComponent<Selectable>() != null)
		{
			actionWheelTarget.GetComponent<Selectable>().onDown = true;
		}

		actionWheelTarget = null;
	}

	/// <summary>
	/// Any earlier selection is cleared first. If no wheel is open, the wheel opens and the
	/// indicator and "Attack" animation trigger follow after 0.5 s; otherwise they happen at once.
	/// </summary>
	public static void SelectAttacker(DieState die)
	{
		if (!die.isSelectable)
		{
			return;
		}

		DeselectAll();

		System.Action SelectAsAttacker = ()=>{
			selectedDice.Add(die,Instantiate(instance.selectedDieIndicatorPrefab,die.gameObject.transform));
			selectedDice[die].transform.rotation = Quaternion.identity;
			instance.actionWheel.GetComponent<Animator>().SetTrigger("Attack");
		};

		if (actionWheelTarget == null)
		{
			OpenActionWheel(die);
			PhaseManager.Delay(0.5f,SelectAsAttacker);
		}
		else
		{
			SelectAsAttacker();
		}
	}

	void SelectDefender(DieState die)
	{
		// Without an attacker, or against a dead defender, the click is ignored.
		if(!((selectedDice.Count > 0) && (die.health > 0)))
		{ return; }

		var attackers = selectedDice.Keys.GetEnumerator();
		attackers.MoveNext();
		PhaseManager.Attack(attackers.Current,die);
		CloseActionWheel();
	}

	public void SelectAttacker()
	{
		// The attack only fires if a UI raycast at the pointer hits the attack button itself.
		if (OverGameObject(actionWheel.transform.GetChild(0).gameObject))
		{
			SelectAttacker(actionWheelTarget);
		}
	}

	public static bool OverGameObject(GameObject gameObject)
	{
		// Every UI raycast target under the mouse is collected. The result is true only when the
		// exact object is hit; a hit on a child or parent does not count.
		PointerEventData cursor = new PointerEventData(EventSystem.current);
		cursor.position = Input.mousePosition;

		List<RaycastResult> objectsHit = new List<RaycastResult>();
		EventSystem.current.RaycastAll(cursor,objectsHit);

		foreach (var result in objectsHit)
		{
			if (result.gameObject == gameObject)
			{
				return true;
			}
		}

		return false;
	}

	public void Inspect()
	{
		// The wheel closes, but the target is restored afterwards so CloseInspect can hide the
		// same die's tooltip. This needs an open wheel, because actionWheelTarget is used
		// directly.
		blackout.SetActive(true);
		buttons.SetActive(false);
		actionWheelTarget.GetComponent<Tooltip>().SetActive(true);
		DieState target = actionWheelTarget;
		CloseActionWheel();
		actionWheelTarget = target;
	}

	public void CloseInspect()
	{
		blackout.SetActive(false);
		buttons.SetActive(true);
		// The face selector is hidden here too, because SelectFace ends through CloseInspect.
		faceSelector.SetActive(false);

		if (actionWheelTarget != null)
		{
			actionWheelTarget.GetComponent<Tooltip>().SetActive(false);
			actionWheelTarget = null;
		}
	}

	/// <summary>
	/// Returns quietly if the face's effect has no entry in effectsDictionary or an effect was
	/// already used this turn. A targeted effect switches to CASTING and records the caster; the
	/// cast then finishes in SelectEffectTarget on the next die click. An untargeted effect acts at
	/// once, is marked used and is paid for.
	/// </summary>
	public static void SelectEffect(DieState die)
	{
		if (!DiceEffectsManager.effectsDictionary.ContainsKey(die.currentFace.effect))
		{
			return;
		}

		if (PhaseManager.effectUsed)
		{
			return;
		}

		Effect effect = DiceEffectsManager.effectsDictionary[die.currentFace.effect];

		DeselectAll();

		if (effect.isTargeted)
		{
			PhaseManager.phase = PhaseManager.Phase.CASTING;
			caster = die;

			System.Action SelectAsCaster = ()=>{
				selectedDice.Add(die,Instantiate(instance.selectedDieIndicatorPrefab,die.gameObject.transform));
				selectedDice[die].transform.rotation = Quaternion.identity;
				instance.actionWheel.GetComponent<Animator>().SetTrigger("Effect");
			};

			if (actionWheelTarget == null)
			{
				OpenActionWheel(die);
				PhaseManager.Delay(0.5f,SelectAsCaster);
			}
			else
			{
				SelectAsCaster();
			}
		}
		else
		{
			effect.Act(die);
			PhaseManager.effectUsed = true;
			die.currentFace.effectUsed = true;

			PhaseManager.currentTurn.points -= die.die.set.dieEffectCost;
			if (PhaseManager.currentTurn == PhaseManager.player)
			{
				PhaseManager.instance.playerPoints.text = PhaseManager.player.points.ToString();
			}
			else
			{
				PhaseManager.instance.opponentPoints.text = PhaseManager.opponent.points.ToString();
			}
			PhaseManager.CheckPassTurnHighlight();

			instance.CloseActionWheel();
		}
	}

	public void SelectEffect()
	{
		SelectEffect(actionWheelTarget);
	}

	public static void SelectEffectTarget(DieState target)
	{
		// If CanCast rejects the target, nothing is spent, but the phase still returns to
		// ATTACKING and the selection is cleared, which cancels the cast.
		Effect effect = DiceEffectsManager.effectsDictionary[caster.currentFace.effect];
		if (effect.CanCast(caster,target))
		{
			effect.Act(caster,target);
			PhaseManager.effectUsed = true;
			caster.currentFace.effectUsed = true;

			PhaseManager.currentTurn.points -= caster.die.set.dieEffectCost;
			if (PhaseManager.currentTurn == PhaseManager.player)
			{
				PhaseManager.instance.playerPoints.text = PhaseManager.player.points.ToString();
			}
			else
			{
				PhaseManager.instance.opponentPoints.text = PhaseManager.opponent.points.ToString();
			}
			PhaseManager.CheckPassTurnHighlight();
		}
		PhaseManager.phase = PhaseManager.Phase.ATTACKING;
		DeselectAll();
		instance.CloseActionWheel();
	}

	public static bool IsDraggable(GameObject gameObject)
	{
		// The object must sit under the main wheel, have a first child named "Stone", and carry an
		// interactable Button.
		return gameObject.transform.IsChildOf(instance.actionWheel.transform) && gameObject.transform.childCount > 0 && gameObject.transform.GetChild(0).name == "Stone" && gameObject.GetComponent<Button>() != null && gameObject.GetComponent<Button>().interactable;
	}

	public static bool IsAction(GameObject gameObject)
	{
		// IsChildOf also matches the object itself, so a button on any child of either wheel
		// counts, while the wheel roots do not.
		Button button = gameObject.GetComponent<Button>();
		if (button == null || !button.interactable)
		{
			return false;
		}
		for (int i = 0; i < instance.actionWheel.transform.childCount; i++)
		{
			if (gameObject.transform.IsChildOf(instance.actionWheel.transform.GetChild(i)))
			{
				return true;
			}
		}
		
		for (int i = 0; i < instance.actionWheelOpponent.transform.childCount; i++)
		{
			if (gameObject.transform.IsChildOf(instance.actionWheelOpponent.transform.GetChild(i)))
			{
				return true;
			}
		}

		return false;
	}

	public static bool IsAttackAction(GameObject gameObject)
	{
		// Only the main wheel's attack button counts, and interactability is not checked here.
		return gameObject.transform.IsChildOf(instance.actionWheel.transform.GetChild(0));
	}

	public void Flip()
	{
		// The face index is mirrored; with six faces, face 1 becomes face 4. The cost is deducted
		// without a check, relying on the button being disabled when points are short.
		FlipToFace(actionWheelTarget,actionWheelTarget.faces.Length - 1 - actionWheelTarget.face);

		CloseActionWheel();

		PhaseManager.currentTurn.points -= PointsManager.instance.flipDieCost;
		if (PhaseManager.currentTurn == PhaseManager.player)
		{
			PhaseManager.instance.playerPoints.text = PhaseManager.player.points.ToString();
		}
		else
		{
			PhaseManager.instance.opponentPoints.text = PhaseManager.opponent.points.ToString();
		}
	}

	/// <summary>
	/// Old face buttons are destroyed before the picker is rebuilt. The height is
	/// floor(n/3)*300+100, so six faces give 700. The first floor(n/2) faces fill the top row at
	/// y=-200 from x=-300 rightwards. The rest fill the bottom row at y=-500 in reverse, so with
	/// six faces, faces 3, 4 and 5 sit at x=300, 0 and -300.
	/// </summary>
	public void SelectFace()
	{
		foreach (Transform child in faceSelector.transform)
		{
			Destroy(child.gameObject);
		}

		RectTransform selectorRect = faceSelector.GetComponent<RectTransform>();
		selectorRect.sizeDelta = new Vector2(selectorRect.sizeDelta.x, Mathf.FloorToInt(actionWheelTarget.faces.Length/3f) * 300 + 100);

		for (int i = 0; i < Mathf.FloorToInt(actionWheelTarget.faces.Length/2f); i++)
		{
			Tooltip.TooltipFace tooltipFace = Tooltip.CreateFace(actionWheelTarget,faceSelector,i,new Vector3(-300 + i * 300f,-200f,0f));
			// Enabling raycastTarget lets the Button added below receive clicks.
			tooltipFace.face.GetComponent<Image>().raycastTarget = true;

			// A face with no armor left shows the broken-face sprite without its armor overlay.
			if (actionWheelTarget.faces[i].armor <= 0)
			{
				tooltipFace.armoredFace.SetActive(false);
				tooltipFace.icon.sprite = actionWheelTarget.die.icons.brokenFaceSprite;
			}

			if (i == actionWheelTarget.face)
			{
				tooltipFace.face.transform.localScale = Vector3.one * 1.2f;
			}

			// The loop variable is shared across iterations, so each listener captures its own
			// copy to get its own index.
			int _i = i;
			tooltipFace.face.AddComponent<Button>().onClick.AddListener(()=>{
				SelectFace(_i);
			});
		}

		for (int i = Mathf.FloorToInt(actionWheelTarget.faces.Length/2f); i < actionWheelTarget.faces.Length; i++)
		{
			Tooltip.TooltipFace tooltipFace = Tooltip.CreateFace(actionWheelTarget,faceSelector,i,new Vector3(-300 + (actionWheelTarget.faces.Length - 1 - i) * 300f,-500f,0f));
			tooltipFace.face.GetComponent<Image>().raycastTarget = true;

			if (actionWheelTarget.faces[i].armor <= 0)
			{
				tooltipFace.armoredFace.SetActive(false);
				tooltipFace.icon.sprite = actionWheelTarget.die.icons.brokenFaceSprite;
			}

			if (i == actionWheelTarget.face)
			{
				tooltipFace.face.transform.localScale = Vector3.one * 1.2f;
			}

			int _i = i;
			tooltipFace.face.AddComponent<Button>().onClick.AddListener(()=>{
				SelectFace(_i);
			});
		}

		blackout.SetActive(true);
		buttons.SetActive(false);
		faceSelector.SetActive(true);
		// The target is kept after the wheel closes so SelectFace(int) can flip it.
		DieState target = actionWheelTarget;
		CloseActionWheel();
		actionWheelTarget = target;
	}

	public static void SelectFace(int face)
	{
		// Picking the face already showing costs nothing and just closes the picker.
		if (face != actionWheelTarget.face)
		{
			instance.FlipToFace(actionWheelTarget,face);

			PhaseManager.currentTurn.points -= PointsManager.instance.selectFaceCost;
			if (PhaseManager.currentTurn == PhaseManager.player)
			{
				PhaseManager.instance.playerPoints.text = PhaseManager.player.points.ToString();
			}
			else
			{
				PhaseManager.instance.opponentPoints.text = PhaseManager.opponent.points.ToString();
			}
		}
		instance.CloseInspect();
	}

	/// <summary>
	/// Effects are removed, the die raises, rotates, sinks and gets its effects back, with each
	/// step waiting for the previous step's duration or callback. The pass-turn button is disabled
	/// once the chain is started and re-enabled only in the innermost callback.
	/// </summary>
	void FlipToFace(DieState target,int face)
	{
		PhaseManager.Delay(target.RemoveEffects(),()=>{
			target.Raise(()=>{
				PhaseManager.Delay(target.RotateDie(face),()=>{
					target.Sink(()=>{
						PhaseManager.Delay(target.AddEffects(),()=>{
							PhaseManager.instance.passTurnButton.GetComponent<Button>().interactable = true;
						});
					});
				});
			});
		});

		PhaseManager.instance.passTurnButton.GetComponent<Button>().interactable = false;
	}
}
