/*
 * Builds a command that finishes its cutscene step and then loads the level named in its scene
 * field.
 */
using UnityEngine;

namespace Babble.Commands {
    public class LoadSceneCommandFactory : CommandFactory {
        public class LoadSceneCommand : Command {
            public string scene;

            public override void Act(Cutscene cutscene, System.Action callback) {
                // The callback runs before LoadLevel is called.
                callback();
                LevelManager.Instance.LoadLevel(scene);
            }
        }

        public override Command GetCommand() {
            return new LoadSceneCommand();
        }
    }
}
