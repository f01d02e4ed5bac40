// Stand-in for the Babble cutscene library, written from its callers in this project: the "add"
// command, which brings an actor's puppet onto the stage at a slot.
using SimpleJSON;
using UnityEngine;

namespace Babble.Commands {
    public class AddCommandFactory : CommandFactory {
        public class AddCommand : Command {
            public string actor;
            public int position;
            public bool facingLeft;

            public override void Act(Cutscene cutscene, System.Action callback) {
                Sprite sprite = Resources.Load<Sprite>(JSONNode.Parse(cutscene.actors[actor])["sprite"].Value);
                cutscene.stage.AddPuppet(actor, sprite, position).facingLeft = facingLeft;
                callback();
            }
        }

        public override Command GetCommand() {
            return new AddCommand();
        }
    }
}
