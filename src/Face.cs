/*
 * Holds one face of a die: stored base damage and armor, read back through the owning state's
 * effects, plus the 3D labels and icons drawn on the die. Init must run before the setters or
 * effectUsed, because it creates the child objects they recolor. Assigning damage or armor starts
 * a coroutine on the DieState that applies the difference after the next fixed update, then
 * refreshes the label and any Tooltip. When armor reaches zero or below, the face is drawn as
 * broken and points are spawned later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Face {
	
	public DieState state;
	/// <summary>
	/// Base values without effects; the public properties apply effects only when read.
	/// </summary>
	private int _damage, _armor;
	private bool _effectUsed;
	public string effect; //what effect is applied when the die using this face rests on it (not accounting for changes enacted by other effects)
	public GameObject border, icon, damageObject, armorObject, effectObject, healthObject; //"borders" are placed at the edge of the die. the death icon is also included with them for organization purposes.
	/// <summary>
	/// Kept by Init so FixPositions can rebuild the label positions.
	/// </summary>
	private Vector3 direction;

	public Face(string effect, int damage, int armor, DieState dieState) {
		this.effect = effect;
		_damage = damage;
		_armor = armor;
		this.state = dieState;
	}

	/// <summary>
	/// Each effect in state.effects gets the previous effect's output, in list order, so with two
	/// effects the second sees the first's result, not the base.
	/// </summary>
	public int damage {
		get {
			int result = _damage;
			for (int i = 0; i < state.effects.Count; i++) {
				result = state.effects[i].GetDamage(result);
			}
			return result;
		}
		// The delta is taken from the base value, not the effect-modified one, and applied later:
		// with _damage 4, assigning 2 queues -2, and reading damage right after still returns the
		// old value.
		set { state.StartCoroutine(UpdateDamage(value - _damage)); }
	}

	public int armor {
		get {
			int result = _armor;
			for (int i = 0; i < state.effects.Count; i++) {
				result = state.effects[i].GetArmor(result);
			}
			return result;
		}
		set { state.StartCoroutine(UpdateArmor(value - _armor)); }
	}

	public bool effectUsed {
		// Reads false whenever DiceManager allows several effects per face, whatever was stored.
		get { return !DiceManager.instance.allowMultipleEffectsPerFace && _effectUsed; }
		set {
			_effectUsed = value;
			// The color comes from the getter, so the icon turns gray only when a single effect
			// per face is allowed.
			effectObject.GetComponent<MeshRenderer>().material.color = effectUsed ? Color.gray : Color.white;
		}
	}

	IEnumerator UpdateDamage(int damageDelta) {
		// Waiting until the next physics iteration might help avoid infinite loops.
		yield return new WaitForFixedUpdate();

		_damage += damageDelta;
		TextMeshPro text = damageObject.GetComponent<TextMeshPro>();
		text.text = _damage.ToString();
		// Red marks a value that differs from the die definition's face, found through GetFace;
		// effects play no part in this comparison.
		text.color = _damage == GetFace().damage ? Color.white : Color.red;

		Tooltip tooltip = state.gameObject.GetComponent<Tooltip>();
		// The Tooltip is optional; IndexOf gives this face's slot in state.faces, which matches
		// the tooltip's card order.
		if (tooltip != null)
			tooltip.UpdateDamage(System.Array.IndexOf(state.faces, this), _damage);
	}

	IEnumerator UpdateArmor(int armorDelta) {
		// Waiting until the next physics iteration might help avoid infinite loops.
		yield return new WaitForFixedUpdate();

		_armor += armorDelta;
		// Breaking hides the border, numbers and effect icon, shows the health label instead and
		// swaps the icon to the broken material.
		if (_armor <= 0) {
			border.SetActive(false);
			damageObject.SetActive(false);
			armorObject.SetActive(false);
			effectObject.SetActive(false);
			healthObject.SetActive(true);
			icon.GetComponent<MeshRenderer>().material = state.die.icons.brokenFaceMaterial;
			SoundsManager.PlaySound(SoundsManager.instance.armorBreakSounds, state.gameObject.transform.position);
			// Points wait two seconds and then the tutorial's callback. rewardBreakingFace pays
			// the side that does not own this die, rewardFaceBroken pays the owner, and ownership
			// is tested by membership in the player's states.
			PhaseManager.Delay(2f, () => {
				TutorialManager.BrokenFace(() => {
					bool playerFace = System.Array.IndexOf(PhaseManager.player.states, state) > -1;
					Vector3 location = state.transform.position + 5f * Vector3.up;
					if (PointsManager.instance.rewardBreakingFace)
						PointsManager.SpawnPoint(location, playerFace ? PhaseManager.opponent : PhaseManager.player);
					if (PointsManager.instance.rewardFaceBroken)
						PointsManager.SpawnPoint(location, playerFace ? PhaseManager.player : PhaseManager.opponent);
				});
			});
		}

		// The armor label is still rewritten after a break, even though it is hidden.
		TextMeshPro text = armorObject.GetComponent<TextMeshPro>();
		text.text = _armor.ToString();
		text.color = _armor == GetFace().armor ? Color.white : Color.red;

		Tooltip tooltip = state.gameObject.GetComponent<Tooltip>();
		if (tooltip != null)
			tooltip.UpdateArmor(System.Array.IndexOf(state.faces, this), _armor);
	}

	/// <summary>
	/// Border and icon sit at 0.501 along the face normal, just outside a unit cube's face at 0.5.
	/// The text and effect icon sit at 0.502 so they draw in front of them. Each offset lies in the
	/// face's own plane, rotated into place.
	/// </summary>
	public void Init(Vector3 faceDirection, GameObject die) {
		direction = faceDirection;
		Quaternion rotation = Quaternion.Euler(Die.DirectionalToRotational(faceDirection));

		border = MonoBehaviour.Instantiate(DiceManager.instance.borderPrefab, die.transform);
		border.transform.rotation = rotation;
		border.transform.localPosition = faceDirection * 0.501f;

		// The icon reuses the border prefab and only differs in material.
		icon = MonoBehaviour.Instantiate(DiceManager.instance.borderPrefab, die.transform);
		icon.GetComponent<MeshRenderer>().material = state.die.icons.unbrokenFaceMaterial;
		icon.transform.rotation = rotation;
		icon.transform.localPosition = faceDirection * 0.501f;

		armorObject = MonoBehaviour.Instantiate(DiceManager.instance.textPrefab, die.transform);
		armorObject.transform.rotation = rotation;
		armorObject.transform.localPosition = faceDirection * 0.502f + rotation * (new Vector3(0.3f, 0.315f));
		armorObject.GetComponent<TextMeshPro>().text = _armor.ToString();

		damageObject = MonoBehaviour.Instantiate(DiceManager.instance.textPrefab, die.transform);
		damageObject.transform.rotation = rotation;
		damageObject.transform.localPosition = faceDirection * 0.502f + rotation * (new Vector3(-0.33f, 0.315f));
		TextMeshPro text = damageObject.GetComponent<TextMeshPro>();
		text.text = _damage.ToString();
		// Only the damage label turns culling off.
		text.enableCulling = false;

		effectObject = MonoBehaviour.Instantiate(DiceManager.instance.iconPrefab, die.transform);
		effectObject.transform.rotation = rotation;
		effectObject.transform.localPosition = faceDirection * 0.502f + rotation * (new Vector3(-0.315f, -0.315f));
		// "none" keeps the prefab's material; any other name must be a dictionary key, or the
		// lookup throws KeyNotFoundException.
		if (effect != "none")
			effectObject.GetComponent<MeshRenderer>().material = DiceEffectsManager.effectIconsDictionary[effect];

		healthObject = MonoBehaviour.Instantiate(DiceManager.instance.textPrefab, die.transform);
		// Stays hidden until the face breaks; its text is the health value at Init time.
		healthObject.SetActive(false);
		healthObject.transform.rotation = rotation;
		healthObject.transform.localPosition = faceDirection * 0.502f + rotation * (new Vector3(0, 0.315f));
		healthObject.GetComponent<TextMeshPro>().text = state.health.ToString();
	}

	Die.Face GetFace() {
		// IndexOf returns -1 if this face is not in state.faces, and indexing with it then throws.
		return state.die.faces[System.Array.IndexOf(state.faces, this)];
	}

	/// <summary>
	/// Recomputes only the armor and damage label positions, from the direction Init stored.
	/// </summary>
	public void FixPositions() {
		Quaternion rotation = Quaternion.Euler(Die.DirectionalToRotational(direction));
		armorObject.transform.localPosition = direction * 0.502f + rotation * (new Vector3(0.3f, 0.315f));
		damageObject.transform.localPosition = direction * 0.502f + rotation * (new Vector3(-0.33f, 0.315f));
	}
}
