/*
 * Builds and drives a UI panel describing a die: set description, name, health and one card per
 * face, in two rows. Start builds it once, or SetActive builds it early when called first. With
 * mouse input the panel shows on hover unless the die is rolling and follows the cursor; otherwise
 * it is pinned to the top center. Face, UpdateHealth and UpdateFace change numbers, colors and
 * highlights as the die changes, and they need the panel built first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(DieState))]
public class Tooltip : MonoBehaviour {
	
	/// <summary>
	/// Parent canvas; it must be set before the panel is built.
	/// </summary>
	public GameObject tooltipCanvas;
	/// <summary>
	/// Lets OnMouseOver skip moving the panel when the cursor has not moved.
	/// </summary>
	private Vector3 lastMousePos;
	/// <summary>
	/// When false, the panel is pinned and hover events are ignored.
	/// </summary>
	public bool receiveMouseInput = true;

	private DieState state;
	/// <summary>
	/// Rollable is not required, so this may be null.
	/// </summary>
	private Rollable roll;
	private TooltipFace[] faces;
	private GameObject tooltip, tooltipHealth;

	/// <summary>
	/// Keeps each card's parts so the Update methods can change them later.
	/// </summary>
	public struct TooltipFace {
		public GameObject face, armoredFace;
		public Image icon;
		public GameObject damage, armor;
	}

	private void Awake() {
		state = GetComponent<DieState>();
		roll = GetComponent<Rollable>();
	}

	private void Start() {
		// SetActive may have built it already; the engine's own Start then builds no second one.
		if (tooltip != null) return;
		tooltip = Instantiate(DiceManager.instance.tooltipPrefab, tooltipCanvas.transform);
		tooltip.SetActive(false);
		RectTransform tooltipRect = tooltip.GetComponent<RectTransform>();
		// The integer division already floors: 6 faces give 6/3*300+550 = 1150, and 4 faces give
		// 850.
		tooltipRect.sizeDelta = new Vector2(tooltipRect.sizeDelta.x, Mathf.FloorToInt(((state.faces.Length) / 3) * 300 + 550));
		if (!receiveMouseInput) 
			SetupStaticTooltip(tooltipRect);
		tooltip.transform.localScale = Vector3.one;
		TextMeshProUGUI setDescription = tooltip.GetComponentInChildren<TextMeshProUGUI>();
		setDescription.text = state.die.set.description;

		// The name sits at y -100 and health at y -225, both at 1.5 times the prefab's font size;
		// the name variables are reused for the health text.
		GameObject name = Instantiate(DiceManager.instance.tooltipTextPrefab, tooltip.transform);
		RectTransform nameTransform = name.GetComponent<RectTransform>();
		Vector2 namePosition = nameTransform.anchoredPosition;
		nameTransform.anchoredPosition = new Vector2(namePosition.x, -100);
		TextMeshProUGUI nameTMP = name.GetComponent<TextMeshProUGUI>();
		nameTMP.text = state.die.name;
		nameTMP.fontSize = (int) (nameTMP.fontSize * 1.5f);
		GameObject health = Instantiate(DiceManager.instance.tooltipTextPrefab, tooltip.transform);
		nameTransform = health.GetComponent<RectTransform>();
		namePosition = nameTransform.anchoredPosition;
		nameTransform.anchoredPosition = new Vector2(namePosition.x, -225);
		nameTMP = health.GetComponent<TextMeshProUGUI>();
		nameTMP.text = state.health.ToString();
		nameTMP.fontSize = (int) (nameTMP.fontSize * 1.5f);
		tooltipHealth = health;

		faces = new TooltipFace[state.faces.Length];
		// The first half of the faces goes in the top row from left to right. The second half goes
		// in the bottom row in reverse, so face j sits below face n-1-j: with 6 faces, 0,1,2 are
		// at x -300,0,300 and 3,4,5 are at 300,0,-300.
		for (int i = 0; i < state.faces.Length / 2; i++)
			CreateFace(i, new Vector3(-300 + i * 300, -450, 0));
		for (int j = state.faces.Length / 2; j < state.faces.Length; j++)
			CreateFace(j, new Vector3(-300 + (state.faces.Length - 1 - j) * 300, -750, 0));
	}

	private void CreateFace(int i, Vector3 position) {
		faces[i] = CreateFace(state, tooltip, i, position);
	}

	/// <summary>
	/// Static, so any DieState and parent can get a card. The numbers and effect icon are children
	/// of the armored frame, so hiding the frame hides them. The values shown are read through the
	/// effect-aware getters at build time.
	/// </summary>
	public static TooltipFace CreateFace(DieState state, GameObject tooltip, int i, Vector3 position) {
		Face face = state.faces[i];
		GameObject tooltipFace = Instantiate(DiceManager.instance.tooltipImagePrefab, tooltip.transform);
		// Each channel is 75% of the set color, which marks an inactive card.
		tooltipFace.GetComponent<Image>().color = new Color(state.die.set.color[0] * 0.75f, state.die.set.color[1] * 0.75f, state.die.set.color[2] * 0.75f);
		tooltipFace.GetComponent<RectTransform>().anchoredPosition = position;
		GameObject tooltipArmoredFace = Instantiate(DiceManager.instance.tooltipImagePrefab, tooltipFace.transform);
		tooltipArmoredFace.GetComponent<Image>().sprite = DiceManager.instance.diceBorderSprite;
		tooltipArmoredFace.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -125);
		GameObject icon = Instantiate(DiceManager.instance.tooltipImagePrefab, tooltipFace.transform);
		icon.GetComponent<Image>().sprite = state.die.icons.unbrokenFaceSprite;
		icon.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -125);
		GameObject armor = Instantiate(DiceManager.instance.tooltipNumberPrefab, tooltipArmoredFace.transform);
		armor.GetComponent<RectTransform>().anchoredPosition = new Vector3(90, -36.5f);
		armor.GetComponent<TextMeshProUGUI>().text = face.armor.ToString();
		GameObject damage = Instantiate(DiceManager.instance.tooltipNumberPrefab, tooltipArmoredFace.transform);
		damage.GetComponent<RectTransform>().anchoredPosition = new Vector3(-88, -36.5f);
		damage.GetComponent<TextMeshProUGUI>().text = face.damage.ToString();
		GameObject effectIcon = Instantiate(DiceManager.instance.tooltipIconPrefab, tooltipArmoredFace.transform);
		effectIcon.GetComponent<RectTransform>().anchoredPosition = new Vector3(-88, -215.5f, 0);
		// "none" keeps the prefab's sprite.
		if (face.effect != "none") effectIcon.GetComponent<Image>().sprite = DiceEffectsManager.effectIconSpritesDictionary[face.effect];
		return new TooltipFace {
			face = tooltipFace,
			armoredFace = tooltipArmoredFace,
			icon = icon.GetComponent<Image>(),
			damage = damage,
			armor = armor
		};
	}

	public void OnMouseEnter() {
		if (!receiveMouseInput) return;
		// No tooltip while the die is mid-roll.
		if (roll != null && roll.isRolling) return;
		tooltip.SetActive(true);
	}

	/// <summary>
	/// Public, so Rollable can hide the panel before a throw.
	/// </summary>
	public void OnMouseExit() {
		if (!receiveMouseInput) return;
		tooltip.SetActive(false);
	}

	void OnMouseOver() {
		if (!receiveMouseInput) return;
		if (Input.mousePosition != lastMousePos) {
			lastMousePos = Input.mousePosition;
			RectTransform tooltipRect = tooltip.GetComponent<RectTransform>();
			// Top pivot in the upper half of the screen and bottom pivot otherwise, so the panel
			// extends toward the middle.
			if (Input.mousePosition.y > Screen.height / 2)
				tooltipRect.pivot = new Vector2(0.5f, 1f);
			else
				tooltipRect.pivot = new Vector2(0.5f, 0f);
			tooltip.transform.position = Input.mousePosition;
		}
	}

	public void SetActive(bool active) {
		// Calls Start directly when SetActive comes before the engine's Start.
		if (tooltip == null) Start();
		tooltip.SetActive(active);
	}

	public void UpdateDamage(int face, int damage) {
		TextMeshProUGUI damageText = faces[face].damage.GetComponent<TextMeshProUGUI>();
		damageText.text = damage.ToString();
		// The comparison is with the die definition's face, as in Face; a difference shows in red.
		damageText.color = damage == state.die.faces[face].damage ? Color.white : Color.red;
	}

	public void UpdateArmor(int face, int armor) {
		TextMeshProUGUI armorText = faces[face].armor.GetComponent<TextMeshProUGUI>();
		armorText.text = armor.ToString();
		armorText.color = armor == state.die.faces[face].armor ? Color.white : Color.red;
		// Hiding the frame also hides its numbers and effect icon, leaving the broken sprite.
		if (armor <= 0) {
			faces[face].armoredFace.SetActive(false);
			faces[face].icon.sprite = state.die.icons.brokenFaceSprite;
		}
	}

	public void UpdateHealth(int health) {
		// The number shown never goes below 0; at zero or less, every card is drawn broken.
		tooltipHealth.GetComponent<TextMeshProUGUI>().text = Mathf.Max(0,health).ToString();
		if (health <= 0) {
			for (int i = 0; i < faces.Length; i++) {
				faces[i].armoredFace.SetActive(false);
				faces[i].icon.sprite = state.die.icons.brokenFaceSprite;
			}
		}
	}

	/// <summary>
	/// Reads state.face as the previous face: it resets that card and its paired card n-1-face to
	/// size 1 and the darker tint. It then enlarges the new face to 1.2 and gives it and its pair
	/// the full set color; with 6 faces, face 1 pairs with 4.
	/// </summary>
	public void UpdateFace(int face) {
		if (faces[state.face].face != null) {
			faces[state.face].face.transform.localScale = Vector3.one;
			Image image = faces[state.face].face.GetComponent<Image>();
			Color grey = new Color(state.die.set.color[0] * 0.75f, state.die.set.color[1] * 0.75f, state.die.set.color[2] * 0.75f);
			faces[state.faces.Length - 1 - state.face].face.GetComponent<Image>().color = grey;
			image.color = grey;
		}
		faces[face].face.transform.localScale = Vector3.one * 1.2f;
		faces[face].face.GetComponent<Image>().color = state.die.set.color;
		faces[state.faces.Length - 1 - face].face.GetComponent<Image>().color = state.die.set.color;
	}

	/// <summary>
	/// Anchors and pivot at the top center, 100 units below the top edge.
	/// </summary>
	public static void SetupStaticTooltip(RectTransform rect) {
		rect.anchorMin = new Vector2(0.5f, 1);
		rect.anchorMax = new Vector2(0.5f, 1);
		rect.pivot = new Vector2(0.5f, 1);
		rect.anchoredPosition = new Vector2(0, -100);
	}
}
