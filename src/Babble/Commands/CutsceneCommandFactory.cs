/*
 * Builds a command that stores a cutscene name on PlayerManager and then loads a fixed level by
 * name.
 */
using UnityEngine;

namespace Babble.Commands {
    public class CutsceneCommandFactory : CommandFactory {
        public class CutsceneCommand : Command {
            public string cutscene;

            public override void Act(Cutscene cutscene, System.Action callback) {
                // The callback runs before the name is stored and before the load starts.
                callback();
                PlayerManager.cutscene = this.cutscene;
                LevelManager.Instance.LoadLevel("02a_City");
            }
        }

        public override Command GetCommand() {
            return new CutsceneCommand();
        }
    }
}
