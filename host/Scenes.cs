// The game's scenes (Unity keeps these as scene files made in the editor): each builder makes the
// objects its scripts look up, children in the order they index them, with the values a designer sets.
// Art is blank; UI positions are pixels from the parent's centre on a 1600 x 900 screen.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Make;

static class Scenes
{
    public static readonly string[] names = { "00a_Splash", "00CS", "02a_City", "02b_Inventory", "02c_Shop", "03a_Dueling", "03b_LocalDiceSelect" };
    public static bool bonus;
    static AudioMixer mixer;
    static AudioMixerGroup musicGroup, sfxGroup;

    public static void Register(bool bonusMode)
    {
        bonus = bonusMode;
        mixer = new AudioMixer { name = "Mixer" };
        musicGroup = new AudioMixerGroup { name = "Music", audioMixer = mixer };
        sfxGroup = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
        Engine.RegisterScene("00a_Splash", Splash);
        Engine.RegisterScene("00CS", Cutscene);
        Engine.RegisterScene("02a_City", City);
        Engine.RegisterScene("02b_Inventory", Inventory);
        Engine.RegisterScene("02c_Shop", Shop);
        Engine.RegisterScene("03a_Dueling", Dueling);
        Engine.RegisterScene("03b_LocalDiceSelect", LocalDiceSelect);
    }

    /// <summary>
    /// What every scene holds, in the order their Starts rely on: the dice before the player data
    /// that names them.
    /// </summary>
    static LevelManager Common(string preload)
    {
        var camera = World("Main Camera", null, new Vector3(0, 10, 0), typeof(Camera));
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.GetComponent<Camera>().orthographicSize = 5;

        var dice = Obj("Dice Manager", null, typeof(DiceManager)).GetComponent<DiceManager>();
        dice.textPrefab = Prefab("Text");
        dice.borderPrefab = Prefab("Border");
        dice.iconPrefab = Prefab("Icon");
        dice.deadDieIndicatorPrefab = Prefab("Dead Die");
        dice.impactPrefab = Prefab("Impact");
        dice.damagePrefab = Prefab("Damage");
        dice.pointsPrefab = Prefab("Point");
        dice.tooltipPrefab = Prefab("Tooltip");
        dice.tooltipTextPrefab = Prefab("Tooltip Text");
        dice.tooltipNumberPrefab = Prefab("Tooltip Number");
        dice.tooltipImagePrefab = Prefab("Tooltip Image");
        dice.tooltipIconPrefab = Prefab("Tooltip Icon");
        dice.diceBorderSprite = Load<Sprite>("Sprites/Faces/Unbroken");
        dice.diceReturnSpeed = 12;

        var effects = Obj("Dice Effects Manager", null, typeof(DiceEffectsManager)).GetComponent<DiceEffectsManager>();
        effects.healPrefab = Prefab("Heal");
        effects.snipePrefab = Prefab("Snipe");
        effects.wavePrefab = Prefab("Wave");
        effects.freezePrefab = Prefab("Freeze");
        effects.missilePrefab = Prefab("Missile");
        effects.missileImpactPrefab = Prefab("Missile Impact");
        effects.effectIcons = Array.ConvertAll(new[] { "heal", "lock", "snipe", "wave", "freeze", "magicmissile", "swap" },
            n => new DiceEffectsManager.MaterialKey { name = n, material = Load<Material>("Materials/Icons/" + n), sprite = Load<Sprite>("Sprites/Icons/" + n) });

        var player = Obj("Player Manager", null, typeof(PlayerManager)).GetComponent<PlayerManager>();
        Set(player, "startingDice", Dice("Knight"), "startingShop", Concat(Dice("Ranger"), Dice("Sorcerer")), "startingCutscene", "Opening",
            "_playerPortrait", Load<Portrait>("Portraits/Player"), "_localOpponentPortrait", Load<Portrait>("Portraits/Second Player"));

        var level = Obj("Level Manager", null, typeof(LevelManager)).GetComponent<LevelManager>();
        level.sceneToPreload = preload;
        level.practiceOpponent = "Practice Dummy";
        level.cookieClickerMode = bonus;

        var sounds = Obj("Sounds Manager", null, typeof(SoundsManager)).GetComponent<SoundsManager>();
        sounds.pitchRange = new MinMaxRange { rangeStart = 0.9f, rangeEnd = 1.1f };
        sounds.sFXMixerGroup = sfxGroup;

        var music = Obj("Music", null, typeof(MusicManager)).GetComponent<MusicManager>();
        music.music = Array.ConvertAll(names, n => new MusicManager.SceneMusic { scene = n, clip = Load<AudioClip>("Music/" + n) });
        music.musicMixerGroup = musicGroup;

        uiSound = Obj("UI Sounds", null, typeof(UISoundManager)).GetComponent<UISoundManager>();
        Set(uiSound, "sFXMixerGroup", sfxGroup, "acceptSound", Load<AudioClip>("Sounds/UI/accept"), "cancelSound", Load<AudioClip>("Sounds/UI/cancel"));
        return level;
    }

