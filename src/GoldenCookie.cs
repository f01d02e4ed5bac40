/*
 * A clickable bonus that exists only in cookie-clicker mode; each click adds 10 gold and refreshes
 * the gold display.
 */
using UnityEngine;
using TMPro;

public class GoldenCookie : MonoBehaviour {
    [SerializeField] TextMeshProUGUI goldDisplay;

    void Start() {
        if (!LevelManager.Instance.cookieClickerMode)
            Destroy(gameObject);
    }

    public void Click() {
        PlayerManager.gold += 10;
        goldDisplay.text = PlayerManager.gold.ToString();
    }

}
