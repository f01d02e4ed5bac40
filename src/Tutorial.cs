/*
 * Lays the tutorial pages, the children of tutScreen, in a horizontal row pageSpacing apart, and
 * slides the whole strip so the current page sits where the strip started. Page buttons change
 * tutIndex and set a target position that Update moves toward with unscaled time, so paging keeps
 * moving under any timeScale. Escape or ToggleTutorial hides the tutorial and shows the menu's
 * other UI again.
 */
using UnityEngine;
using TMPro;

public class Tutorial : MonoBehaviour
{
    [SerializeField]
    private EscapeMenu menu = null;

    [SerializeField] private GameObject tutScreen = null;
    [SerializeField] private TextMeshProUGUI currentPageText = null;

    /// <summary>
    /// Page count and index are floats so they feed position arithmetic and the "Page: n / m" label
    /// directly.
    /// </summary>
    private float maxTuts;
    private float tutIndex;
    /// <summary>
    /// The spacing last applied; Update compares it with pageSpacing to lay the pages out again
    /// when the value changes.
    /// </summary>
    private float _pageSpacing;
    private Vector3 tutScreenOffset;
    private Vector3 tutNextPosition = Vector3.zero;
    [SerializeField]
    [Tooltip("How quickly pages of the tutorial are flipped through")]
    private float moveSpeed = 100;
    [SerializeField]
    [Tooltip("How far apart each page of the tutorial is")]
    private float pageSpacing = 10;

    void Start()
    {
        maxTuts = tutScreen.transform.childCount;
        // The strip's starting world position, which page 0 occupies; every target is measured
        // from it.
        tutScreenOffset = tutScreen.transform.position;

        Layout();
        UpdateCurrentPage();
    }

    void Update()
    {
        // Move towards target position
        tutScreen.transform.position = Vector3.MoveTowards(tutScreen.transform.position, tutNextPosition, Time.unscaledDeltaTime * moveSpeed);

        // Update positions of tut screen page children
        if (_pageSpacing != pageSpacing)
            Layout();

        // Toggle the tutorial if KeyCode.Escape is pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Update only runs while the tutorial is active, so Escape can only close it.
            gameObject.SetActive(false);
            foreach(GameObject g in menu.otherUI)
            {
                g.SetActive(true);
            }
        }
    }

    // Call prev/next pages off buttons in the scene

    public void PrevPage()
    {
        // Keeps tutIndex between 0 and maxTuts - 1; with no pages neither button moves.
        if (tutIndex - 1 >= 0)
        {
            // Target x is offset minus index times spacing; with spacing 10, page index 2 puts the
            // strip 20 left, cancelling that child's local x of 20 when the strip is unscaled.
            tutNextPosition = tutScreenOffset + new Vector3(--tutIndex * -pageSpacing, 0, 0);
            UpdateCurrentPage();
        }
    }

    public void NextPage()
    {
        if (tutIndex + 1 < maxTuts)
        {
            tutNextPosition = tutScreenOffset + new Vector3(++tutIndex * -pageSpacing, 0, 0);
            UpdateCurrentPage();
        }
    }
    
    private void UpdateCurrentPage()
    {
        currentPageText.text = "Page: " + (tutIndex + 1) + " / " + (maxTuts).ToString();
    }

    private void Layout()
    {
        // Organize pages a horizontal row
        for (int i = 0; i < maxTuts; i++)
        {
            Vector3 pagePosition = tutScreen.transform.GetChild(i).localPosition;
            pagePosition.x = i * pageSpacing;
            tutScreen.transform.GetChild(i).localPosition = pagePosition;
        }

        // Snap to current page
        tutScreen.transform.position = tutNextPosition = tutScreenOffset + new Vector3(tutIndex * -pageSpacing, 0, 0);
        _pageSpacing = pageSpacing;
    }

    // Call turn on off off buttons in the scene
    public void ToggleTutorial()
    {
        // Other UI takes the tutorial's state before it flips, so opening the tutorial hides them
        // and closing it shows them.
        foreach (GameObject g in menu.otherUI)
        {
            if (g != null)
                g.SetActive(gameObject.activeSelf);
        }
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
