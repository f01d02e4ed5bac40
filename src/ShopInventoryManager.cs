using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using TMPro;

using System.Linq;

/// <summary>
/// Shop screen. Every die for sale gets a small rotating DieState in the paged grid, plus a hidden
/// enlarged copy that is shown only while its modal is open.
/// </summary>
public class ShopInventoryManager : MonoBehaviour {

  /*
    GameObject that contains all dice in the shop. Scrollable
  */
  [SerializeField]
  private GameObject diceContainer;

  /*
    GameObject that contains all tooltips for dice in shop
  */
  [SerializeField]
  private GameObject tooltipCanvas;

  /*
    GameObject for blacking out screen when opening die in shop
  */
  [SerializeField]
  private GameObject blackout;

  /*
    GameObject for all buttons in shop background
  */
  [SerializeField]
  private GameObject buttons;

  /*
    GameObject for buttons that appear when selecting die in shop
  */
  [SerializeField]
  private GameObject[] sideButtons;

  /*
    TextMeshProUGUI for displaying the player's gold amount
  */
  [SerializeField]
  private TextMeshProUGUI goldDisplay;

  /*
    The prefab used to instantiate the die containers for each space
  */
  [SerializeField]
  private GameObject inventorySlotPrefab;

  /*
    The prefab used to mark a die as sold out
  */
  [SerializeField]
  private GameObject soldoutPrefab;

  /*
    The button for changing to the previous page
  */
  [SerializeField]
  private Button prevPageButton;

  /*
    The button for changing to the next page
  */
  [SerializeField]
  private Button nextPageButton;

  /*
    All the DieStates for the dice for sale
  */
  private DieState[] states;

  /*
    The currently selected die
  */
  private DieState selected;

  /*
    How many columns the layout of the dice fits. Decided by aspect ratio, minMargin, and diceSpacing
  */
  private int cols = 0;

  /*
    How many rows the layout of the dice fits. Decided by aspect ratio, minMargin, and diceSpacing
  */
  private int rows = 0;

  /*
    All containers for the dice
  */
  private GameObject[] inventorySlots;

  /*
    All pages for the dice
  */
  private GameObject[] pages;

  /*
    The current page of dice the player is viewing. Indexed from 0
  */
  private int page = 0;

  /*
    Dictionary for <Die, GameObject> to find the enlarged die when looking at the modal, where dice look bigger
  */
  private Dictionary<Die, GameObject> rotatableDice = new Dictionary<Die, GameObject>();

  /*
    The minimum distance from the sides of the screen to the dice in the shop
    when the screen width is large enough to have more than one column
  */
  public float minMargin = 0.5f;

  /*
    The distance between dice in the layout
  */
  public float diceSpacing = 0.75f;

  /*
    Offset of the initial diceContainer. Prevents the container from taking a long time to adjust
  */
  private float _minMargin;
  /// <summary>
  /// Last applied minMargin and diceSpacing. Update compares against these to detect changes, so
  /// both start at 0 and the first Update relays out unless the public values are also 0.
  /// </summary>
  private float _diceSpacing;
  private Vector3 diceContainerOffset;

  /*
    Speed of dice in shop rotating
  */
  public float rotSpeed;

  /// <summary>
  /// Order matters. The enlarged copies must be in rotatableDice before UpdateCamera positions
  /// them, and cols and rows must exist before Layout.
  /// </summary>
  private void Start() {
    Die[] dice = PlayerManager.shop;
    states = new DieState[dice.Length];
    for (int i = 0; i < dice.Length; i++) {
      states[i] = dice[i].Init(diceContainer);
      states[i].transform.rotation = Quaternion.Euler(45, 45, 45);
      Tooltip tooltip = states[i].gameObject.AddComponent<Tooltip>();
      tooltip.tooltipCanvas = tooltipCanvas;
      tooltip.receiveMouseInput = false;
      states[i].gameObject.AddComponent<Selectable>().callback = (DieState state) => {
        OpenModal(state);
      };
      float tooltipHeight = tooltipCanvas.GetComponent<RectTransform>().rect.height;
      // Canvas height reserved for the tooltip: 300 per pair of faces plus 400. For 6 faces with a
      // canvas height of 2000, that is 3*300+400=1300, so slotSize=0.35; with orthographicSize 5
      // the enlarged die is 10*0.35-1=2.5 units.
      float tooltipSpace = Mathf.FloorToInt(states[i].faces.Length / 2) * 300 + 400;
      float slotSize = (tooltipHeight - tooltipSpace) / tooltipHeight;
      float dieSize = Camera.main.orthographicSize * 2 * slotSize - 1;

      // A second Init of the same die, so the modal copy is a separate object from the grid die.
      // Layer 2 is Unity's built-in Ignore Raycast layer.
      GameObject rotatableDie = dice[i].Init(diceContainer).gameObject;
      rotatableDie.SetActive(false);
      rotatableDie.transform.localScale = Vector3.one * dieSize;
      rotatableDie.layer = 2;
      // Keyed by Die, so a Die appearing twice in the shop would throw on Add.
      rotatableDice.Add(states[i].die, rotatableDie);
    }
    // Captured before UpdateCamera moves the container, because UpdateCamera adds its offsets to
    // this base position rather than to the current one.
    diceContainerOffset = diceContainer.transform.position;
    goldDisplay.text = PlayerManager.gold.ToString();

    UpdateCamera();
    Layout();

    // Runs after Layout so each sold-out marker is placed from the die's final world position.
    for (int i = 0; i < dice.Length; i++) {
      if (System.Array.IndexOf(PlayerManager.inventory, dice[i]) > -1) {
        SoldOut(states[i].gameObject);
      }
    }
  }

