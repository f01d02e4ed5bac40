/*
 * A factory hands each new command the Image it holds; acting loads a sprite from Resources by the
 * command's path into that Image.
 */
using UnityEngine;
using UnityEngine.UI;

// Changes the background sprite.

namespace Babble.Commands {
	public class BackgroundCommandFactory : CommandFactory {

		public Image background;

		public override Command GetCommand() {
			return new BackgroundCommand {
				background = background
			};
		}

		public class BackgroundCommand : Command {

			public Image background;
			public string path;

			public override void Act(Cutscene cutscene, System.Action callback) {
				if (background != null)
					background.sprite = Resources.Load<Sprite>(path);
				// The callback runs even with no Image set, so the cutscene still continues.
				callback();
			}
		}
	}
}
