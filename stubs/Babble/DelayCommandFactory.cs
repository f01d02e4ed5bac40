// Stand-in for the Babble cutscene library, written from its callers in this project: the "delay"
// command, which waits delay milliseconds of unscaled time.
using System.Collections;
using UnityEngine;

namespace Babble.Commands {
    public class DelayCommandFactory : CommandFactory {
        public class DelayCommand : Command {
            public float delay;

            public override void Act(Cutscene cutscene, System.Action callback) {
                cutscene.stage.StartCoroutine(Wait(callback));
            }

            IEnumerator Wait(System.Action callback) {
                for (float time = 0; time < delay / 1000; time += Time.unscaledDeltaTime)
                    yield return null;
                callback();
            }
        }

        public override Command GetCommand() {
            return new DelayCommand();
        }
    }
}