  private void Layout() {
    if (inventorySlots != null) {
      foreach(GameObject slot in inventorySlots) {
        Destroy(slot);
      }
    }

    // Slots are rebuilt from scratch on every relayout, so cols or rows changes never leave stale
    // slots.
    inventorySlots = new GameObject[cols * rows];
    for (int r = 0; r < rows; r++) {
      for (int c = 0; c < cols; c++) {
        inventorySlots[r * cols + c] = Instantiate(inventorySlotPrefab, diceContainer.transform);
        inventorySlots[r * cols + c].transform.localPosition = new Vector3(0.5f + c * (1 + diceSpacing), -1,
                                                      r * -(1 + diceSpacing));
      }
    }

    if (pages != null) {
      foreach(GameObject page in pages) {
        Destroy(page);
      }
    }
    // Dice per page is cols*rows. For example, 10 dice on a 3x2 grid gives CeilToInt(10/6.0)=2
    // pages.
    pages = new GameObject[Mathf.CeilToInt(states.Length / (float) (cols * rows))];
    for (int p = 0; p < pages.Length; p++) {
      pages[p] = new GameObject("Page " + p);
      pages[p].transform.SetParent(diceContainer.transform);
      pages[p].transform.localPosition = Vector3.zero;
      pages[p].SetActive(false);
      // The second condition stops the last page from reading past the end of states when it is
      // only partly filled.
      for (int i = 0; i < cols * rows && p * cols * rows + i < states.Length; i++) {
        int r = Mathf.FloorToInt(i / cols);
        int c = i % cols;
        // The die is reparented first so the localPosition below is relative to its page.
        states[p * cols * rows + i].transform.parent = pages[p].transform;
        states[p * cols * rows + i].FixPositions();
        states[p * cols * rows + i].transform.localPosition = new Vector3(0.5f + c * (1 + diceSpacing), 0,
                                                      r * -(1 + diceSpacing));
      }
    }
    // Every relayout returns to page 0, so the button states are reset to match.
    pages[page = 0].SetActive(true);
    prevPageButton.interactable = false;
    nextPageButton.interactable = pages.Length > 1;
  }

  /*
    Rotation animation for all the dice
  */
  private void Update() {
    if (states == null) {
      Start();
    }

    for (int i = 0; i < states.Length; i++) {
      states[i].transform.Rotate(Time.deltaTime * rotSpeed, Time.deltaTime * rotSpeed * 3,
                                Time.deltaTime * rotSpeed * 2);
    }
    // Editing either value at runtime triggers a full camera and layout recompute.
    if (_minMargin != minMargin || _diceSpacing != diceSpacing) {
      UpdateCamera();
      Layout();
      _minMargin = minMargin;
      _diceSpacing = diceSpacing;
    }
  }

  /*
    Updates the Camera stats (cols, rows, transform) for the main camera
  */
  private void UpdateCamera() {
    // Usable area inside the margins. With orthographicSize 5, aspect 16/9 and minMargin 0.5, the
    // width is 16.78 and the height is 9, so with diceSpacing 0.75 (1.75 per die) that gives 9
    // cols and 5 rows.
    float boxWidth = 2f * Camera.main.orthographicSize * Camera.main.aspect - (2 * minMargin);
    float boxHeight = 2f * Camera.main.orthographicSize - (2 * minMargin);
    cols = Mathf.FloorToInt(boxWidth / (1 + diceSpacing));
    rows = Mathf.FloorToInt(boxHeight / (1 + diceSpacing));
    // Leftover space is split evenly on both sides so the grid stays centred.
    float xMargin = minMargin + (boxWidth - (1 + diceSpacing) * cols) / 2;
    float yMargin = minMargin + (boxHeight - (1 + diceSpacing) * rows) / 2;

    Vector3 position = diceContainerOffset;
    position.x += Camera.main.ScreenToWorldPoint(Vector3.zero).x + xMargin + diceSpacing / 2;
    position.z += 5 - yMargin - diceSpacing;
    diceContainer.transform.position = position;

    for (int i = 0; i < states.Length; i++) {
      float tooltipHeight = tooltipCanvas.GetComponent<RectTransform>().rect.height;
      float tooltipSpace = Mathf.FloorToInt(states[i].faces.Length / 2) * 300 + 400;
      float slotSize = (tooltipHeight - tooltipSpace) / tooltipHeight;
      float dieSize = Camera.main.orthographicSize * 2 * slotSize - 1;

      // Places each enlarged die's centre vertically in the area left above the tooltip, using the
      // same slotSize as in Start.
      float offset = ((slotSize * 2) - 1) * Camera.main.orthographicSize - 0.5f - dieSize / 2;
      rotatableDice[states[i].die].transform.position = new Vector3(0, 5, offset);
    }
  }

