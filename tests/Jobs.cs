// One short test a job (../shared/jobs.md), through the scenes as the host builds them.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs one short check per job by driving the host with commands ("click", "drag", "set", "key",
/// "wait") through the GameTest helpers, then reading scene names, music, static manager fields and
/// on-screen text. Each test begins on its own fresh prefs file. Several tests call Start or City a
/// second time, which starts the game again on that same file, so the second half reads whatever
/// the first half saved. Duel tests reach the attack phase with LocalDuel, where both sides hold
/// the same dice, then turn faces directly with Face so damage and armour are fixed rather than
/// rolled.
/// </summary>
public class Jobs : GameTest
{
    [Fact]
    public void J01_TitleLeadsANewPlayerToTheOpeningAndAReturningOneToTheCity()
    {
        Start();
        Assert.Equal("00a_Splash", Music());
        Assert.False(Active("Loading"));   // the preload finished, the bar gone
        Do("click Continue");
        Assert.Equal("00CS", Scene);
        Assert.Equal("Opening", PlayerManager.cutscene);

        // Marks the player as returning before the second Start, so this Continue must go to the
        // city instead of the opening.
        PlayerManager.cutscene = "Chapter2";
        Start();
        Do("click Continue");
        Assert.Equal("02a_City", Scene);
        Assert.Equal("02a_City", Music());
    }

    [Fact]
    public void J02_OpeningCutscenePlaysByClicksAndLeadsToItsDuel()
    {
        Start();
        Do("click Continue");
        // The opening's first line is spoken by "You" over the Road background; after the wait, a
        // click moves on to the Gate line.
        Assert.Equal("You", Text("Speaker"));
        Assert.Equal("Road", Background());
        Do("wait 2");
        Do("click Chat");
        Assert.Equal("Gate", Background());
        Assert.Contains("Hero at 2 (faded), NewMexicoDeath at 5", Game.Show());
        // Clicks through the rest of the script, bounded at ten so a cutscene that never leaves
        // fails on the asserts below instead of looping.
        for (int i = 0; i < 10 && Scene == "00CS"; i++) Do("click Chat");
        // Playing the whole script out gives 15 gold and sets up the duel against NewMexicoDeath,
        // with Opening-Won to follow a victory.
        Assert.Equal(15, PlayerManager.gold);
        Assert.Equal("03a_Dueling", Scene);
        Assert.Equal("NewMexicoDeath", PhaseManager.computer.name);
        Assert.Equal("Opening-Won", PhaseManager.victoryCutscene);

        // Skip runs only the script's last command: the duel, without the gold.
        Start();
        // Read after the restart, so the check is that Skip adds nothing to whatever the save
        // holds.
        int gold = PlayerManager.gold;
        Do("click Continue");
        Do("click Skip");
        Assert.Equal("03a_Dueling", Scene);
        Assert.Equal("NewMexicoDeath", PhaseManager.computer.name);
        Assert.Equal(gold, PlayerManager.gold);
    }