    static Die[] Dice(string set) =>
        Array.ConvertAll(new[] { "Helmet", "Torso", "Boots", "Shield", "Sword" }, s => Load<Die>("Dice/" + set + "/" + set + " " + s));

    static Die[] Concat(Die[] a, Die[] b)
    {
        var all = new Die[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }

    static void Splash()
    {
        Common("02a_City");
        var canvas = Canvas("Canvas").transform;
        Text("Name", canvas, 0, 200, "Dice Duel");
        var titleObject = UI("Title", canvas, 0, 0, 1600, 900, typeof(Title));
        titleObject.GetComponent<AudioSource>().outputAudioMixerGroup = musicGroup;
        var title = titleObject.GetComponent<Title>();
        title.progress = UI("Loading", canvas, 0, -300, 600, 30, typeof(Slider)).GetComponent<Slider>();
        Btn("Continue", canvas, 0, -200, title.Continue);
    }

    /// <summary>
    /// A CutsceneManager on a Stage with a chat box, as the cutscene scene holds and the duel keeps
    /// inactive for its tutorial.
    /// </summary>
    static CutsceneManager CutsceneStage(Transform canvas, Image background)
    {
        var stage = UI("Stage", canvas, 0, -100, 1600, 600, typeof(CutsceneManager));
        var chat = UI("Chat Box", canvas, 0, -330, 1400, 200, typeof(Image)).transform;
        var manager = stage.GetComponent<CutsceneManager>();
        Set(manager, "puppets", Load<TextAsset>("Cutscenes/puppets"), "cutscenes", Load<TextAsset>("Cutscenes/cutscenes"),
            "chatTitle", Text("Speaker", chat, -500, 60), "chatMessage", Text("Line", chat, 0, 0),
            "goldPrefab", Prefab("Gold"), "background", background);
        return manager;
    }

    static void Cutscene()
    {
        Common("03a_Dueling");
        var canvas = Canvas("Canvas").transform;
        var manager = CutsceneStage(canvas, Img("Background", canvas, 0, 0, 1600, 900));
        Btn("Chat", canvas, 0, -400, manager.OnClick);
        Btn("Skip", canvas, 700, 400, manager.Skip, true);
    }

    /// <summary>
    /// An escape menu: the menu is its child canvas, hidden until escape is pressed.
    /// </summary>
    static EscapeMenu Escape(params GameObject[] otherUI)
    {
        var escape = Obj("Escape Menu", null, typeof(EscapeMenu)).GetComponent<EscapeMenu>();
        var menu = Canvas("Menu");
        menu.transform.SetParent(escape.transform, true);
        menu.SetActive(false);
        escape.otherUI = otherUI;
        Btn("Resume", menu.transform, 0, 100, escape.ToggleMenu);
        return escape;
    }

    static void City()
    {
        var level = Common("00CS");
        var settings = Obj("Settings", null, typeof(SettingsManager)).GetComponent<SettingsManager>();
        settings.felt = new ProceduralMaterial { name = "Felt" };
        settings.mixer = mixer;

        var canvas = Canvas("Canvas").transform;
        // Wider than the screen, so it can be dragged sideways.
        var city = UI("City", canvas, 0, 0, 2400, 900, typeof(Image), typeof(DraggablePanel));
        var options = UI("Options Panel", canvas, 0, 0, 1200, 800, typeof(Image), typeof(Options));
        var tutorial = UI("Tutorial Panel", canvas, 0, 0, 1200, 800, typeof(Image), typeof(Tutorial));
        var escape = Escape(city);

        var c = city.transform;
        Btn("Story", c, -500, 200, () => level.LoadLevel("00CS"));
        Btn("Practice", c, -250, 200, level.Practice);
        Btn("Local", c, 0, 200, level.LocalPlay);
        Btn("Inventory", c, 250, 200, () => level.LoadLevel("02b_Inventory"));
        Btn("Shop", c, 500, 200, () => level.LoadLevel("02c_Shop"));
        Btn("Options", c, -250, 0, options.GetComponent<Options>().ToggleOptions);
        Btn("Tutorial", c, 0, 0, tutorial.GetComponent<Tutorial>().ToggleTutorial);
        Btn("Quit", c, 250, 0, level.QuitRequest, true);
        var cookie = Btn("Golden Cookie", c, 0, -250, null);
        var goldenCookie = cookie.gameObject.AddComponent<GoldenCookie>();
        cookie.onClick.AddListener(goldenCookie.Click);
        Set(goldenCookie, "goldDisplay", Text("Cookie Gold", cookie.transform, 0, -60));

        var o = options.GetComponent<Options>();
        var panel = options.transform;
        o.premadeColors = new[] { new Color(0.235f, 0.322f, 0.216f), new Color(0.2f, 0.25f, 0.4f), new Color(0.4f, 0.2f, 0.2f), new Color(0.3f, 0.3f, 0.3f) };
        o.patches = new Image[4];
        o.randomizedPatches = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            o.patches[i] = Btn("Felt " + (i + 1), panel, -300 + 200 * i, 250, () => o.SelectPremadePatch(index)).GetComponent<Image>();
            o.randomizedPatches[i] = Btn("Random Felt " + (i + 1), panel, -300 + 200 * i, 150, () => o.SelectRandomPatch(index)).GetComponent<Image>();
        }
        o.selectedPatch = Img("Selected Felt", panel, 0, 330);
        Btn("Randomize", panel, 0, 60, o.RandomizePatches);
        o.musicSlider = UI("Music Volume", panel, 0, -40, 600, 30, typeof(Slider)).GetComponent<Slider>();
        o.musicSlider.onValueChanged.AddListener(o.SetMusicVolume);
        o.soundSlider = UI("Sound Volume", panel, 0, -120, 600, 30, typeof(Slider)).GetComponent<Slider>();
        o.soundSlider.onValueChanged.AddListener(o.SetSoundVolume);
        o.musicMixerGroup = musicGroup;
        o.sFXMixerGroup = sfxGroup;
        Set(o, "menu", escape);
        Btn("Reset Data", panel, -200, -250, o.ResetData);
        Btn("Close Options", panel, 200, -250, o.ToggleOptions, true);
        options.SetActive(false);

        var t = tutorial.GetComponent<Tutorial>();
        var pages = UI("Pages", tutorial.transform, 0, 0, 1200, 600).transform;
        string[] lessons = {
            "Each side has five dice, one for each slot: helmet, torso, boots, shield and sword.",
            "A face shows damage at its top left and armour at its top right. Armour soaks hits; a face with none is broken.",
            "On your turn, drag one of your dice onto an enemy die to attack it. Both dice strike at once.",
            "Points come every round. Spend them on a face's effect, to flip a die, or to pick its face.",
            "A side whose dice have no armoured face left loses the duel."
        };
        for (int i = 0; i < lessons.Length; i++)
            Text("Page " + (i + 1), UI("Page " + (i + 1), pages, 0, 0, 1200, 600).transform, 0, 0, lessons[i]);
        Set(t, "menu", escape, "tutScreen", pages.gameObject, "currentPageText", Text("Page Number", tutorial.transform, 0, -330),
            "pageSpacing", 1600f, "moveSpeed", 40000f);
        Btn("Previous Page", tutorial.transform, -400, -330, t.PrevPage);
        Btn("Next Page", tutorial.transform, 400, -330, t.NextPage);
        Btn("Close Tutorial", tutorial.transform, 500, 350, t.ToggleTutorial, true);
        tutorial.SetActive(false);
    }

