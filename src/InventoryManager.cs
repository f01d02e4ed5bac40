/*
 * Builds and runs an inventory screen of dice. Start spawns a grid object for every owned die,
 * plus a hidden enlarged copy for a detail modal. It also groups dice by set into pageable filter
 * buttons and wires the drag manager so that dropping a die or a whole set onto a player slot or
 * the glyph equips it. Update spins the grid dice. Whenever diceSpacing changes, Update refits the
 * grid to the camera in UpdateCamera, and Layout then rebuilds the slot backgrounds and pages.
 * Equip and the modal share the selected field, which OpenModal or the drag callback must set
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventoryManager : MonoBehaviour
{
    [SerializeField] GameObject playerDiceContainer;
    [SerializeField] GameObject diceContainer;
    public float diceSpacing = .75f;
    [SerializeField] RectTransform canvas;
    [Space(5), Header("Minimum Margins")] public float right;
    public float bottom, left, top;
    /// <summary>
    /// Maps each inventory die to its hidden, enlarged copy shown in the modal; filled in Start and
    /// positioned in UpdateCamera.
    /// </summary>
    Dictionary<Die, GameObject> rotatableDice = new Dictionary<Die, GameObject>();
    [SerializeField] GameObject tooltipCanvas;
    [SerializeField] GameObject blackout;
    [SerializeField] GameObject buttons;
    [SerializeField] GameObject[] sideButtons;
    [SerializeField] GameObject glyph;
    [SerializeField] GameObject inventorySlotPrefab;
    [SerializeField] GameObject equippedDieIndicatorPrefab;
    [SerializeField] GameObject diceSetCountPrefab;
    [SerializeField] Button prevPageButton;
    [SerializeField] Button nextPageButton;
    [SerializeField] Button prevSetsPageButton;
    [SerializeField] Button nextSetsPageButton;
    Player player;
    DieState[] states;
    DieState selected;
    /// <summary>
    /// Maps each equipped die to the indicator parented under its grid object; Equip drops the old
    /// slot owner's entry before Equipped adds the new one.
    /// </summary>
    Dictionary<Die, GameObject> equippedIndicators = new Dictionary<Die, GameObject>();
    /// <summary>
    /// Grid size computed by UpdateCamera from the visible area; Layout uses it both for slot
    /// backgrounds and for how many dice fit on one page.
    /// </summary>
    int cols;
    int rows;

    DraggableObject dragManager;
    GameObject[] inventorySlots;
    GameObject[] pages;
    GameObject[] setPages;
    int page;
    int setPage;
    DieSet filter;
    GameObject selectedFilter;

    private void Awake()
    {
        dragManager = FindObjectOfType<DraggableObject>();
    }
    void Start()
    {
        player = PlayerManager.player;
        player.Init(playerDiceContainer, tooltipCanvas);

        // Player dice don't drive their tooltips from the mouse; clicking one opens the modal
        // instead.
        for (int i = 0; i < player.states.Length; i++)
        {
            player.states[i].GetComponent<Tooltip>().receiveMouseInput = false;
            player.states[i].gameObject.AddComponent<Selectable>().callback = OpenModal;
        }

        Die[] inventory = PlayerManager.inventory;
        Dictionary<DieSet, List<DieState>> sets = new Dictionary<DieSet, List<DieState>>();
        states = new DieState[inventory.Length];
        for (int i = 0; i < inventory.Length; i++)
        {
            states[i] = inventory[i].Init(diceContainer);
            states[i].transform.rotation = Quaternion.Euler(45, 45, 45);
            Tooltip tooltip = states[i].gameObject.AddComponent<Tooltip>();
            tooltip.tooltipCanvas = tooltipCanvas;
            tooltip.receiveMouseInput = false;
            states[i].gameObject.AddComponent<Selectable>().callback = OpenModal;

            if (sets.ContainsKey(inventory[i].set)) { sets[inventory[i].set].Add(states[i]); }
            else { sets.Add(inventory[i].set, new List<DieState>(new DieState[] { states[i] })); }

            // Canvas height less 300 px per pair of faces and 400 px more, as a fraction of the
            // canvas height, scaled to the full view height minus one. Example: 2000 px and 6
            // faces give (2000 − 900 − 400) / 2000 = 0.35, so with orthographicSize 5 the die is
            // 5·2·0.35 − 1 = 2.5 units.
            float pixelHeight = tooltipCanvas.GetComponent<RectTransform>().rect.height;
            float proportionalHeight = (pixelHeight - Mathf.FloorToInt(states[i].faces.Length / 2) * 300 - 400f) / pixelHeight;
            float dieSize = Camera.main.orthographicSize * 2 * proportionalHeight - 1;

            // A second Init gives a separate object, so the modal copy can be scaled and turned
            // without touching the grid die; layer 2 is Unity's built-in Ignore Raycast layer.
            GameObject rotatableDie = inventory[i].Init(diceContainer).gameObject;
            rotatableDie.SetActive(false);
            rotatableDie.transform.localScale = Vector3.one * dieSize;
            rotatableDie.layer = 2;
            rotatableDice.Add(states[i].die, rotatableDie);

            // Dice already equipped at load get their indicator here, before Layout first
            // positions them.
            if (Array.IndexOf(player.dice, inventory[i]) > -1)
            {
                Equipped(states[i].die, states[i].gameObject);
            }
        }

        // One marker, reused for whichever set filter is active.
        selectedFilter = Instantiate(FindObjectOfType<DraggableObject>().indicatorPrefab);
        selectedFilter.SetActive(false);

        List<DieSet> setList = new List<DieSet>(sets.Keys);
        // Two sets per page, so 5 sets give ceil(2.5) = 3 pages.
        setPages = new GameObject[Mathf.CeilToInt(sets.Keys.Count / 2f)];
        Vector2 prevPosition = prevSetsPageButton.GetComponent<RectTransform>().anchoredPosition;
        Vector2 nextPosition = nextSetsPageButton.GetComponent<RectTransform>().anchoredPosition;
        // Anchored positions are multiplied by the canvas scale factor to get pixel coordinates,
        // then projected into the world 10 units in front of the camera.
        float scaleFactor = canvas.GetComponent<Canvas>().scaleFactor;
        Vector3 prevWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(prevPosition.x * scaleFactor, prevPosition.y * scaleFactor, 10));
        Vector3 nextWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(nextPosition.x * scaleFactor, nextPosition.y * scaleFactor, 10));
        prevWorldPosition.z += Camera.main.orthographicSize;
        Dictionary<DieState, DieSet> setStates = new Dictionary<DieState, DieSet>();
        for (int i = 0; i < setPages.Length; i++)
        {
            setPages[i] = new GameObject("Page " + i);
            setPages[i].transform.localPosition = prevWorldPosition + Vector3.down * 10;
            setPages[i].SetActive(false);
            for (int j = 0; j < 2 && 2 * i + j < sets.Keys.Count; j++)
            {
                DieSet set = setList[2 * i + j];
                GameObject dieObj = Instantiate(setList[2 * i + j].inventoryPrefab, setPages[i].transform);
                setStates.Add(dieObj.GetComponent<DieState>(), set);
                dieObj.name = set.name;
                // The two set dice on a page sit at one third and two thirds of the z distance
                // from the raised previous-button point to the next-button point.
                dieObj.transform.localPosition = new Vector3(0, 0, (nextWorldPosition.z - prevWorldPosition.z) * (1 + j) / 3);
                dieObj.GetComponent<MeshRenderer>().material.color = set.color;
                dieObj.GetComponent<Rigidbody>().isKinematic = true;
                // Clicking a set toggles it as the filter, so clicking the active set clears it.
                // The marker moves onto the clicked die either way, and Layout hides it when no
                // filter is set; trails are cleared so the jump draws no streak.
                dieObj.AddComponent<Selectable>().callback = (state) =>
                {
                    this.filter = this.filter == set ? null : set;
                    selectedFilter.transform.position = state.transform.position + Vector3.up;
                    selectedFilter.transform.SetParent(state.transform);
                    foreach (TrailRenderer renderer in selectedFilter.GetComponentsInChildren<TrailRenderer>())
                    {
                        renderer.Clear();
                    }
                    Layout();
                };
                GameObject count = Instantiate(diceSetCountPrefab, dieObj.transform);
                count.GetComponentInChildren<TextMeshPro>().text = sets[set].Count + " / 5";
                GameObject outerBorder = Instantiate(DiceManager.instance.borderPrefab, dieObj.transform);
                outerBorder.GetComponent<MeshRenderer>().material = set.inventoryIcon;
                outerBorder.transform.rotation = Quaternion.Euler(Die.DirectionalToRotational(Vector3.up));
                // Just over half a unit up, so the icon sits slightly above the top face of a
                // unit-sized die.
                outerBorder.transform.localPosition = Vector3.up * .501f;
            }
        }
        setPages[0].SetActive(true);
        prevSetsPageButton.interactable = false;
        nextSetsPageButton.interactable = setPages.Length > 1;

        // A subject is anything with a DieState that isn't one of the player's equipped states,
        // which covers grid dice and set dice.
        dragManager.isValidSubject = (gameObject) =>
        {
            DieState state = gameObject.GetComponent<DieState>();
            return state != null && (Array.IndexOf(player.states, state) == -1 || setStates.Keys.Contains(state));
        };
        // Drops are accepted only onto an equipped player state or onto the glyph.
        dragManager.isValidTarget = (subject, target) =>
        {
            DieState targetState = target.GetComponent<DieState>();
            return (targetState != null && Array.IndexOf(player.states, targetState) > -1) || target == glyph;
        };
        // Set dice carry no die of their own (die is null), so they resolve to one target per
        // member: the player slot that member's slot value indexes.
        dragManager.getTargetTransform = (subject, target) =>
        {
            DieState state = subject.GetComponent<DieState>();
            if (state.die == null)
            {
                List<DieState> setDice = sets[setStates[state]];
                Transform[] targets = new Transform[setDice.Count];
                for (int i = 0; i < setDice.Count; i++)
                {
                    targets[i] = player.states[(int)setDice[i].die.slot].transform;
                }
                return targets;
            }
            return new Transform[] { player.states[(int)state.die.slot].transform };
        };
        // For a set, each member is equipped in turn through the shared selected field, so after
        // the loop selected holds the set's last die.
        dragManager.callback = (subject, target) =>
        {
            selected = subject.GetComponent<DieState>();
            if (selected.die == null)
            {
                foreach (DieState state in sets[setStates[selected]])
                {
                    selected = state;
                    Equip();
                }
            }
            else { Equip(); }
        };

        // Recorded once, so that each UpdateCamera places the container relative to its scene
        // position instead of stacking offsets.
        diceContainerOffset = diceContainer.transform.position;
    }
    /// <summary>
    /// Rebuilds the slot backgrounds one unit below the dice, then pages of cols × rows dice
    /// matching the current filter, and returns to the first page.
    /// </summary>
    void Layout()
    {
        if (inventorySlots != null)
        {
            foreach (GameObject go in inventorySlots)
            {
                Destroy(go);
            }
        }
        inventorySlots = new GameObject[cols * rows];
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < cols; c++)
            {
                inventorySlots[r * cols + c] = Instantiate(inventorySlotPrefab, diceContainer.transform);
                // With diceSpacing 0.75 the cells are 1.75 units apart, so column 2 is at x = 0.5
                // + 2·1.75 = 4.0 and row 1 at z = −1.75.
                inventorySlots[r * cols + c].transform.localPosition = new Vector3(.5f + c * (1 + diceSpacing), -1, r * -(1 + diceSpacing));
            }
        }
        selectedFilter.SetActive(filter != null);
        DieState[] filteredStates = states.Where(s => filter == null || s.die.set == filter).ToArray();
        if (pages != null)
        {
            // Dice are hidden and detached before their old page is destroyed, so Destroy doesn't
            // take them along; dice the new filter excludes stay inactive at the scene root.
            foreach (GameObject page in pages)
            {
                foreach (Transform child in page.transform)
                {
                    child.gameObject.SetActive(false);
                }
                page.transform.DetachChildren();
                Destroy(page);
            }
        }
        pages = new GameObject[Mathf.CeilToInt((float)filteredStates.Length / (cols * rows))];
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i] = new GameObject("Page " + i);
            pages[i].transform.SetParent(diceContainer.transform);
            pages[i].transform.localPosition = Vector3.zero;
            pages[i].SetActive(false);
            // j is the index within a page; with cols 4, j = 6 gives row 1, column 2.
            for (int j = 0; j < cols * rows && i * cols * rows + j < filteredStates.Length; j++)
            {
                int r = Mathf.FloorToInt(j / cols);
                int c = j % cols;
                filteredStates[i * cols * rows + j].gameObject.SetActive(true);
                filteredStates[i * cols * rows + j].transform.parent = pages[i].transform;
                filteredStates[i * cols * rows + j].FixPositions();
                filteredStates[i * cols * rows + j].transform.localPosition = new Vector3(.5f + c * (1 + diceSpacing), 0, r * -(1 + diceSpacing));
                // An equipped die moved to a new cell takes its indicator along, with trails and
                // spin reset so it reappears settled.
                if (Array.IndexOf(player.dice, filteredStates[i * cols * rows + j].die) > -1)
                {
                    equippedIndicators[filteredStates[i * cols * rows + j].die].GetComponent<FixedPosition>().position = filteredStates[i * cols * rows + j].transform.position;
                    foreach (TrailRenderer renderer in equippedIndicators[filteredStates[i * cols * rows + j].die].GetComponentsInChildren<TrailRenderer>())
                    {
                        renderer.Clear();
                    }
                    foreach (AutoRotate rotate in equippedIndicators[filteredStates[i * cols * rows + j].die].GetComponentsInChildren<AutoRotate>())
                    {
                        rotate.transform.localRotation = Quaternion.identity;
                    }
                }
            }
        }
        pages[page = 0].SetActive(true);
        prevPageButton.interactable = false;
        nextPageButton.interactable = pages.Length > 1;
    }
    public float rotSpeed;
    void Update()
    {
        // Rotation rates on x, y and z are in the ratio 1 : 3 : 2 of rotSpeed degrees per second.
        for (int i = 0; i < states.Length; i++)
        {
            states[i].transform.Rotate(Time.deltaTime * rotSpeed, Time.deltaTime * rotSpeed * 3, Time.deltaTime * rotSpeed * 2);
        }

        // _diceSpacing starts at 0, so the first frame with a nonzero spacing does the initial fit
        // and layout; editing diceSpacing at runtime repeats it.
        if (_diceSpacing != diceSpacing)
        {
            UpdateCamera();
            Layout();
            _diceSpacing = diceSpacing;
        }
    }

    float _diceSpacing;
    Vector3 diceContainerOffset;
    void UpdateCamera()
    {
        // Margins are in canvas units, and dividing by the canvas size turns them into fractions
        // of the view. Width is the full view width less the side margins, but height is only half
        // the view height less the top and bottom margins.
        float screenWidth = 2 * Camera.main.orthographicSize * Camera.main.aspect * (1 - (left + right) / canvas.sizeDelta.x);
        float screenHeight = 2 * Camera.main.orthographicSize * (.5f - (top + bottom) / canvas.sizeDelta.y);
        // Example: orthographicSize 5, aspect 16:9, no margins and spacing 0.75 give a width of
        // about 17.78, so cols = floor(17.78 / 1.75) = 10.
        cols = Mathf.FloorToInt(screenWidth / (1 + diceSpacing));
        rows = Mathf.FloorToInt(screenHeight / (1 + diceSpacing));
        // The left margin in world units plus half the leftover width centres the columns; in the
        // example, (17.78 − 17.5) / 2 ≈ 0.14.
        float horizontalMargin = 2 * Camera.main.orthographicSize * Camera.main.aspect * left / canvas.sizeDelta.x + (screenWidth - (1 + diceSpacing) * cols) / 2;
        float verticalMargin = 2 * Camera.main.orthographicSize * bottom / canvas.sizeDelta.y + Camera.main.orthographicSize / 2;
        Vector3 containerOffset = diceContainerOffset;
        // The screen's bottom-left corner in world space supplies the x and z origin, anchoring
        // the grid to the lower left of the view.
        containerOffset.x += Camera.main.ScreenToWorldPoint(Vector3.zero).x + horizontalMargin + diceSpacing / 2;
        containerOffset.z += Camera.main.ScreenToWorldPoint(Vector3.zero).z + verticalMargin + diceSpacing / 2;
        diceContainer.transform.position = containerOffset;
        for (int i = 0; i < states.Length; i++)
        {
            float pixelHeight = tooltipCanvas.GetComponent<RectTransform>().rect.height;
            float proportionalHeight = (pixelHeight - Mathf.FloorToInt(states[i].faces.Length / 2) * 300 - 400f) / pixelHeight;
            float dieSize = Camera.main.orthographicSize * 2 * proportionalHeight - 1;
            // Uses the same size formula as Start; in the 2000 px, 6-face example, dist = (0.7 −
            // 1)·5 − 0.5 − 1.25 = −3.25.
            float dist = (proportionalHeight * 2 - 1) * Camera.main.orthographicSize - .5f - dieSize / 2;
            rotatableDice[states[i].die].transform.position = new Vector3(0, 0, dist);
        }
    }

    void OpenModal(DieState state)
    {
        // Shows the enlarged copy, reset to identity rotation and handed to the rotator, under the
        // blackout. It stores state in selected for CloseModal and Equip, and moves the side
        // buttons above their sibling UI.
        blackout.SetActive(true);
        buttons.SetActive(false);
        blackout.GetComponent<ObjectRotator>().target = rotatableDice[state.die].GetComponent<DieState>();
        Tooltip tooltip = state.GetComponent<Tooltip>();
        tooltip.SetActive(true);
        rotatableDice[state.die].SetActive(true);
        rotatableDice[state.die].transform.rotation = Quaternion.identity;
        selected = state;
        for (int i = 0; i < sideButtons.Length; i++)
        {
            sideButtons[i].SetActive(true);
            sideButtons[i].transform.SetAsLastSibling();
        }
        // The second side button is enabled only while the die's slot holds a different die; Equip
        // disables it again.
        sideButtons[1].GetComponent<Button>().interactable = player.states[(int)state.die.slot].die != state.die;
    }
    public void CloseModal()
    {
        blackout.SetActive(false);
        buttons.SetActive(true);
        // Relies on selected still holding the die OpenModal opened, which is why it is cleared
        // last.
        selected.GetComponent<Tooltip>().SetActive(false);
        rotatableDice[selected.die].SetActive(false);
        selected = null;
        for (int i = 0; i < sideButtons.Length; i++)
        {
            sideButtons[i].SetActive(false);
        }
    }
    public void Equip()
    {
        // Needs selected to be a grid die. The old occupant of its slot loses its indicator and
        // map entry, and the slot is reinitialised. The new slot object gets the same tooltip and
        // click setup that Start gives player dice, and the player is written back to
        // PlayerManager.
        sideButtons[1].GetComponent<Button>().interactable = false;
        int slot = (int)selected.die.slot;
        Destroy(equippedIndicators[player.dice[slot]]);
        equippedIndicators.Remove(player.dice[slot]);
        player.dice[slot] = selected.die;
        player.Reinit(playerDiceContainer, tooltipCanvas, slot);
        player.states[slot].GetComponent<Tooltip>().receiveMouseInput = false;
        player.states[slot].gameObject.AddComponent<Selectable>().callback = OpenModal;
        PlayerManager.player = player;
        // The sword slot plays the weapon sound and all other slots the armour sound.
        SoundsManager.PlaySound(slot == (int)Die.Slot.Sword ? SoundsManager.instance.equipWeaponSounds : SoundsManager.instance.equipArmorSounds, Vector3.zero);
        Equipped(player.dice[slot], selected.gameObject);
    }
    void Equipped(Die die, GameObject gameObject)
    {
        // The indicator is parented to the die, but FixedPosition holds the die's current world
        // position and identity rotation; this is why Layout rewrites that position whenever it
        // moves an equipped die.
        GameObject circle = Instantiate(equippedDieIndicatorPrefab, gameObject.transform);
        equippedIndicators[die] = circle;
        foreach (TrailRenderer renderer in circle.GetComponentsInChildren<TrailRenderer>())
        {
            renderer.Clear();
        }
        FixedPosition fixedPosition = circle.AddComponent<FixedPosition>();
        fixedPosition.position = gameObject.transform.position;
        fixedPosition.rotation = Quaternion.identity;
    }

    public void NextPage()
    {
        // Calls at either end are ignored, and the buttons' interactable state follows whether a
        // further page exists in that direction.
        if (page + 1 == pages.Length) { return; }
        pages[page++].SetActive(false);
        pages[page].SetActive(true);
        prevPageButton.interactable = true;
        nextPageButton.interactable = pages.Length > page + 1;
    }
    public void PrevPage()
    {
        if (page == 0) { return; }
        pages[page--].SetActive(false);
        pages[page].SetActive(true);
        prevPageButton.interactable = page > 0;
        nextPageButton.interactable = true;
    }

    public void NextSetPage()
    {
        // The same scheme as NextPage and PrevPage, applied to the set-filter pages.
        if (setPage + 1 == setPages.Length) { return; }
        setPages[setPage++].SetActive(false);
        setPages[setPage].SetActive(true);
        prevSetsPageButton.interactable = true;
        nextSetsPageButton.interactable = setPages.Length > setPage + 1;
    }
    public void PrevSetPage()
    {
        if (setPage == 0) { return; }
        setPages[setPage--].SetActive(false);
        setPages[setPage].SetActive(true);
        prevSetsPageButton.interactable = setPage > 0;
        nextSetsPageButton.interactable = true;
    }
}
