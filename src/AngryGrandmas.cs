/*
 * In cookie-clicker mode only, ends a match by setting every die state's health on the losing side
 * to zero, then asks PhaseManager to check victory on a delayed call.
 */
using UnityEngine;
using TMPro;

public class AngryGrandmas : MonoBehaviour {
    void Start() {
        if (!LevelManager.Instance.cookieClickerMode)
            Destroy(gameObject);
    }
    public void Lose() {
        KillPlayer(PhaseManager.player);
    }

    public void Win() {
        KillPlayer(PhaseManager.opponent);
    }

    void KillPlayer(Player player) {
        foreach (var state in player.states) {
            state.health = 0;
        }
        PhaseManager.Delay(0, () => {
            PhaseManager.CheckVictory();
        });
    }
}
