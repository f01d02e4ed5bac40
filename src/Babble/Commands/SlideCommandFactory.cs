/*
 * Builds a command that moves a stage puppet to a slot position, turns it to face the direction of
 * travel, and finishes after a delay sized to the distance.
 */
using UnityEngine;

namespace Babble.Commands {
    public class SlideCommandFactory : CommandFactory {
        public class SlideCommand : Command {
            public string target;
            public int position;
            public bool jiggle;
            
            public override void Act(Cutscene cutscene, System.Action callback) {
                Puppet puppet = cutscene.stage.GetPuppet(target);
                puppet.jiggle = jiggle;
                puppet.SetTarget(position, true);
                // If position equals the puppet's position, its facing stays as it was.
                if (position > puppet.position) {
                    puppet.facingLeft = false;
                } else if (position != puppet.position) {
                    puppet.facingLeft = true;
                }
                
                // This reuses the cutscene's "delay" factory. The cast throws if that factory
                // builds a different command type.
                DelayCommandFactory.DelayCommand command = (DelayCommandFactory.DelayCommand) cutscene.commandFactories["delay"].GetCommand();
                // The delay is in milliseconds: 60% of MOVE_DURATION for each slot travelled plus
                // a fixed 40%. For example, with a MOVE_DURATION of 1 and two slots, (2*0.6 + 0.4)
                // * 1000 = 1600.
                command.delay = (Mathf.Abs(puppet.GetTarget() - puppet.position) * Puppet.MOVE_DURATION * 0.6f + Puppet.MOVE_DURATION * 0.4f) * 1000;
                command.Act(cutscene, delegate { callback(); });
            }
        }

        public override Command GetCommand() {
            return new SlideCommand();
        }
    }
}