    /// <summary>
    /// The parts shared by the inventory, the shop and the local dice selection: a dice grid, an
    /// enlarged-die view behind a blackout that turns the die, and a tooltip canvas.
    /// </summary>
    static GameObject Blackout()
    {
        var blackout = World("Blackout", null, new Vector3(0, 3, 0), typeof(MeshRenderer), typeof(BoxCollider), typeof(ObjectRotator));
        blackout.transform.localScale = new Vector3(20, 0.1f, 12);
        // A drag across a fifth of the screen turns the die about 90 degrees.
        blackout.GetComponent<ObjectRotator>().rotateStrength = 500;
        blackout.SetActive(false);
        return blackout;
    }

    // Tooltips are laid out for a 2000-unit-high canvas.
    static GameObject TooltipCanvas() => Canvas("Tooltip Canvas", 2000);

    static DraggableObject DragLine(bool checkUI)
    {
        var drag = Obj("Drag Line", null, typeof(LineRenderer), typeof(DraggableObject)).GetComponent<DraggableObject>();
        drag.indicatorPrefab = Prefab("Target");
        drag.validTargetColor = Color.green;
        drag.checkUI = checkUI;
        return drag;
    }

    static void Inventory()
    {
        var level = Common("02a_City");
        var playerDice = World("Player Dice", null, new Vector3(4, 0, 2.5f));
        var glyph = World("Glyph", playerDice.transform, new Vector3(0, -0.6f, 0), typeof(MeshRenderer), typeof(BoxCollider));
        glyph.transform.localScale = new Vector3(6, 0.2f, 6);
        var diceContainer = World("Dice", null, Vector3.zero);
        var blackout = Blackout();
        var canvas = Canvas("Canvas");
        var tooltipCanvas = TooltipCanvas();
        DragLine(false);

        var manager = Obj("Inventory Manager", null, typeof(InventoryManager)).GetComponent<InventoryManager>();
        var buttons = UI("Buttons", canvas.transform, 0, 0, 1600, 900);
        Btn("Back", buttons.transform, -650, 400, () => level.LoadLevel("02a_City"), true);
        var prev = Btn("Previous Page", buttons.transform, -300, -420, manager.PrevPage);
        var next = Btn("Next Page", buttons.transform, 300, -420, manager.NextPage);
        // The set pages sit below these two, at the left of the top half (InventoryManager places
        // them from the buttons' anchored positions).
        var prevSets = Btn("Previous Sets", buttons.transform, -150, 20, manager.PrevSetPage);
        var nextSets = Btn("Next Sets", buttons.transform, 150, 20, manager.NextSetPage);
        foreach (var b in new[] { prevSets, nextSets })
        {
            var rect = (RectTransform)b.transform;
            Vector3 position = rect.position;
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.anchoredPosition = new Vector2(position.x, 470);
            rect.position = position;
        }
        var close = Btn("Close", canvas.transform, 600, -300, manager.CloseModal, true).gameObject;
        var equip = Btn("Equip", canvas.transform, 600, -200, manager.Equip).gameObject;
        close.SetActive(false);
        equip.SetActive(false);

        Set(manager, "playerDiceContainer", playerDice, "diceContainer", diceContainer, "canvas", canvas.transform,
            "tooltipCanvas", tooltipCanvas, "blackout", blackout, "buttons", buttons, "sideButtons", new[] { close, equip },
            "glyph", glyph, "inventorySlotPrefab", Prefab("Slot"), "equippedDieIndicatorPrefab", Prefab("Equipped"),
            "diceSetCountPrefab", Prefab("Set Count"), "prevPageButton", prev, "nextPageButton", next,
            "prevSetsPageButton", prevSets, "nextSetsPageButton", nextSets);
        manager.rotSpeed = 20;
    }

