// Stand-in for the Babble cutscene library, written from its callers in this project: reads scripts
// (JSON arrays of commands) and runs them on a Stage one after another.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Babble.Commands;
using SimpleJSON;

namespace Babble {
    public class Cutscene {
        public Stage stage;
        // Actor name to puppet JSON, e.g. {"sprite": "Sprites/Puppets/Hero"}.
        public Dictionary<string, string> actors;
        public Dictionary<string, CommandFactory> commandFactories = new Dictionary<string, CommandFactory>();

        // Counts runs; a callback from a stopped or replaced run is ignored.
        private int run;

        public Cutscene(Stage stage, Dictionary<string, string> actors) {
            this.stage = stage;
            this.actors = actors;
            commandFactories.Add("delay", new DelayCommandFactory());
            commandFactories.Add("add", new AddCommandFactory());
        }

        /// <summary>
        /// Each element's "command" names a registered factory; its other keys set the public
        /// fields (string, int, float or bool) of the command that factory gives.
        /// </summary>
        public List<Command> ReadScript(string json) {
            List<Command> script = new List<Command>();
            foreach (JSONNode line in (JSONArray)JSONNode.Parse(json)) {
                string name = line["command"].Value;
                if (!commandFactories.ContainsKey(name))
                    throw new System.ArgumentException("Unknown cutscene command '" + name + "'");
                Command command = commandFactories[name].GetCommand();
                foreach (KeyValuePair<string, JSONNode> pair in (JSONObject)line) {
                    if (pair.Key == "command")
                        continue;
                    FieldInfo field = command.GetType().GetField(pair.Key);
                    if (field == null)
                        throw new System.ArgumentException("Command '" + name + "' has no field '" + pair.Key + "'");
                    field.SetValue(command, System.Convert.ChangeType(pair.Value.Value, field.FieldType, CultureInfo.InvariantCulture));
                }
                script.Add(command);
            }
            return script;
        }

        public void Start(List<Command> script, System.Action callback) {
            Next(script, 0, ++run, callback);
        }

        public void Stop() {
            run++;
        }

        private void Next(List<Command> script, int index, int id, System.Action callback) {
            if (id != run)
                return;
            if (index == script.Count)
                callback();
            else
                script[index].Act(this, delegate { Next(script, index + 1, id, callback); });
        }
    }
}
