/*
 * Builds commands that tint each active Image under a named stage puppet toward full brightness or
 * half grey, finishing the step once the tint arrives. The factory's fadeIn flag is copied into
 * each command it makes. Act looks up the puppet and starts Fade as a coroutine on the stage. Each
 * frame, Fade moves the red channel of the first image at a fixed rate and writes that grey to all
 * of the images.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Babble.Commands {
    public class FadeCommandFactory : CommandFactory {
        private bool fadeIn;

        public FadeCommandFactory(bool fadeIn = true) {
            this.fadeIn = fadeIn;
        }

        public class FadeCommand : Command {
            public string target;

            private bool fadeIn;
            private Puppet puppet;
            private float duration = 0.5f;

            public FadeCommand(bool fadeIn) {
                this.fadeIn = fadeIn;
            }

            public override void Act(Cutscene cutscene, System.Action callback) {
                this.puppet = cutscene.stage.GetPuppet(target);
                // When fadeIn is true the target is 1 (full brightness); when false it is 0.5
                // (half grey).
                cutscene.stage.StartCoroutine(Fade(fadeIn ? 1 : 0.5f, callback));
            }

            IEnumerator Fade(float target, System.Action callback) {
                Image[] images = puppet.gameObject.GetComponentsInChildren<Image>();
                // A puppet with no images finishes the step at once.
                if (images.Length == 0) {
                    callback();
                } else {
                    // The exact comparison ends because MoveTowards lands on the target once it is
                    // within one step. With duration 0.5 the rate is 2 per second, so going from
                    // 0.5 to 1 takes about 0.25 s of unscaled time, even while timeScale is 0.
                    while (images[0].color.r != target) {
                        float color = Mathf.MoveTowards(images[0].color.r, target, Time.unscaledDeltaTime / duration);
                        foreach (Image image in images) {
                            // This constructor sets alpha to 1 and discards any tint other than
                            // grey.
                            image.color = new Color(color, color, color);
                        }
                        yield return null;
                    }
                    callback();
                }
            }
        }

        public override Command GetCommand() {
            return new FadeCommand(this.fadeIn);
        }
    }
}
