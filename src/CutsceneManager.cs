/*
 * Reads puppet and cutscene definitions from two JSON text assets into name-to-JSON-string maps,
 * sizes the Stage's puppets to fit the screen, and registers the command factories a Cutscene uses
 * to interpret scripts. RunCutscene looks a script up by name, parses and starts it, and records
 * its name. Skip uses that name to reparse the same script, stop playback and run only its last
 * command. Start builds the maps and the Cutscene, so it must run before RunCutscene or Skip. In
 * the scene named "00CS", Start plays PlayerManager's cutscene right away.
 */
using System.Collections.Generic;
using Babble;
using Babble.Commands;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Stage))]
public class CutsceneManager : MonoBehaviour
{
    /// <summary>
    /// Overwritten by each Awake, so it holds the most recently awakened manager.
    /// </summary>
    public static CutsceneManager instance;

    // The height (in in-game units) of a puppet slot on the stage in a Babble cutscene
    private const int slotHeight = 2100;
    // The width (in in-game units) of a puppet slot on the stage in a Babble cutscene
    private const int slotWidth = 300;

    /// <summary>
    /// Each top-level key of the puppets asset, mapped to its value turned back into a JSON string;
    /// handed to the Cutscene in Start.
    /// </summary>
    Dictionary<string, string> actors = new Dictionary<string, string>();
    [SerializeField]
    private TextAsset puppets;

    /// <summary>
    /// Keys are the names RunCutscene and Skip look up.
    /// </summary>
    Dictionary<string, string> scenes = new Dictionary<string, string>();
    [SerializeField]
    private TextAsset cutscenes;

    [SerializeField]
    private TextMeshProUGUI chatTitle, chatMessage;

    [SerializeField]
    private GameObject goldPrefab;

    [SerializeField]
    private Image background;

    public ChatterCommandFactory.ChatterCommand target; 

    private Stage stage;
    private Cutscene cutscene;
    // The name of the script running now, which Skip reads.
    private string running;

    void Awake()
    {
        instance = this;
        stage = GetComponent<Stage>();
    }

    void Start()
    {
        // The outermost RectTransform's scale converts screen pixels into the stage's local units.
        Vector2 scale = GetComponentInParents<RectTransform>(gameObject).localScale;
        // Takes the smaller of a height fit (two thirds of the screen) and a width fit (numSlots
        // slots side by side); e.g. a 1920x1080 screen, scale 1 and 5 slots gives
        // min(720/2100≈0.34, 1920/300/5=1.28) = 0.34.
        stage.puppetScale = Mathf.Min(Screen.height*2.0f/3 / scale.y / slotHeight, Screen.width / scale.x / slotWidth / stage.numSlots);
        stage.Resize();

        chatTitle.text = string.Empty;
        chatMessage.text = string.Empty;

        // Load puppets
        var puppetsJson = JSONNode.Parse(puppets.text) as JSONObject;

        // The root of the asset must be a JSON object for the cast to succeed.
        foreach (var key in puppetsJson)
            actors.Add(key.Key, key.Value.ToString());

        // Load cutscenes
        var cutscenesJson = JSONNode.Parse(cutscenes.text) as JSONObject;

        foreach (var key in cutscenesJson)
            scenes.Add(key.Key, key.Value.ToString());

        // Initialize and register commands
        cutscene = new Cutscene(stage, actors);
        // The manager reference lets chatter commands reach this component, whose OnClick forwards
        // clicks to target.
        cutscene.commandFactories.Add("chatter", new ChatterCommandFactory()
        {
            chatTitle = chatTitle,
            chatMessage = chatMessage,
            manager = this
        });
        cutscene.commandFactories.Add("duel", new DuelCommandFactory());
        cutscene.commandFactories.Add("sound", new SoundCommandFactory());
        cutscene.commandFactories.Add("load", new LoadSceneCommandFactory());
        cutscene.commandFactories.Add("fadeIn", new FadeCommandFactory(true));
        cutscene.commandFactories.Add("fadeBack", new FadeCommandFactory(false));
        cutscene.commandFactories.Add("money", new MoneyCommandFactory() {
            goldPrefab = goldPrefab
        });
        cutscene.commandFactories.Add("cutscene", new CutsceneCommandFactory());
        // The indexer replaces any "move" factory already in the map, where Add would throw on the
        // duplicate key.
        cutscene.commandFactories["move"] = new SlideCommandFactory();
        cutscene.commandFactories.Add("background", new BackgroundCommandFactory()
        {
            background = background
        });

        if (SceneManager.GetActiveScene().name == "00CS")
            RunCutscene(PlayerManager.cutscene, delegate {});
    }

    void Update()
    {
        // Ensure the timescale is back to 1 when in cutscenes.
        // DiceManager.instance.timeScale is only relevant for battle
        Time.timeScale = 1;
    }

    /// <summary>
    /// An unknown name falls back to the "Default" script, which must exist; in "00CS" the caller's
    /// callback is also replaced so the fallback ends by loading the city level.
    /// </summary>
    public void RunCutscene(string name, System.Action callback)
    {
        if (!scenes.ContainsKey(name))
        {
            Debug.LogError("Cutscene '" + name + "' not found");
			if (SceneManager.GetActiveScene().name == "00CS") {
				callback = delegate {
					LevelManager.Instance.LoadLevel("02a_City");
				};
			}
            cutscene.Start(cutscene.ReadScript(scenes[running = "Default"]), callback);
            return;
        }

        cutscene.Start(cutscene.ReadScript(scenes[running = name]), callback);
    }

    public void OnClick()
    {
        if (target != null)
            target.OnClick();
    }

    /// <summary>
    /// The script is reparsed only to reach its final command, which then runs with an empty
    /// callback, not the callback passed to RunCutscene.
    /// </summary>
    public void Skip()
    {
        var script = cutscene.ReadScript(scenes[running]);
        cutscene.Stop();
        script[script.Count - 1].Act(cutscene, delegate {});
    }

    public void ClearPuppets()
    {
        cutscene.stage.ClearPuppets();
    }

    /// <summary>
    /// Walks from startObject up to the root, overwriting found at each match, so the highest
    /// matching ancestor wins; returns null if none has T.
    /// </summary>
    public static T GetComponentInParents<T>(GameObject startObject) where T : Component
    {
        T found = null;
        for (Transform t = startObject.transform; t; t = t.parent)
        {
            found = t.GetComponent<T>() ?? found;
        }
        return found;
    }
}