    static void Shop()
    {
        var level = Common("02a_City");
        var diceContainer = World("Dice", null, Vector3.zero);
        var blackout = Blackout();
        var canvas = Canvas("Canvas");
        var tooltipCanvas = TooltipCanvas();

        var manager = Obj("Shop Manager", null, typeof(ShopInventoryManager)).GetComponent<ShopInventoryManager>();
        var buttons = UI("Buttons", canvas.transform, 0, 0, 1600, 900);
        Btn("Back", buttons.transform, -650, 400, () => level.LoadLevel("02a_City"), true);
        var prev = Btn("Previous Page", buttons.transform, -300, -420, manager.PrevPage);
        var next = Btn("Next Page", buttons.transform, 300, -420, manager.NextPage);
        var close = Btn("Close", canvas.transform, 600, -300, manager.CloseModal, true).gameObject;
        var buy = Btn("Buy", canvas.transform, 600, -200, manager.Buy).gameObject;
        Text("Label", buy.transform, 0, 0);
        var cost = Img("Cost", canvas.transform, 600, -100).gameObject;
        Text("Amount", cost.transform, 0, 0);
        foreach (var side in new[] { close, buy, cost }) side.SetActive(false);
        var gold = Img("Gold", canvas.transform, 650, 400).transform;

        Set(manager, "diceContainer", diceContainer, "tooltipCanvas", tooltipCanvas, "blackout", blackout, "buttons", buttons,
            "sideButtons", new[] { close, buy, cost }, "goldDisplay", Text("Gold Amount", gold, 0, 0),
            "inventorySlotPrefab", Prefab("Slot"), "soldoutPrefab", Prefab("Sold Out"), "prevPageButton", prev, "nextPageButton", next);
        manager.rotSpeed = 20;
    }

