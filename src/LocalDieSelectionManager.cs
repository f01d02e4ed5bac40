/*
 * Runs a local two-player dice selection screen. Start builds both players' equipped dice and one
 * grid state plus one hidden enlarged copy for each inventory die, and wires clicks and drags to
 * OpenModal and Equip. Update spins the grid and, whenever minMargin or diceSpacing differs from
 * its cached copy, runs UpdateCamera before Layout, because Layout reads the cols and rows that
 * UpdateCamera sets. ConfirmDice and Back move currentTurn between the two local players by
 * playing the container clip forward or backward, and the second confirm loads the dueling scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LocalDieSelectionManager : MonoBehaviour {
    [SerializeField]GameObject playerOneDiceContainer, playerTwoDiceContainer, diceContainer, tooltipCanvas, blackout, buttons, glyphP1, glyphP2, inventorySlotPrefab;
    [SerializeField]GameObject[] sideButtons;
    [SerializeField]Button prevPageButton, nextPageButton, confirmDiceButton;
    [SerializeField]TextMeshProUGUI turnIndicator;
    Player currentTurn;
    /// <summary>
    /// Maps each inventory die to its enlarged modal copy; Add throws if two states carry an equal
    /// die.
    /// </summary>
    Dictionary<Die, GameObject> rotatableDice = new Dictionary<Die, GameObject>();
    DieState[] states;
    DieState selected;
    int cols, rows;
    DraggableObject dragManager;
    GameObject[] inventorySlots, pages;
    int page;
    public float minMargin = 0.5f, diceSpacing = 0.75f;
    /// <summary>
    /// Cached values from the last layout; they start at zero while the public fields default to
    /// 0.5 and 0.75, so the first Update triggers a layout.
    /// </summary>
    float _minMargin, _diceSpacing;
    /// <summary>
    /// Captured at the end of Start; UpdateCamera adds to this fixed base rather than the current
    /// position, so repeated layouts do not drift.
    /// </summary>
    Vector3 diceContainerOffset;
    public float rotSpeed;

    void Awake () {
        dragManager = FindObjectOfType<DraggableObject>();
    }

    void Start () {
        PlayerManager playerManager = FindObjectOfType<PlayerManager>();
        if (playerManager != null) playerManager.SendMessage("Start");

        // Each read of PlayerManager.player gives a new copy, so the two local slots are separate
        // players that the currentTurn == localP1 checks in ConfirmDice, Back and Equip tell apart.
        PhaseManager.localP1 = currentTurn = PlayerManager.player;
        PhaseManager.localP2 = PlayerManager.player;

        // The equipped dice stop showing tooltips on hover, and a click opens the modal instead.
        currentTurn.Init(playerOneDiceContainer, tooltipCanvas);

        for (int i = 0; i < currentTurn.states.Length; i++) {
            currentTurn.states[i].GetComponent<Tooltip>().receiveMouseInput = false;
            currentTurn.states[i].gameObject.AddComponent<Selectable>().callback = OpenModal;
        }

        PhaseManager.localP2.Init(playerTwoDiceContainer, tooltipCanvas);

        for (int i = 0; i < PhaseManager.localP2.states.Length; i++) {
            PhaseManager.localP2.states[i].GetComponent<Tooltip>().receiveMouseInput = false;
            PhaseManager.localP2.states[i].gameObject.AddComponent<Selectable>().callback = OpenModal;
        }

        // Player one's animator is frozen at the clip start, while player two's is stepped one
        // full clip length and then frozen at the clip end, so the containers begin in opposite
        // poses.
        playerOneDiceContainer.GetComponent<Animator>().SetFloat("Speed", 0);
        var anim = playerTwoDiceContainer.GetComponent<Animator>();
        anim.Update(anim.GetCurrentAnimatorStateInfo(0).length);
        anim.SetFloat("Speed", 0);

        var dice = PlayerManager.inventory;
        states = new DieState[dice.Length];
        
        for (int i = 0; i < dice.Length; i++) {
            states[i] = dice[i].Init(diceContainer);

            states[i].transform.rotation = Quaternion.Euler(45, 45, 45);

            var tooltip = states[i].gameObject.AddComponent<Tooltip>();
            tooltip.tooltipCanvas = tooltipCanvas;

            tooltip.receiveMouseInput = false;
            states[i].gameObject.AddComponent<Selectable>().callback = OpenModal;

            // Example: a canvas 2000 high and a six-faced die give (2000 - 3*300 - 400) / 2000 =
            // 0.35, so with orthographicSize 5 the size is 5*2*0.35 - 1 = 2.5.
            var tooltipHeight = tooltipCanvas.GetComponent<RectTransform>().rect.height;
            var ratioSkewed = (tooltipHeight - Mathf.FloorToInt(states[i].faces.Length / 2) * 300 - 400) / tooltipHeight;
            var sizeSkewed = Camera.main.orthographicSize * 2 * ratioSkewed - 1;

            // A second Init on the same die yields a separate object used only in the modal; layer
            // 2 is Unity's Ignore Raycast layer, so this copy catches no clicks or drags.
            var rotatableDie = dice[i].Init(diceContainer).gameObject;
            rotatableDie.SetActive(false);
            rotatableDie.transform.localScale = Vector3.one * sizeSkewed;
            rotatableDie.layer = 2;

            rotatableDice.Add(states[i].die, rotatableDie);
        }

        // Only dice outside the current player's equipped set can be dragged.
        dragManager.isValidSubject = (GameObject gameObject) => {
            DieState state = gameObject.GetComponent<DieState>();
            return state != null && System.Array.IndexOf(currentTurn.states, state) == -1;
        };

        dragManager.isValidTarget = (subject, target) => {
            DieState state = target.GetComponent<DieState>();
            // A drop counts on any of the current player's equipped dice or on either glyph.
            return (state != null && System.Array.IndexOf(currentTurn.states, state) > -1) || target == glyphP1 || target == glyphP2;
        };

        // Whatever the drop target, the die snaps to the current player's state at the die's own
        // slot.
        dragManager.getTargetTransform = (subject, target) => {
            var state = subject.GetComponent<DieState>();
            return new Transform[]{ currentTurn.states[(int)state.die.slot].transform };
        };

        // Equip reads selected, so selected must be set first.
        dragManager.callback = (subject, target) => {
            selected = subject.GetComponent<DieState>();
            Equip();
        };

        diceContainerOffset = diceContainer.transform.position;
    }

    /// <summary>
    /// Rebuilds slots and pages from cols and rows. Destroy takes effect at the end of the frame,
    /// and each die is moved into a new page before then, so the dice outlive their old pages.
    /// </summary>
    void Layout () {
        // Inventory Slots

        if (inventorySlots != null) foreach (var slot in inventorySlots) Destroy(slot);
        inventorySlots = new GameObject[cols * rows];

        for (int i = 0; i < rows; i++) {
            for (int j = 0; j < cols; j++) {
                inventorySlots[i * cols + j] = Instantiate(inventorySlotPrefab, diceContainer.transform);
                // Slot j of row i sits at x = 0.5 + j*(1 + diceSpacing) and z = -i*(1 +
                // diceSpacing), one unit below the dice.
                inventorySlots[i * cols + j].transform.localPosition = new Vector3(0.5f + j * (1 + diceSpacing), -1, i * -(1 + diceSpacing));
            }
        }

        // Dice

        if (pages != null) foreach (var p in pages) Destroy(p);
        // Example: 20 dice with 6 columns and 2 rows give 12 per page, so there are ceil(20/12) =
        // 2 pages and the second holds 8.
        pages = new GameObject[Mathf.CeilToInt(states.Length / (float)(cols * rows))];

        for (int p = 0; p < pages.Length; p++) {
            pages[p] = new GameObject("Page " + p);
            pages[p].transform.SetParent(diceContainer.transform);
            pages[p].transform.localPosition = Vector3.zero;
            pages[p].SetActive(false);

            for (int i = 0; i < cols * rows; i++) {
                if (p * cols * rows + i >= states.Length) break;
                // i / cols is already integer division. With 6 columns, i = 7 gives row 1 and
                // column 1.
                var row = Mathf.FloorToInt(i / cols);
                var col = i % cols;
                states[p * cols * rows + i].transform.parent = pages[p].transform;
                states[p * cols * rows + i].FixPositions();
                states[p * cols * rows + i].transform.localPosition = new Vector3(0.5f + col * (1 + diceSpacing), 0, row * -(1 + diceSpacing));
            }
        }

        // Every relayout returns to the first page.
        pages[page = 0].SetActive(true);
        prevPageButton.interactable = false;
        nextPageButton.interactable = pages.Length > 1;
    }

    void Update () {
        for (int i = 0; i < states.Length; i++) {
            // The spin rates on the three axes keep a 1:3:2 ratio.
            states[i].transform.Rotate(Time.deltaTime * rotSpeed, Time.deltaTime * rotSpeed * 3, Time.deltaTime * rotSpeed * 2);
        }

        if (_minMargin != minMargin || _diceSpacing != diceSpacing) {
            UpdateCamera();
            Layout();
            _minMargin = minMargin;
            _diceSpacing = diceSpacing;
        }
    }

    void UpdateCamera () {
        // Example: size 5 and aspect 16/9 give a width of 17.78 - 1 = 16.78, so with spacing 0.75
        // the cell is 1.75 and cols is floor(9.59) = 9. The height is 4.5, so rows is 2.
        var width = 2 * Camera.main.orthographicSize * Camera.main.aspect - 2 * minMargin;
        var height = Camera.main.orthographicSize - minMargin;

        cols = Mathf.FloorToInt(width / (1 + diceSpacing));
        rows = Mathf.FloorToInt(height / (1 + diceSpacing));

        // Half the leftover width goes on each side: 0.5 + (16.78 - 15.75)/2 ≈ 1.01 in the
        // example.
        float horSliver = minMargin + (width - (1 + diceSpacing) * cols) / 2;
        float verSliver = minMargin + (height - (1 + diceSpacing) * rows) + Camera.main.orthographicSize / 2;

        var pos = diceContainerOffset;
        // ScreenToWorldPoint of the screen origin anchors the grid to the screen's bottom-left
        // corner.
        pos.x += Camera.main.ScreenToWorldPoint(new Vector3()).x + horSliver + diceSpacing / 2;
        pos.z += Camera.main.ScreenToWorldPoint(new Vector3()).z + verSliver + diceSpacing / 2;

        diceContainer.transform.position = pos;

        // Rotatable Dice

        for (int i = 0; i < states.Length; i++) {
            var tooltipHeight = tooltipCanvas.GetComponent<RectTransform>().rect.height;
            var ratioSkewed = (tooltipHeight - Mathf.FloorToInt(states[i].faces.Length / 2) * 300 - 400) / tooltipHeight;
            var sizeSkewed = Camera.main.orthographicSize * 2 * ratioSkewed - 1;
            // Places each enlarged copy using the same size ratio as Start, so a new camera size
            // moves them as well.
            var diceZ = (ratioSkewed * 2 - 1) * Camera.main.orthographicSize - 0.5f - sizeSkewed / 2;
            rotatableDice[states[i].die].transform.position = new Vector3(0, 0, diceZ);
        }
    }

    /// <summary>
    /// Points the rotator at the enlarged copy and resets the copy's rotation. The second side
    /// button is enabled only when the current player's matching slot holds a different die.
    /// </summary>
    void OpenModal (DieState state) {
        blackout.SetActive(true);
        buttons.SetActive(false);
        blackout.GetComponent<ObjectRotator>().target = rotatableDice[state.die].GetComponent<DieState>();

        var tooltip = state.GetComponent<Tooltip>();

        tooltip.SetActive(true);
        rotatableDice[state.die].SetActive(true);
        rotatableDice[state.die].transform.rotation = Quaternion.identity;

        selected = state;

        for (int i = 0; i < sideButtons.Length; i++) {
            sideButtons[i].SetActive(true);
            sideButtons[i].transform.SetAsLastSibling();
        }

        sideButtons[1].GetComponent<Button>().interactable = currentTurn.states[(int)state.die.slot].die != state.die;
    }

    /// <summary>
    /// Uses selected, so it must follow OpenModal.
    /// </summary>
    public void CloseModal () {
        blackout.SetActive(false);
        buttons.SetActive(true);
        selected.GetComponent<Tooltip>().SetActive(false);
        rotatableDice[selected.die].SetActive(false);
        selected = null;

        for (int i = 0; i < sideButtons.Length; i++) {
            sideButtons[i].SetActive(false);
        }
    }

    /// <summary>
    /// Swaps only the die's own slot and re-initializes just that slot, then hooks the new state up
    /// as in Start. Selected and the modal are left as they are.
    /// </summary>
    public void Equip () {
        sideButtons[1].GetComponent<Button>().interactable = false;
        var slot = (int)selected.die.slot;
        currentTurn.dice[slot] = selected.die;
        currentTurn.Reinit((currentTurn == PhaseManager.localP1 ? playerOneDiceContainer : playerTwoDiceContainer), tooltipCanvas, slot);
        currentTurn.states[slot].GetComponent<Tooltip>().receiveMouseInput = false;
        currentTurn.states[slot].gameObject.AddComponent<Selectable>().callback = OpenModal;
    }

    public void NextPage () {
        // Guard so repeated clicks past the last page do nothing.
        if (page + 1 == pages.Length) return;
        pages[page++].SetActive(false);
        pages[page].SetActive(true);
        prevPageButton.interactable = true;
        nextPageButton.interactable = pages.Length > page + 1;
    }

    public void PrevPage () {
        if (page == 0) return;
        pages[page--].SetActive(false);
        pages[page].SetActive(true);
        prevPageButton.interactable = page > 0;
        nextPageButton.interactable = true;
    }

    public void ConfirmDice () {
        // On the first confirm, player one's container plays forward from 0 and player two's plays
        // backward from 1. The button stays disabled until FinishConfirming runs after one clip
        // length.
        if (currentTurn == PhaseManager.localP1) {
            currentTurn = PhaseManager.localP2;

            var bottomAnim = playerOneDiceContainer.GetComponent<Animator>();
            bottomAnim.Play("Player Dice", 0, 0f);
            bottomAnim.SetFloat("Speed", 1f);
            var topAnim = playerTwoDiceContainer.GetComponent<Animator>();
            topAnim.Play("Player Dice", 0, 1f);
            topAnim.SetFloat("Speed", -1f);

            turnIndicator.text = "Select Second Player's Dice";
            confirmDiceButton.interactable = false;
            Invoke("FinishConfirming", playerOneDiceContainer.GetComponent<Animator>().runtimeAnimatorController.animationClips[0].length);
        } else {
            // These static fields are set before the scene load, presumably so the next scene can
            // read them.
            PhaseManager.opponentName = "Second player";
            PhaseManager.victoryCutscene = null;
            LevelManager.Instance.LoadLevel("03a_Dueling");
        }
    }

    public void FinishConfirming () {
        confirmDiceButton.interactable = true;
    }

    public void Back () {
        // Player one goes back to the city scene. Player two mirrors ConfirmDice to return the
        // turn to player one.
        if (currentTurn == PhaseManager.localP1) {
            LevelManager.Instance.LoadLevel("02a_city");
        } else {
            currentTurn = PhaseManager.localP1;

            var topAnim = playerTwoDiceContainer.GetComponent<Animator>();
            topAnim.Play("Player Dice", 0, 0f);
            topAnim.SetFloat("Speed", 1f);
            var bottomAnim = playerOneDiceContainer.GetComponent<Animator>();
            bottomAnim.Play("Player Dice", 0, 1f);
            bottomAnim.SetFloat("Speed", -1f);

            turnIndicator.text = "Select First Player's Dice";
            confirmDiceButton.interactable = false;
            Invoke("FinishConfirming", playerOneDiceContainer.GetComponent<Animator>().runtimeAnimatorController.animationClips[0].length);
        }
    }
}
