// Shared set-up for the tests: a fresh game on a temp prefs file, the engine's error log captured,
// and quick ways into the scenes and a duel.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    readonly TextWriter stderr = Console.Error;
    protected readonly StringWriter log = new StringWriter();
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    protected GameTest()
    {
        Console.SetError(log);
        UnityEngine.Random.InitState(1);
    }

    public virtual void Dispose()
    {
        Console.SetError(stderr);
        File.Delete(prefs);
        var errors = log.ToString().Split('\n').Where(l => l.StartsWith("Error:") || l.StartsWith("Exception:")).ToArray();
        Assert.True(errors.Length == 0, "the engine logged:\n" + log);
    }

    protected static string Scene => SceneManager.GetActiveScene().name;

    // A host command, failing when the host finds nothing to do it on.
    protected static string Do(string command)
    {
        string screen = Game.Do(command);
        Assert.False(screen.StartsWith("?"), command + "\n" + screen);
        return screen;
    }

    protected static GameObject Find(string name) => Game.Find(name);
    protected static bool Active(string name) => Game.Find(name) != null;

    // The game on this test's prefs file; a returning player goes straight to the city.
    protected void Start(bool returning = false, bool bonus = false)
    {
        Game.Start(prefs, bonus);
        if (returning) PlayerManager.cutscene = "Chapter2";
    }

    protected void City(bool bonus = false)
    {
        Start(true, bonus);
        Do("click Continue");
        Assert.Equal("02a_City", Scene);
    }

    // Steps frames until the condition holds, failing after the given game seconds.
    protected static void Until(Func<bool> done, float seconds = 30, string what = "condition")
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i * Engine.frameTime < seconds, "timed out waiting for " + what + "\n" + Game.Show());
            Engine.Step();
        }
    }

    protected static bool Attacking(Player side) => PhaseManager.phase == PhaseManager.Phase.ATTACKING && PhaseManager.currentTurn == side
        && PhaseManager.instance.passTurnButton.activeSelf && PhaseManager.instance.passTurnButton.GetComponent<Button>().interactable;

    /// <summary>
    /// A local versus duel (no computer) up to the first side's attack phase, the reroll skipped.
    /// Both sides have the dice of the story's second opponent, whose faces carry every effect:
    /// 0 Ranger Helmet (snipe on face 0), 1 Sorcerer Torso (heal 0, freeze 5), 2 Ranger Boots
    /// (wave 0), 3 Sorcerer Shield (swap 0), 4 Sorcerer Sword (magic missile 0, lock 4).
    /// </summary>
    protected void LocalDuel()
    {
        City();
        LocalReroll();
        Do("click Finish Rolling");
        Until(() => Attacking(PhaseManager.currentTurn), what: "the attack phase");
    }

    // From the city, a local versus duel up to the reroll after the opening roll.
    protected static void LocalReroll()
    {
        Die[] dice = Resources.Load<Opponent>("Opponents/Victor").dice;
        PhaseManager.localP1 = new Player { dice = dice };
        PhaseManager.localP2 = new Player { dice = dice };
        PhaseManager.opponentName = "Second player";
        PhaseManager.victoryCutscene = null;
        LevelManager.Instance.LoadLevel("03a_Dueling");
        Until(() => PhaseManager.phase == PhaseManager.Phase.MULLIGAN && Active("Finish Rolling"), what: "the reroll");
    }

    protected static Player Own => PhaseManager.currentTurn;
    protected static Player Enemy => PhaseManager.currentTurn == PhaseManager.player ? PhaseManager.opponent : PhaseManager.player;

    // Turns a die to a face at once, as a settled roll leaves it.
    protected static void Face(DieState die, int face)
    {
        die.face = face;
        die.transform.rotation = DiceManager.dieFaceRotations[6][face];
    }

    protected static string Name(DieState die)
    {
        int i = Array.IndexOf(PhaseManager.player.states, die);
        return i >= 0 ? "player." + i : "opponent." + Array.IndexOf(PhaseManager.opponent.states, die);
    }

    protected static string Text(string name) => Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;
    protected static string Background() => Find("Background").GetComponent<Image>().sprite?.name;

    protected static string Music()
    {
        var source = MusicManager.Instance.GetComponent<AudioSource>();
        return source.isPlaying && source.clip != null ? source.clip.name : "off";
    }

    // Local versus: the side on turn passes and the other's attack phase comes.
    protected static void PassTurn()
    {
        Player next = Enemy;
        Do("click Pass");
        Until(() => Attacking(next), what: "the next turn");
    }

    /// <summary>
    /// Plays a duel against the computer until it ends (or the player's turns run out): the player
    /// rerolls its first die when it may, attacks by the best trade and passes; tutorial lines are
    /// read (into seen) and clicked on. Gives the attack phases each side had, and how many of the
    /// computer's had an attack or an effect.
    /// </summary>
    protected static (int player, int opponent, int acted) PlayOut(int playerTurns = 1000, System.Collections.Generic.List<string> seen = null)
    {
        int mine = 0, theirs = 0, acts = 0;
        bool counted = false, attacked = false;
        Player last = null;
        Logic trade = OpponentsManager.logicDictionary["Attack Best Trade"];
        bool Next()
        {
            if (PhaseManager.phase == PhaseManager.Phase.ATTACKING && PhaseManager.currentTurn != last)
            {
                last = PhaseManager.currentTurn;
                if (last == PhaseManager.player) mine++; else theirs++;
                counted = false;
            }
            if (!counted && last == PhaseManager.opponent && (PhaseManager.attackUsed || PhaseManager.effectUsed))
            {
                counted = true;
                acts++;
            }
            return PhaseManager.phase == PhaseManager.Phase.ENDED || PhaseManager.instance.cm.activeSelf || Attacking(PhaseManager.player)
                && !PhaseManager.player.states.Any(d => d.GetComponent<Attack>() != null) || PhaseManager.phase == PhaseManager.Phase.MULLIGAN
                && PhaseManager.currentTurn == PhaseManager.player && Active("Finish Rolling");
        }
        while (PhaseManager.phase != PhaseManager.Phase.ENDED)
        {
            Until(Next, 120, "the player's move");
            if (PhaseManager.phase == PhaseManager.Phase.ENDED || mine > playerTurns) break;
            if (PhaseManager.instance.cm.activeSelf)
            {
                Engine.Step(1);
                seen?.Add(Text("Line"));
                Do("click Chat");
            }
            else if (PhaseManager.phase == PhaseManager.Phase.MULLIGAN)
            {
                Do("click player.0");
                Do("click Finish Rolling");
            }
            else if (!attacked && trade.CheckValid())
            {
                attacked = true;
                trade.Act(() => { });
                Engine.Step();
            }
            else
            {
                attacked = false;
                Do("click Pass");
            }
        }
        return (mine, theirs, acts);
    }

    // Frames until no attack is under way and the pass-turn button is back on (attacks, turning a die
    // and a wave turn it off).
    protected static void Settle(float seconds = 10) =>
        Until(() => PhaseManager.phase == PhaseManager.Phase.ENDED || PhaseManager.instance.passTurnButton.GetComponent<Button>().interactable
            && !Own.states.Concat(Enemy.states).Any(d => d.GetComponent<Attack>() != null), seconds, "the act to finish");
}
