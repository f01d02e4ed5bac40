/*
 * Builds a command that adds gold to the player, shows a "+amount" popup from a prefab under the
 * stage and finishes at once. The factory copies its prefab reference into each command it
 * creates.
 */
using UnityEngine;

namespace Babble.Commands {
    public class MoneyCommandFactory : CommandFactory {
        public GameObject goldPrefab;

        public class MoneyCommand : Command {
            public int amount;
            public GameObject goldPrefab;

            public override void Act(Cutscene cutscene, System.Action callback) {
                PlayerManager.gold += amount;
                GameObject gainedGold = GameObject.Instantiate(goldPrefab, cutscene.stage.transform);
                gainedGold.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = "+" + amount;
                // The popup is destroyed after the length of its animator's current state on layer
                // 0, so it plays that state once. The callback does not wait for the popup.
                GameObject.Destroy(gainedGold, gainedGold.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
                callback();
            }
        }

        public override Command GetCommand() {
            return new MoneyCommand() { goldPrefab = this.goldPrefab };
        }
    }
}