  /*
    Open a Die in the shop
  */
  private void OpenModal(DieState state) {
    blackout.SetActive(true);
    buttons.SetActive(false);
    // The rotator drives the enlarged copy, not the grid die.
    blackout.GetComponent<ObjectRotator>().target = rotatableDice[state.die].GetComponent<DieState>();

    Tooltip tooltip = state.GetComponent<Tooltip>();
    tooltip.SetActive(true);
    rotatableDice[state.die].SetActive(true);
    rotatableDice[state.die].transform.rotation = Quaternion.identity;
    selected = state;

    for (int i = 0; i < sideButtons.Length; i++) {
      sideButtons[i].SetActive(true);
      sideButtons[i].transform.SetAsLastSibling();
    }
    goldDisplay.transform.parent.SetAsLastSibling();

    // The die is still for sale while it is absent from the inventory.
    bool forSale = System.Array.IndexOf(PlayerManager.inventory, state.die) == -1;
    bool affordable = PlayerManager.gold >= state.die.cost;
    // sideButtons must hold at least 3 entries: index 1 is the buy button and index 2 shows the
    // cost.
    sideButtons[1].GetComponent<Button>().interactable = forSale && affordable;
    sideButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = !forSale ? "Sold Out" : (affordable ? "Buy" : "Can't Afford");
    sideButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = state.die.cost.ToString();
  }

  /*
    Close the currently open Die in the shop
  */
  public void CloseModal() {
    blackout.SetActive(false);
    buttons.SetActive(true);
    // Requires a die to be open, since selected is null otherwise.
    selected.GetComponent<Tooltip>().SetActive(false);
    rotatableDice[selected.die].SetActive(false);

    selected = null;

    for (int i = 0; i < sideButtons.Length; i++) {
      sideButtons[i].SetActive(false);
    }
  }

  /*
    Buy the currently open Die in the shop
  */
  public void Buy() {
    // No gold or ownership check here. Buy relies on OpenModal having disabled the button when the
    // die is unaffordable or owned.
    sideButtons[1].GetComponent<Button>().interactable = false;
    sideButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = "Sold Out";
    SoldOut(selected.gameObject);
    PlayerManager.gold -= selected.die.cost;
    goldDisplay.text = PlayerManager.gold.ToString();
    // AddToArray returns a new array, so the inventory reference is replaced rather than modified.
    PlayerManager.inventory = AddToArray(PlayerManager.inventory, selected.die);
  }

  public Die[] AddToArray(Die[] arr, Die el) {
    Die[] newArr = new Die[arr.Length + 1];
    System.Array.Copy(arr, newArr, arr.Length);
    newArr[arr.Length] = el;

    // The inventory is kept sorted by set name and then slot, not by purchase order.
    return newArr.OrderBy(die => die.set.name).ThenBy(die => die.slot).ToArray();
  }

  public void NextPage() {
    if (page + 1 == pages.Length) {
      return;
    }
    // Post-increment hides the old page before showing the new one.
    pages[page++].SetActive(false);
    pages[page].SetActive(true);
    prevPageButton.interactable = true;
    nextPageButton.interactable = pages.Length > page + 1;
  }

  public void PrevPage() {
    if (page == 0) {
      return;
    }
    // Post-decrement hides the old page before showing the new one.
    pages[page--].SetActive(false);
    pages[page].SetActive(true);
    prevPageButton.interactable = page > 0;
    nextPageButton.interactable = true;
  }

  private void SoldOut(GameObject die) {
    // The marker is a child of the die, with its position set one unit above the die and no
    // rotation.
    FixedPosition fixedPosition = Instantiate(soldoutPrefab, die.transform).AddComponent<FixedPosition>();
    fixedPosition.position = die.transform.position + Vector3.up;
    fixedPosition.rotation = Quaternion.identity;
  }

}
