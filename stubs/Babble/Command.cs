// Stand-in for the Babble cutscene library, written from its callers in this project: a script step
// and the factory that makes a fresh one for each script line.
namespace Babble {
    public abstract class Command {
        /// <summary>
        /// Does the step; callback is called once the step is done.
        /// </summary>
        public abstract void Act(Cutscene cutscene, System.Action callback);
    }

    public abstract class CommandFactory {
        public abstract Command GetCommand();
    }
}
