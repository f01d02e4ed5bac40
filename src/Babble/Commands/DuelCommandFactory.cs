/*
 * Builds a command that passes a duel's opponent and its win and loss cutscene names to static
 * fields on PhaseManager, then loads a fixed level.
 */
using UnityEngine;

namespace Babble.Commands {
    public class DuelCommandFactory : CommandFactory {
        public class DuelCommand : Command {
            public string opponent;
            public string winCutscene;
            public string lossCutscene;

            public override void Act(Cutscene cutscene, System.Action callback) {
                // The callback fires first, and all three fields are written before LoadLevel is
                // called.
                callback();
                PhaseManager.opponentName = opponent;
                PhaseManager.victoryCutscene = winCutscene;
                PhaseManager.lossCutscene = lossCutscene;
                LevelManager.Instance.LoadLevel("03a_Dueling");
            }
        }

        public override Command GetCommand() {
            return new DuelCommand();
        }
    }
}