    /// <summary>
    /// Each row pairs a city button with the scene it must load.
    /// </summary>
    [Theory]
    [InlineData("Story", "00CS")]
    [InlineData("Practice", "03a_Dueling")]
    [InlineData("Local", "03b_LocalDiceSelect")]
    [InlineData("Inventory", "02b_Inventory")]
    [InlineData("Shop", "02c_Shop")]
    public void J03_CityButtonsLeadToTheirScenes(string button, string scene)
    {
        City();
        Do("click " + button);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void J03_CityPanelDragsWithinItsWidthAndButtonsSound()
    {
        City();
        Do("drag City 600,450");
        Assert.Equal(-200, Find("City").transform.localPosition.x, 1);
        // This drag reaches further than the panel may go, so x stops at the limit instead of
        // following the pointer.
        Do("drag City 1500,450");
        Assert.Equal(400, Find("City").transform.localPosition.x, 1);   // half of 2400 less the screen's 1600
        Do("click Options");
        // Any button would do; Options is clicked only to hear the UISoundManager play its accept
        // clip.
        AudioSource click = Object.FindObjectOfType<UISoundManager>().GetComponent<AudioSource>();
        Assert.True(click.isPlaying);
        Assert.Equal("accept", click.clip.name);
    }

    [Fact]
    public void J04_StoryDuelAgainstTheComputerEndsInItsCutscene()
    {
        City();
        Do("click Story");
        Do("click Skip");
        Assert.Equal("Victor", PhaseManager.computer.name);
        var turns = PlayOut();
        Assert.NotNull(PhaseManager.firstTurn);
        // Attack phases alternate, so the two counts differ by at most one; at least one computer
        // turn must have attacked or used an effect, so a computer that only passes fails.
        Assert.True(turns.player > 1 && System.Math.Abs(turns.player - turns.opponent) <= 1 && turns.acted > 0, turns.ToString());
        bool won = Active("Victory");
        // Exactly one of the two end banners shows.
        Assert.NotEqual(won, Active("Defeat"));
        Do("click " + (won ? "Victory" : "Defeat"));
        Assert.Equal("00CS", Scene);
        // The result picks the next cutscene: Chapter2-Won after a win, Chapter2-Lost after a
        // loss.
        Assert.Equal(won ? "Chapter2-Won" : "Chapter2-Lost", PlayerManager.cutscene);
    }

    [Fact]
    public void J05_AttackByDragOrByWheelHitsBothWaysBreaksFacesAndKills()
    {
        LocalDuel();
        // With Victor's dice on both sides, index 4 is the Sorcerer Sword and index 0 the Ranger
        // Helmet.
        DieState sword = Own.states[4], helmet = Enemy.states[0];
        Face(sword, 3);    // 3 damage, 3 armour
        Face(helmet, 3);   // 3 damage, 1 armour
        int points = Own.points;
        // Names come from Name, such as "player.4", so the drag runs from the attacker to the
        // target.
        Do("drag " + Name(sword) + " " + Name(helmet));
        Settle();
        Assert.Equal(0, helmet.currentFace.armor);   // broken, 3 hits against 1 armour: no overflow
        Assert.Equal(3, helmet.health);
        Assert.Equal(0, sword.currentFace.armor);    // struck back for 3
        Assert.DoesNotContain(helmet.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("Target"));   // the drag's marks go
        Engine.Step(3);
        Assert.Equal(points + 1, Own.points);        // a point for the face broken

        // Two passes give the turn back to the same side, so sword and helmet keep their roles.
        PassTurn();
        PassTurn();
        Face(sword, 2);    // 4 damage, 1 armour
        Face(helmet, 3);   // broken above
        // This attack goes through the action wheel: select the die, choose Attack, then the
        // target.
        Do("click " + Name(sword));
        Do("click Attack");
        Do("click " + Name(helmet));
        Settle();
        Assert.True(helmet.health <= 0);             // a broken face takes the hit on health: 3 less 4
        Assert.Equal(1, sword.currentFace.armor);    // a broken face strikes back with nothing
        Assert.True(helmet.GetComponent<BoxCollider>().isTrigger);   // dead
    }

    [Fact]
    public void J06_HealFromTheActionWheelRestoresArmourForItsCost()
    {
        LocalDuel();
        // Both dice belong to the side on turn: the Sorcerer Torso and the Sorcerer Shield.
        DieState torso = Own.states[1], shield = Own.states[3];
        Face(torso, 0);    // heal
        Face(shield, 1);   // 4 armour
        // Armour set below the face's 4 so the heal has room: 1 plus 2 gives the asserted 3, and 5
        // points less a cost of 3 leave 2.
        shield.currentFace.armor = 1;
        Own.points = 5;
        Engine.Step(0.1f);
        Do("click " + Name(torso));
        Do("click Targeted Effect");
        Do("click " + Name(shield));
        Assert.Equal(3, shield.currentFace.armor);
        Assert.Equal(2, Own.points);
        Assert.True(torso.currentFace.effectUsed);
    }

    [Fact]
    public void J07_FlipPickFaceInspectPassAndForfeit()
    {
        LocalDuel();
        DieState die = Own.states[2];
        // Face 1 of the Ranger Boots, away from the wave on face 0.
        Face(die, 1);
        Own.points = 5;
        Do("click " + Name(die));
        // Flip here costs one point, 5 to 4, and turns face 1 to face 4.
        Do("click Flip");
        Assert.Equal(4, die.face);
        Assert.Equal(4, Own.points);

        Do("click " + Name(die));
        // Pick Face costs two, 4 to 2; the game second after the click lets the chosen face 0
        // settle before it is read.
        Do("click Pick Face");
        Do("click Face");   // the first face in the selector
        Engine.Step(1);
        Assert.Equal(0, die.face);
        Assert.Equal(2, Own.points);

        Do("click " + Name(die));
        Do("click Inspect");
        // Inspect dims the screen with Blackout and puts a Tooltip on the die; clicking the
        // Blackout closes the view.
        Assert.True(Active("Blackout") && die.GetComponent<Tooltip>() != null);
        Do("click Blackout");
        Assert.False(Active("Blackout"));

        // Kept to prove the turn changed hands.
        Player before = Own;
        PassTurn();
        Assert.NotSame(before, Own);

        // Escape opens the pause menu holding Forfeit; forfeiting ends the duel with the Defeat
        // banner.
        Do("key escape");
        Do("click Forfeit");
        Assert.Equal(PhaseManager.Phase.ENDED, PhaseManager.phase);
        Assert.True(Active("Defeat"));
    }

    [Fact]
    public void J08_LocalVersusPicksDiceForBothPlayersAndNamesTheWinner()
    {
        // The bonus game is needed for the Win button clicked near the end, as in J16.
        City(bonus: true);
        PlayerManager.inventory = PlayerManager.inventory.Append(Resources.Load<Die>("Dice/Ranger/Ranger Helmet")).ToArray();
        Do("click Local");
        Do("click Ranger Helmet");
        Do("click Equip");
        Do("click Close");
        // Equip places the helmet in slot 0 of the first player's dice.
        Assert.Equal("Ranger Helmet", PhaseManager.localP1.dice[0].name);
        Do("click Confirm");
        Assert.Equal("Select Second Player's Dice", Text("Turn"));
        // Back returns from the second player's choice to the first.
        Do("click Back");
        Assert.Equal("Select First Player's Dice", Text("Turn"));
        Do("click Confirm");
        // Dropped on slot 2, the helmet still lands in slot 0, its own slot.
        Do("drag Ranger Helmet player2.2");
        Assert.Equal("Ranger Helmet", PhaseManager.localP2.dice[0].name);
        Do("click Confirm");
        Assert.Equal("03a_Dueling", Scene);
        // Local versus has no computer side.
        Assert.Null(PhaseManager.computer);
        Assert.Equal("Ranger Helmet", PhaseManager.player.states[0].die.name);
        Assert.Equal("Ranger Helmet", PhaseManager.opponent.states[0].die.name);
        Do("click Win");
        // Win credits the first player.
        Assert.Equal("First Player Won!", Find("Game Over").GetComponentInChildren<TextMeshProUGUI>().text);
        Do("click Game Over");
        Assert.Equal("02a_City", Scene);
    }

    [Fact]
    public void J09_PracticeDuelIsAgainstThePracticeDummyAndReturnsToTheCity()
    {
        City();
        Do("click Practice");
        Assert.Equal("Practice Dummy", PhaseManager.computer.name);
        // Practice has no victory cutscene, and its Defeat banner leads back to the city.
        Assert.Null(PhaseManager.victoryCutscene);
        Do("key escape");
        Do("click Forfeit");
        Do("click Defeat");
        Assert.Equal("02a_City", Scene);
    }

    [Fact]
    public void J10_InventoryEquipsByButtonDragOrSet()
    {
        City();
        // Dice are looked up by name with DiceManager.Get and appended after the starting ones.
        PlayerManager.inventory = PlayerManager.inventory.Concat(new[] { "Ranger Helmet", "Ranger Sword" }.Select(DiceManager.Get)).ToArray();
        Do("click Inventory");
        Do("click Ranger Helmet");
        // The enlarged copy's DieState is kept to check its rotation after the drag.
        DieState shown = Find("Blackout").GetComponent<ObjectRotator>().target;   // the enlarged copy
        Do("drag Blackout 800,700");
        Do("wait 2");
        Assert.True(Quaternion.Angle(shown.transform.rotation, Quaternion.identity) > 45);   // turned from where it opened
        Assert.Equal(0, Quaternion.Angle(shown.transform.rotation, DiceManager.dieFaceRotations[6][shown.face]), 1);   // and settled on a face
        Do("click Equip");
        Do("click Close");
        Assert.Equal("Ranger Helmet", PlayerManager.player.dice[0].name);
        Do("drag Ranger Sword player.2");   // onto any slot: it goes to its own
        Assert.Equal("Ranger Sword", PlayerManager.player.dice[4].name);
        // Dragging the Knight Glyph equips a whole set: every slot's die name then starts with
        // Knight.
        Do("drag Knight Glyph");
        Assert.All(PlayerManager.player.dice, d => Assert.StartsWith("Knight", d.name));
    }

    [Fact]
    public void J11_ShopSellsWhatIsAffordableOnce()
    {
        City();
        Do("click Shop");
        Do("click Ranger Helmet");
        // From 10 gold, the helmet's cost of 5 leaves 5; index 5 is the first slot after the five
        // starting dice.
        Do("click Buy");
        Assert.Equal(5, PlayerManager.gold);
        Assert.Equal("Ranger Helmet", PlayerManager.inventory[5].name);
        // One sale disables Buy, and the shop then lists the helmet as sold out.
        Assert.False(Find("Buy").GetComponent<Button>().interactable);
        Do("click Close");
        Assert.Contains("Ranger Helmet (Ranger, cost 5) sold out", Game.Show());
    }

    [Fact]
    public void J12_OptionsSetFeltAndVolumesAndResetData()
    {
        City();
        Do("click Options");
        Do("click Felt 2");
        Do("set Music Volume 0.25");
        Do("set Sound Volume 0");
        AudioMixer mixer = SettingsManager.instance.mixer;
        mixer.GetFloat("musicVol", out float music);
        mixer.GetFloat("soundVol", out float sound);
        // The two slider values must reach the mixer as exactly these levels.
        Assert.Equal((-40f, -80f), (music, sound));
        Assert.Equal(new Color(0.2f, 0.25f, 0.4f), SettingsManager.instance.felt.color);

        // A second City starts the game again on the same prefs, so slider and felt must come from
        // the saved settings.
        City();
        Do("click Options");
        Assert.Equal(0.25f, Find("Music Volume").GetComponent<Slider>().value);
        Assert.Equal(new Color(0.2f, 0.25f, 0.4f), SettingsManager.instance.felt.color);
        PlayerManager.gold = 50;
        // Reset Data goes back to the splash with 10 gold and the tutorial due again.
        Do("click Reset Data");
        Assert.Equal("00a_Splash", Scene);
        Assert.Equal(10, PlayerManager.gold);
        Assert.True(PlayerManager.needsTutorial);
    }

    [Fact]
    public void J13_EscapePausesAndResumesOrClosesAnInspection()
    {
        LocalDuel();
        Do("key escape");
        // Escape pauses by setting timeScale to 0 and shows Resume; a second escape restores 1.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Active("Resume"));
        Do("key escape");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Active("Resume"));

        Do("click " + Name(Own.states[0]));
        Do("click Inspect");
        Assert.True(Active("Blackout"));
        // With an inspection open, escape closes only it and does not pause.
        Do("key escape");
        Assert.False(Active("Blackout"));
        Assert.False(Active("Resume"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void J14_TutorialPagesTurnAndClose()
    {
        City();
        Do("click Tutorial");
        Assert.Equal("Page: 1 / 5", Text("Page Number"));
        Do("click Previous Page");
        // Previous on page 1 stays on page 1.
        Assert.Equal("Page: 1 / 5", Text("Page Number"));
        Do("click Next Page");
        Do("click Next Page");
        Assert.Equal("Page: 3 / 5", Text("Page Number"));
        Do("click Previous Page");
        Assert.Equal("Page: 2 / 5", Text("Page Number"));
        Do("click Close Tutorial");
        Assert.False(Active("Tutorial Panel"));
        Assert.True(Active("City"));
    }

    [Fact]
    public void J15_TutorialCutscenesPlayOnceInTheOpeningDuel()
    {
        Start();
        Do("click Continue");
        Do("click Skip");
        // Skip goes straight to the duel, where the first tutorial cutscene shows before the
        // opening roll.
        Until(() => PhaseManager.instance.cm.activeSelf, what: "the first-turn cutscene");
        // One game second lets the line appear before it is read.
        Engine.Step(1);
        Assert.Equal("First, one die is rolled to see who starts.", Text("Line"));
        Assert.Null(PhaseManager.firstTurn);    // the game waits
        Do("click Chat");
        Do("click Chat");
        Assert.False(PhaseManager.instance.cm.activeSelf);
        var seen = new System.Collections.Generic.List<string>();
        // PlayOut stops once the player's attack phases exceed three, adding each tutorial line
        // shown to seen.
        PlayOut(3, seen);
        // No repeats in seen means each tutorial cutscene played at most once.
        Assert.Equal(seen.Distinct(), seen);
        Assert.Contains("Your turn. Look at the faces your dice show.", seen);
        Assert.Contains("Both dice strike at once, so the defender hits back.", seen);
    }

    [Fact]
    public void J16_BonusCookieAddsGoldAndGrandmasEndDuels()
    {
        City();
        // Without the bonus game there is no cookie.
        Assert.False(Active("Golden Cookie"));
        City(bonus: true);
        Do("click Golden Cookie");
        Do("click Golden Cookie");
        // From 10 gold, two clicks give 30, so each click adds 10.
        Assert.Equal(30, PlayerManager.gold);
        Do("click Practice");
        // Win and Lose end the practice duel at once with the matching banner.
        Do("click Win");
        Assert.True(Active("Victory"));
        Do("click Victory");
        Do("click Practice");
        Do("click Lose");
        Assert.True(Active("Defeat"));
    }

    [Fact]
    public void J17_ProgressSurvivesARestart()
    {
        City();
        Do("click Shop");
        Do("click Ranger Helmet");
        Do("click Buy");
        Do("click Close");
        Do("click Back");
        Do("click Inventory");
        Do("click Ranger Helmet");
        Do("click Equip");
        // The shop's list is kept to compare with the one read back after the restart.
        Die[] shop = PlayerManager.shop;

        Start();
        Assert.Equal(5, PlayerManager.gold);
        Assert.Equal("Ranger Helmet", PlayerManager.player.dice[0].name);
        // Five starting dice plus the one bought.
        Assert.Equal(6, PlayerManager.inventory.Length);
        Assert.Equal(shop.Select(d => d.name), PlayerManager.shop.Select(d => d.name));
        // Chapter2, set by City's returning start, is also read back from the save.
        Assert.Equal("Chapter2", PlayerManager.cutscene);
        Do("click Continue");
        Assert.Equal("02a_City", Scene);
    }

    [Fact]
    public void J18_MusicFollowsTheSceneAndStopsWhenADuelEnds()
    {
        City();
        Assert.Equal("02a_City", Music());
        Do("click Shop");
        Assert.Equal("02c_Shop", Music());
        Do("click Back");
        Do("click Practice");
        Assert.Equal("03a_Dueling", Music());
        Do("key escape");
        Do("click Forfeit");
        // Forfeiting stops the music; leaving by Defeat brings the city's back.
        Assert.Equal("off", Music());
        Do("click Defeat");
        Assert.Equal("02a_City", Music());
    }

    [Fact]
    public void J19_QuitEndsTheGame()
    {
        City();
        Assert.False(Engine.quit);
        Do("click Quit");
        // Quit only raises the engine's quit flag, which the test reads.
        Assert.True(Engine.quit);
    }
}
