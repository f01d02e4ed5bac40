/*
 * Builds a command that loads an audio clip from Resources by name, plays it through SoundsManager
 * and finishes the step once the returned length has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Babble.Commands {
    public class SoundCommandFactory : CommandFactory {
        public class SoundCommand : Command {
            public string sound;

            public override void Act(Cutscene cutscene, System.Action callback) {
                float length = SoundsManager.PlaySound(new AudioClip[] { Resources.Load<AudioClip>(sound) }, Vector3.zero);
                // The wait runs as a coroutine on the stage and uses WaitForSeconds, which follows
                // scaled time, so a timeScale of 0 holds the step.
                cutscene.stage.StartCoroutine(Delay(length, callback));
            }

            IEnumerator Delay(float seconds, System.Action callback) {
                yield return new WaitForSeconds(seconds);
                callback();
            }
        }

        public override Command GetCommand() {
            return new SoundCommand();
        }
    }
}