    static void LocalDiceSelect()
    {
        Common("03a_Dueling");
        GameObject Side(string name, float x)
        {
            var side = World(name, null, new Vector3(x, 0, 2.5f), typeof(Animator));
            side.GetComponent<Animator>().runtimeAnimatorController = Controller("Player Dice", 1);
            return side;
        }
        GameObject Glyph(string name, GameObject side)
        {
            var glyph = World(name, side.transform, new Vector3(0, -0.6f, 0), typeof(MeshRenderer), typeof(BoxCollider));
            glyph.transform.localScale = new Vector3(6, 0.2f, 6);
            return glyph;
        }
        var one = Side("Player One Dice", -4);
        var two = Side("Player Two Dice", 4);
        var diceContainer = World("Dice", null, Vector3.zero);
        var blackout = Blackout();
        var canvas = Canvas("Canvas");
        var tooltipCanvas = TooltipCanvas();
        DragLine(false);

        var manager = Obj("Local Dice Selection", null, typeof(LocalDieSelectionManager)).GetComponent<LocalDieSelectionManager>();
        var buttons = UI("Buttons", canvas.transform, 0, 0, 1600, 900);
        Btn("Back", buttons.transform, -650, 400, manager.Back, true);
        var confirm = Btn("Confirm", buttons.transform, 650, 400, manager.ConfirmDice);
        var prev = Btn("Previous Page", buttons.transform, -300, -420, manager.PrevPage);
        var next = Btn("Next Page", buttons.transform, 300, -420, manager.NextPage);
        var close = Btn("Close", canvas.transform, 600, -300, manager.CloseModal, true).gameObject;
        var equip = Btn("Equip", canvas.transform, 600, -200, manager.Equip).gameObject;
        close.SetActive(false);
        equip.SetActive(false);

        Set(manager, "playerOneDiceContainer", one, "playerTwoDiceContainer", two, "diceContainer", diceContainer,
            "tooltipCanvas", tooltipCanvas, "blackout", blackout, "buttons", buttons, "glyphP1", Glyph("Glyph P1", one),
            "glyphP2", Glyph("Glyph P2", two), "inventorySlotPrefab", Prefab("Slot"), "sideButtons", new[] { close, equip },
            "prevPageButton", prev, "nextPageButton", next, "confirmDiceButton", confirm,
            "turnIndicator", Text("Turn", canvas.transform, 0, 400, "Select First Player's Dice"));
        manager.rotSpeed = 20;
    }

