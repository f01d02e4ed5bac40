// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes the host registers, loaded at the end
// of the frame; LoadSceneAsync's AsyncOperation.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        public static Scene GetSceneByName(string name) => new Scene(Engine.SceneName(name));

        public static void LoadScene(string sceneName)
        {
            var name = Engine.SceneName(sceneName);
            if (name == null) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
            else Engine.pendingScene = name;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var name = Engine.SceneName(sceneName);
            if (name == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered."); return null; }
            var op = new AsyncOperation { scene = name };
            Engine.loads.Add(op);
            return op;
        }
    }
}

namespace UnityEngine
{
    // progress rises to 0.9 over a few frames and stays there while allowSceneActivation is false.
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
