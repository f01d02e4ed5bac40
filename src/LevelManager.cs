/*
 * Starts loading one scene in the background as soon as this object starts, holding its activation
 * so that LoadLevel can switch to it once it is asked for. Any other scene name is loaded
 * synchronously. Instance points to the most recently woken LevelManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LevelManager : MonoBehaviour
{
    public string sceneToPreload;
    public string practiceOpponent;
    public bool cookieClickerMode;

    public static LevelManager Instance { get; private set; }
    AsyncOperation scene;
    public float progress
    {
        get
        {
            // While activation is held back, Unity's reported progress stops at 0.9.
            return scene.progress;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        StartCoroutine(PreloadScenes());
    }

    IEnumerator PreloadScenes()
    {
        scene = SceneManager.LoadSceneAsync(sceneToPreload);
        // The splash scene is allowed to activate as soon as it finishes loading.
        if (sceneToPreload != "00a_Splash")
        {
            scene.allowSceneActivation = false;
        }
        while (true)
        {
            yield return null;
        }
    }

    public void LoadLevel(string name)
    {
        // Restores normal time, so the next scene doesn't inherit a changed timeScale.
        Time.timeScale = 1;
        if (name == sceneToPreload)
        {
            scene.allowSceneActivation = true;
        }
        else
        {
            SceneManager.LoadScene(name);
        }
        if (MusicManager.Instance != null)
        {
            MusicManager.Instance.SwitchScene(SceneManager.GetSceneByName(name));
        }
    }

    public void QuitRequest()
    {
        Application.Quit();
    }

    public void Practice()
    {
        // Practice duels clear both cutscenes before loading the duel scene.
        PhaseManager.opponentName = practiceOpponent;
        PhaseManager.victoryCutscene = null;
        PhaseManager.lossCutscene = null;
        LoadLevel("03a_Dueling");
    }

    public void LocalPlay()
    {
        LoadLevel("03b_LocalDiceSelect");
    }
}
