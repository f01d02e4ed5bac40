using System.Collections;
using TMPro;
using UnityEngine;

namespace Babble.Commands {
    public class ChatterCommandFactory : CommandFactory {
        public TextMeshProUGUI chatTitle, chatMessage;
        public CutsceneManager manager;

        public class ChatterCommand : Command {
            // Who speaks, shown in chatTitle.
            public string name;
            // The line, revealed in chatMessage.
            public string text;

            public TextMeshProUGUI chatTitle, chatMessage;
            public CutsceneManager manager;

            // Characters revealed per second of unscaled time.
            private const float charactersPerSecond = 100;
            private int shown;
            private System.Action callback;

            public override void Act(Cutscene cutscene, System.Action callback) {
                this.callback = callback;
                chatTitle.text = name;
                chatMessage.text = string.Empty;
                shown = 0;
                // CutsceneManager.OnClick passes clicks on to the waiting line.
                manager.target = this;
                cutscene.stage.StartCoroutine(Reveal());
            }

            IEnumerator Reveal() {
                for (float time = 0; shown < text.Length; time += Time.unscaledDeltaTime) {
                    shown = Mathf.Min(text.Length, (int)(time * charactersPerSecond));
                    chatMessage.text = text.Substring(0, shown);
                    yield return null;
                }
            }

            /// <summary>
            /// A click while the line is still appearing shows all of it; the next click ends the
            /// step.
            /// </summary>
            public void OnClick() {
                if (shown < text.Length) {
                    shown = text.Length;
                    chatMessage.text = text;
                } else {
                    manager.target = null;
                    callback();
                }
            }
        }

        public override Command GetCommand() {
            return new ChatterCommand() {
                chatTitle = chatTitle,
                chatMessage = chatMessage,
                manager = manager
            };
        }
    }
}
