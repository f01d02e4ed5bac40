// The host's game (Unity's player does this part): starts the engine on the title scene, turns typed
// commands into the mouse and keyboard input the scripts read, and describes what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Babble;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
    // Game time run after each command, so what it started shows.
    public const float settleSeconds = 1;

    public static void Start(string prefsPath, bool bonus)
    {
        Engine.Reset();
        ResetStatics();
        Engine.prefsPath = prefsPath;
        Engine.SetScreen(1600, 900);
        Prefabs.Register();
        Scenes.Register(bonus);
        Engine.LoadScene("00a_Splash");
        Engine.Step(settleSeconds);
    }

    static Dictionary<FieldInfo, object> startValues;

    /// <summary>
    /// The scripts' static fields back to the values the first Start found, their collections
    /// emptied, as in a new run of the game.
    /// </summary>
    static void ResetStatics()
    {
        bool first = startValues == null;
        if (first) startValues = new Dictionary<FieldInfo, object>();
        foreach (Type type in typeof(PlayerManager).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters || type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) continue;
            if (first) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsLiteral) continue;
                if (!field.IsInitOnly)
                {
                    if (first) startValues[field] = field.GetValue(null);
                    else field.SetValue(null, startValues[field]);
                }
                object value = field.GetValue(null);
                if (value is System.Collections.IDictionary map) map.Clear();
                else if (value is System.Collections.IList list && !list.IsFixedSize) list.Clear();
            }
        }
    }

    /// <summary>
    /// Runs one command and returns the screen: show, click NAME, drag FROM TO, key escape,
    /// wait SECONDS, set NAME VALUE. A NAME is a button's or object's name, a die's name, player.N or
    /// opponent.N, or a screen point x,y; NAME#2 is the second of that name.
    /// </summary>
    public static string Do(string command)
    {
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return Show();
        string rest = string.Join(" ", words.Skip(1));
        string error = null;
        switch (words[0].ToLowerInvariant())
        {
            case "show":
                return Show();
            case "click":
                if (Locate(rest, out Spot spot)) Click(spot);
                else error = "nothing named " + rest;
                break;
            case "drag":
                error = "drag needs two names here: " + rest;
                for (int i = 2; i < words.Length; i++)
                {
                    if (Locate(string.Join(" ", words.Skip(1).Take(i - 1)), out Spot from) && Locate(string.Join(" ", words.Skip(i)), out Spot to))
                    {
                        Drag(from, to);
                        error = null;
                        break;
                    }
                }
                break;
            case "key":
                if (rest.ToLowerInvariant() != "escape") { error = "only escape is a key"; break; }
                Engine.PressKey(KeyCode.Escape);
                Engine.Step();
                break;
            case "wait":
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Engine.Step(seconds);
                else error = "wait needs seconds";
                break;
            case "set":
                string name = string.Join(" ", words.Skip(1).Take(words.Length - 2));
                var slider = Active().Select(go => go.GetComponent<Slider>()).FirstOrDefault(s => s != null && Clean(s.name) == name);
                if (slider != null && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) slider.value = value;
                else error = "set needs a slider's name and a value";
                break;
            default:
                error = "commands: show, click NAME, drag FROM TO, key escape, wait SECONDS, set SLIDER VALUE";
                break;
        }
        if (error == null) Engine.Step(settleSeconds);
        return (error == null ? "" : "? " + error + "\n") + Show();
    }

    /// <summary>
    /// Where the pointer goes: a UI element (ui set) or a screen point over the world.
    /// </summary>
    struct Spot
    {
        public GameObject ui;
        public Vector3 at;
        public bool point;
    }

    static bool Locate(string name, out Spot spot)
    {
        spot = default;
        string[] xy = name.Split(',');
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
        {
            spot = new Spot { at = new Vector3(x, y), point = true };
            return true;
        }
        GameObject go = Find(name);
        if (go == null) return false;
        if (go.transform is RectTransform) spot = new Spot { ui = go, at = go.transform.position };
        else spot = new Spot { at = Camera.main.WorldToScreenPoint(go.transform.position) };
        return true;
    }

    // A UI press and release on the element, or on the world point with no UI under the pointer.
    static void Click(Spot spot)
    {
        Engine.pointerUI = spot.ui;
        Engine.mousePosition = spot.at;
        Engine.mouseButton = true;
        Engine.Step();
        Engine.mouseButton = false;
        Engine.Step();
    }

    // Pressed on from, moved a frame at a time as a hand moves, released on to.
    static void Drag(Spot from, Spot to)
    {
        const int moves = 10;
        Engine.pointerUI = from.ui;
        Engine.mousePosition = from.at;
        Engine.mouseButton = true;
        Engine.Step();
        for (int i = 0; i < moves; i++)
        {
            // The first move stays on from, a pixel aside; the pointer is on to's UI (if any) at the end.
            Engine.mousePosition = Vector3.Lerp(from.at + Vector3.right, to.at, i / (moves - 1f));
            if (i == moves - 1 && !to.point) Engine.pointerUI = to.ui;
            Engine.Step();
        }
        Engine.mouseButton = false;
        Engine.Step();
    }

    /// <summary>
    /// The active objects of the scene in hierarchy order.
    /// </summary>
    public static IEnumerable<GameObject> Active()
    {
        var stack = new Stack<Transform>(Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            if (!t || !t.gameObject.activeInHierarchy) continue;
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    static string Clean(string name) => name.Replace("(Clone)", "").Trim();

    /// <summary>
    /// The names given to each button (or die) of a list, with #2, #3... on repeats.
    /// </summary>
    static List<(string name, T item)> Named<T>(IEnumerable<(string name, T item)> items)
    {
        var seen = new Dictionary<string, int>();
        var named = new List<(string, T)>();
        foreach (var (name, item) in items)
        {
            seen[name] = seen.TryGetValue(name, out int n) ? n + 1 : 1;
            named.Add((seen[name] == 1 ? name : name + "#" + seen[name], item));
        }
        return named;
    }

    static List<(string name, Button item)> Buttons() =>
        Named(Active().Select(go => go.GetComponent<Button>()).Where(b => b != null).Select(b => (Clean(b.name), b)));

    /// <summary>
    /// The dice on show: each side's dice as player.N, opponent.N (player2.N when picking for local
    /// versus), then the others by their die's name.
    /// </summary>
    static List<(string name, DieState item)> Dice()
    {
        var sides = new List<(string, DieState[])>();
        if (Object.FindObjectOfType<PhaseManager>() != null && PhaseManager.player?.states != null)
        {
            sides.Add(("player", PhaseManager.player.states));
            sides.Add(("opponent", PhaseManager.opponent.states));
        }
        var inventory = Object.FindObjectOfType<InventoryManager>();
        if (inventory != null && Make.Get(inventory, "player") is Player owner && owner.states != null) sides.Add(("player", owner.states));
        if (Object.FindObjectOfType<LocalDieSelectionManager>() != null && PhaseManager.localP1?.states != null)
        {
            sides.Add(("player", PhaseManager.localP1.states));
            sides.Add(("player2", PhaseManager.localP2.states));
        }
        var dice = new List<(string, DieState)>();
        foreach (var (side, states) in sides)
            for (int i = 0; i < states.Length; i++)
                if (states[i]) dice.Add((side + "." + i, states[i]));
        var others = Active().Select(go => go.GetComponent<DieState>())
            .Where(d => d != null && d.gameObject.layer != 2 && !dice.Any(s => s.Item2 == d))
            .Select(d => (d.die != null ? d.die.name : Clean(d.name), d));
        return dice.Concat(Named(others)).ToList();
    }

    /// <summary>
    /// A button, then a die, then any active object, by name.
    /// </summary>
    public static GameObject Find(string name)
    {
        var button = Buttons().FirstOrDefault(b => b.name == name).item;
        if (button != null) return button.gameObject;
        var die = Dice().FirstOrDefault(d => d.name == name).item;
        if (die != null) return die.gameObject;
        return Active().FirstOrDefault(go => Clean(go.name) == name);
    }

    public static DieState FindDie(string name) => Dice().FirstOrDefault(d => d.name == name).item;

    public static string Show()
    {
        var s = new StringBuilder();
        s.Append("== ").Append(SceneManager.GetActiveScene().name).Append(" ==  gold ").Append(PlayerManager.gold);
        var music = MusicManager.Instance != null ? MusicManager.Instance.GetComponent<AudioSource>() : null;
        s.Append("  music ").Append(music != null && music.isPlaying && music.clip != null ? music.clip.name : "off");
        if (SettingsManager.instance != null && SettingsManager.instance.felt != null)
        {
            Color felt = SettingsManager.instance.felt.color;
            s.AppendFormat(CultureInfo.InvariantCulture, "  felt ({0:0.00}, {1:0.00}, {2:0.00})", felt.r, felt.g, felt.b);
        }
        bool duel = Object.FindObjectOfType<PhaseManager>() != null && PhaseManager.player?.states != null;
        if (duel)
            s.Append("  ").Append(PhaseManager.phase).Append(PhaseManager.currentTurn == null ? "" : PhaseManager.currentTurn == PhaseManager.player ? ", player's turn" : ", opponent's turn");
        if (Time.timeScale == 0) s.Append("  PAUSED");
        s.AppendLine();

        // Texts on screen, a line for each element under a canvas that holds them.
        foreach (var group in Active().Where(go => Shown(go) != null && go.GetComponentInParent<Button>() == null && OnScreen(go.transform.position))
            .GroupBy(go => Group(go.transform)))
            s.Append("  ").Append(Clean(group.Key.name)).Append(": ").AppendLine(string.Join(" | ", group.Select(Shown)));

        var buttons = Buttons();
        if (buttons.Count > 0)
            s.Append("  buttons: ").AppendLine(string.Join(", ", buttons.Select(b => b.name + Label(b.item.gameObject) + (b.item.interactable ? "" : " (off)"))));
        var sliders = Active().Select(go => go.GetComponent<Slider>()).Where(x => x != null).ToList();
        if (sliders.Count > 0)
            s.Append("  sliders: ").AppendLine(string.Join(", ", sliders.Select(x => Clean(x.name) + " " + x.value.ToString("0.00", CultureInfo.InvariantCulture))));
        foreach (var panel in Active().Select(go => go.GetComponent<DraggablePanel>()).Where(p => p != null))
            s.Append("  panel ").Append(Clean(panel.name)).Append(" at x ").AppendLine(panel.transform.localPosition.x.ToString("0", CultureInfo.InvariantCulture));
        var puppets = Active().Select(go => go.GetComponent<Puppet>()).Where(p => p != null).ToList();
        if (puppets.Count > 0)
            s.Append("  puppets: ").AppendLine(string.Join(", ", puppets.Select(p => p.name + " at " + p.position + (p.GetComponent<Image>().color.r < 1 ? " (faded)" : ""))));
        foreach (var die in Active().Select(go => go.GetComponent<DieState>()).Where(d => d != null && d.gameObject.layer == 2 && d.die != null))
            s.Append("  enlarged ").Append(die.die.name).AppendLine(Describe(die, true));
        foreach (var (name, die) in Dice())
            s.Append("  ").Append(name).Append(name.Contains('.') ? " " + die.die.name : "").AppendLine(Describe(die, duel));
        return s.ToString();
    }

    static bool OnScreen(Vector3 p) => p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;

    // The element right under a root canvas that holds t (or t's root).
    static GameObject Group(Transform t)
    {
        while (t.parent != null && t.parent.parent != null) t = t.parent;
        return t.gameObject;
    }

    // A UI text, or the effect an icon shows.
    static string Shown(GameObject go)
    {
        var text = go.GetComponent<TextMeshProUGUI>();
        if (text != null) return text.text != "" ? text.text : null;
        var image = go.GetComponent<Image>();
        return image != null && image.sprite != null && DiceEffectsManager.effectIconSpritesDictionary.ContainsValue(image.sprite) ? image.sprite.name : null;
    }

    // A button's own texts and icons left to right, e.g. a cost, or a face's damage, armour and effect.
    static string Label(GameObject button)
    {
        var shown = button.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.gameObject)
            .Where(go => Shown(go) != null).OrderBy(go => go.transform.position.x).ThenByDescending(go => go.transform.position.y).Select(Shown).ToArray();
        return shown.Length == 0 ? "" : " [" + string.Join(" ", shown) + "]";
    }

    static string Describe(DieState die, bool duel)
    {
        if (die.die == null)
        {
            var count = die.GetComponentInChildren<TextMeshPro>();
            return " set" + (count != null ? " (" + count.text + ")" : "");
        }
        var s = new StringBuilder();
        bool child(string name) => Enumerable.Range(0, die.transform.childCount).Any(i => Clean(die.transform.GetChild(i).name) == name);
        if (!duel)
        {
            s.Append(" (").Append(die.die.set.name).Append(", cost ").Append(die.die.cost).Append(')');
            if (child("Equipped")) s.Append(" equipped");
            if (child("Sold Out")) s.Append(" sold out");
            return s.ToString();
        }
        Face face = die.currentFace;
        s.Append(": ").Append(face.damage).Append(" dmg ").Append(face.armor).Append(" armour, ")
            .Append(face.healthObject.GetComponent<TextMeshPro>().text).Append(" hp");
        if (face.effect != "none") s.Append(", ").Append(face.effect).Append(face.effectUsed ? " (used)" : "");
        foreach (var effect in die.effects) s.Append(", ").Append(effect.effect.GetType().Name.ToLowerInvariant()).Append(' ').Append(effect.turns);
        if (child("Dead Die")) s.Append(", dead");
        var roll = die.GetComponent<Rollable>();
        if (roll != null && roll.isRolling) s.Append(", rolling");
        if (SelectionManager.selectedDice.ContainsKey(die)) s.Append(", selected");
        if (SelectionManager.actionWheelTarget == die) s.Append(", wheel");
        return s.ToString();
    }
}