    static void Dueling()
    {
        var level = Common("02a_City");
        Camera.main.gameObject.AddComponent<CameraShake>();
        var settings = Obj("Settings", null, typeof(SettingsManager)).GetComponent<SettingsManager>();
        settings.felt = new ProceduralMaterial { name = "Felt" };
        settings.mixer = mixer;

        var playerDice = World("Player Dice", null, new Vector3(0, 0, -2.6f));
        var opponentDice = World("Opponent Dice", null, new Vector3(0, 0, 2.6f));
        var playerGlyph = World("Player Glyph", playerDice.transform, new Vector3(0, -0.6f, 0), typeof(MeshRenderer));
        var opponentGlyph = World("Opponent Glyph", opponentDice.transform, new Vector3(0, -0.6f, 0), typeof(MeshRenderer));
        var blackout = World("Blackout", null, new Vector3(0, 3, 0), typeof(MeshRenderer), typeof(BoxCollider), typeof(Clicked));
        blackout.transform.localScale = new Vector3(20, 0.1f, 12);
        blackout.SetActive(false);

        var canvas = Canvas("Canvas").transform;
        var tooltipCanvas = TooltipCanvas();
        var faceSelector = UI("Face Selector", tooltipCanvas.transform, 0, 300, 1000, 700, typeof(Image));
        faceSelector.SetActive(false);

        var phase = Obj("Phase Manager", null, typeof(PhaseManager)).GetComponent<PhaseManager>();
        var selection = Obj("Selection Manager", null, typeof(SelectionManager)).GetComponent<SelectionManager>();
        var points = Obj("Points Manager", null, typeof(PointsManager)).GetComponent<PointsManager>();
        points.rewardPerRound = true;
        points.rewardBreakingFace = true;
        points.baseMaxPoints = 8;
        var drag = DragLine(true);
        blackout.GetComponent<Clicked>().onClick.AddListener(selection.CloseInspect);

        var buttons = UI("Duel", canvas, 0, 0, 1600, 900).transform;
        var finishRolling = Btn("Finish Rolling", buttons, 0, -150, phase.FinishRolling).gameObject;
        var pass = Btn("Pass", buttons, 700, 0, phase.FinishedAttacking).gameObject;
        var passHighlight = Img("Pass Highlight", buttons, 700, 0, 220, 80).gameObject;
        var separator = Img("Separator", buttons, 0, 0, 1600, 4).gameObject;
        foreach (var hidden in new[] { finishRolling, pass, passHighlight, separator }) hidden.SetActive(false);
        var turn = Text("Turn", buttons, 0, 400);
        var playerPanel = Img("Player", canvas, -650, -300, 200, 250).transform;
        var opponentPanel = Img("Opponent", canvas, -650, 300, 200, 250).transform;

        GameObject Indicator(string name, UnityEngine.Events.UnityAction onClick)
        {
            var indicator = Btn(name, canvas, 0, 0, onClick).gameObject;
            Text("Label", indicator.transform, 0, 0, name == "Game Over" ? "" : name + "!");
            indicator.SetActive(false);
            return indicator;
        }
        Set(phase, "playerDiceContainer", playerDice, "opponentDiceContainer", opponentDice,
            "playerGlyph", playerGlyph.GetComponent<Renderer>(), "opponentGlyph", opponentGlyph.GetComponent<Renderer>(),
            "finishRollingButton", finishRolling, "passTurnButton", pass, "passTurnHighlight", passHighlight,
            "victoryIndicator", Indicator("Victory", phase.Victory), "defeatIndicator", Indicator("Defeat", phase.Defeat),
            "localVersusEndedIndicator", Indicator("Game Over", phase.Victory), "separator", separator, "turnIndicator", turn,
            "playerPortrait", Img("Player Portrait", playerPanel, 0, 30), "opponentPortrait", Img("Opponent Portrait", opponentPanel, 0, 30),
            "playerPoints", Text("Player Points", playerPanel, 0, -90, "0"), "opponentPoints", Text("Opponent Points", opponentPanel, 0, -90, "0"));

        // The action wheels open at the die's screen point, so they are anchored at the bottom left.
        var blockout = Btn("Close Wheel", canvas, 0, 0, selection.ClickBlockout).gameObject;
        ((RectTransform)blockout.transform).sizeDelta = new Vector2(1600, 900);
        blockout.SetActive(false);
        GameObject Wheel(string name)
        {
            var wheel = UI(name, canvas, 0, 0, 400, 400, typeof(Animator));
            ((RectTransform)wheel.transform).anchorMin = ((RectTransform)wheel.transform).anchorMax = Vector2.zero;
            wheel.SetActive(false);
            return wheel;
        }
        GameObject Cost(Transform button)
        {
            var badge = Img("Cost", button, 60, -40, 40, 40).gameObject;
            Text("Amount", badge.transform, 0, 0);
            return badge;
        }
        var wheel = Wheel("Action Wheel");
        var w = wheel.transform;
        Img("Stone", Btn("Attack", w, 0, 120, selection.SelectAttacker).transform, 0, 0);
        Btn("Inspect", w, 120, 0, selection.Inspect);
        var effect = Btn("Effect", w, 0, -120, selection.SelectEffect).transform;
        Img("Icon", effect, 0, 0);
        Cost(effect);
        var targeted = Btn("Targeted Effect", w, 0, -120, selection.SelectEffect).transform;
        Img("Icon", Img("Stone", targeted, 0, 0).transform, 0, 0);
        Cost(targeted);
        Text("Cost", Btn("Flip", w, -120, 0, selection.Flip).transform, 0, -40);
        Text("Cost", Btn("Pick Face", w, -120, 120, selection.SelectFace).transform, 0, -40);
        var opponentWheel = Wheel("Opponent Wheel");
        Btn("Inspect", opponentWheel.transform, 120, 0, selection.Inspect);
        Text("Cost", Btn("Flip", opponentWheel.transform, -120, 0, selection.Flip).transform, 0, -40);
        Text("Cost", Btn("Pick Face", opponentWheel.transform, -120, 120, selection.SelectFace).transform, 0, -40);
        selection.tooltipCanvas = tooltipCanvas;
        selection.blackout = blackout;
        Set(selection, "actionWheel", wheel, "actionWheelOpponent", opponentWheel, "actionWheelBlockout", blockout,
            "buttons", buttons.gameObject, "selectedDieIndicatorPrefab", Prefab("Selected"), "faceSelector", faceSelector);

        var firstTurn = World("First Turn Die", null, new Vector3(0, 0.5f, 0), typeof(Rigidbody), typeof(BoxCollider), typeof(FirstTurnDie));
        for (int i = 0; i < 6; i++)
            Obj("Side " + (i + 1), firstTurn.transform, typeof(MeshRenderer));

        var grandmas = UI("Angry Grandmas", canvas, 650, -100, 200, 200, typeof(AngryGrandmas)).GetComponent<AngryGrandmas>();
        Btn("Win", grandmas.transform, 0, 40, grandmas.Win);
        Btn("Lose", grandmas.transform, 0, -40, grandmas.Lose);

        // The tutorial's cutscenes play on this stage, hidden until one starts.
        var cutsceneCanvas = Canvas("Cutscene");
        var cutscene = CutsceneStage(cutsceneCanvas.transform, null);
        var chat = Btn("Chat", canvas, 0, 0, cutscene.OnClick).gameObject;
        ((RectTransform)chat.transform).sizeDelta = new Vector2(1600, 900);
        chat.SetActive(false);
        cutsceneCanvas.SetActive(false);
        phase.cm = cutsceneCanvas;
        var tutorial = Obj("Tutorial Manager", null, typeof(TutorialManager)).GetComponent<TutorialManager>();
        Set(tutorial, "tutorialOpponent", Load<Opponent>("Opponents/NewMexicoDeath"), "clickDetector", chat);

        var escape = Escape();
        var menu = escape.transform.GetChild(0);
        Btn("Forfeit", menu, 0, 0, phase.Forfeit);
        escape.cityButton = Btn("City", menu, 0, -100, () => level.LoadLevel("02a_City"), true);
    }
}

/// <summary>
/// Calls onClick when the object's collider is clicked with no UI under the pointer (what an
/// EventTrigger with a physics raycaster does in Unity).
/// </summary>
public class Clicked : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();

    void OnMouseUpAsButton()
    {
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) onClick.Invoke();
    }
}
