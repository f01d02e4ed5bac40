/*
 * Toggles a pause menu with Escape or through ToggleMenu, setting timeScale to 0 while the menu is
 * open.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate bool Check();

public class EscapeMenu : MonoBehaviour {
	GameObject menu;
    DiceManager diceManager;
    public GameObject[] otherUI;
    public Check canOpenMenu = () => true;
    public System.Action cancelOpen;
    public Button cityButton;
	
	void Awake () {
		// The menu is the first Canvas among the children, found even when it is inactive.
		menu = GetComponentInChildren<Canvas>(true).gameObject;
        diceManager = FindObjectOfType<DiceManager>();
	}

    void Start() {
        if (cityButton != null) {
            cityButton.interactable = !PlayerManager.needsTutorial;
        }
    }
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
            this.ToggleMenu();
		}
	}

    public void ToggleMenu() {
        // canOpenMenu can refuse the open, and cancelOpen is then called. cancelOpen has no
        // default, so a refusal while it is unset throws.
        if (!menu.activeSelf && !this.canOpenMenu()) {
            cancelOpen();
            return;
        }

        menu.SetActive(!menu.activeSelf);
        // On close, timeScale goes back to DiceManager's timeScale if one was found at Awake, or
        // to 1 otherwise.
        Time.timeScale = this.menu.activeSelf ? 0 : this.diceManager == null ? 1 : diceManager.timeScale;
	}
}
