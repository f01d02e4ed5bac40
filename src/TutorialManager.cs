using UnityEngine;

/// <summary>
/// Plays each tutorial cutscene at most once, and only against tutorialOpponent. Every hook always
/// ends by invoking its callback, either at once or after the cutscene.
/// </summary>
public class TutorialManager : MonoBehaviour
{
  /*
    The one instance of TutorialManager
  */
  public static TutorialManager instance = null;

  /*
    Determines whether the tutorial cutsceneas play for an opponent. Should only be NewMexicoDeath for the release build
  */
  [SerializeField]
  private Opponent tutorialOpponent;

  /*
    GameObject that detects mouse clicks between cutscenes, essentially clears cutscenes
  */
  [SerializeField]
  private GameObject clickDetector;

  /*
    Cutscene that plays before rolling the die to see who goes first
  */
  [SerializeField]
  [Tooltip("Cutscene that plays before rolling the die to see who goes first")]
  private string firstTurnCutscene = "tutorial-firstturn";

  /*
    Cutscene that plays before the player takes their first turn
  */
  [SerializeField]
  [Tooltip("Cutscene that plays before the player takes their first turn")]
  private string yourTurnCutscene = "tutorial-yourturn";

  /*
    Cutscene that plays after the player makes their first attack
  */
  [SerializeField]
  [Tooltip("Cutscene that plays after the player makes their first attack")]
  private string attackCutscene = "tutorial-attack";

  /*
    Cutscene that plays after the opponent uses an effect
  */
  [SerializeField]
  [Tooltip("Cutscene that plays after the opponent uses an effect")]
  private string effectCutscene = "tutorial-effect";

  /*
    Cutscene that plays after the player gains enough mana to use an ability
  */
  [SerializeField]
  [Tooltip("Cutscene that plays after the player gains enough mana to use an ability")]
  private string manaPointsCutscene = "tutorial-mana";

  /*
    Cutscene that plays after the face of a die gets broken. Won't trigger until the attack cutscene triggers
  */
  [SerializeField]
  [Tooltip("Cutscene that plays after the face of a die gets broken. Won't trigger until the attack cutscene triggers")]
  private string brokenFaceCutscene = "tutorial-brokenface";

  /*
    Cutscene that plays after a die gets killed
  */
  [SerializeField]
  [Tooltip("Cutscene that plays after a die gets killed")]
  private string dieKilledCutscene = "tutorial-diekilled";

  /*
    Marks the cutscene as already happening
  */
  private static bool firstTurn = false;
  /// <summary>
  /// The flags are static, so they survive scene reloads and each cutscene plays once per session,
  /// not once per match.
  /// </summary>
  private static bool yourTurn = false;
  private static bool attack = false;
  private static bool effect = false;
  private static bool manaPoints = false;
  private static bool brokenFace = false;
  private static bool dieKilled = false;

  /*
    Marks the entire tutorial as enabled or not. Comparison to tutorialOpponent happens in Awake
  */
  private static bool tutorialEnabled;

  private void Awake() {
    instance = this;
    // Opponents are matched by name, so the tutorial runs against any opponent whose name equals
    // tutorialOpponent's.
    tutorialEnabled = PhaseManager.opponentName == tutorialOpponent.name;
  }

  /*
    Plays a particular cutscene for the tutorial, disabling the rest of the game,
    and then renables the game after the cutscene (with a callback).
  */
  public static void PlayCutscene(string cutscene, System.Action callback) {
    instance.clickDetector.SetActive(true);
    PhaseManager.instance.cm.SetActive(true);
    // The blackout is activated with its renderer off, so it is present but invisible during the
    // cutscene.
    SelectionManager.instance.blackout.GetComponent<MeshRenderer>().enabled = false;
    SelectionManager.instance.blackout.SetActive(true);
    // The cutscene is started through PhaseManager.Delay with zero delay rather than directly.
    PhaseManager.Delay(0, () => {
      CutsceneManager.instance.RunCutscene(cutscene, () => {
        CutsceneManager.instance.ClearPuppets();
        // Time scale is restored to the dice manager's value, not to 1.
        Time.timeScale = DiceManager.instance.timeScale;
        PhaseManager.instance.cm.SetActive(false);
        instance.clickDetector.SetActive(false);
        SelectionManager.instance.blackout.GetComponent<MeshRenderer>().enabled = true;
        SelectionManager.instance.blackout.SetActive(false);
        callback();
      });
    });
  }

  public static void FirstTurn(System.Action callback) {
    // cm being active means a cutscene is already running. The game flow then continues
    // immediately instead of stacking a second cutscene.
    if (!tutorialEnabled || firstTurn || PhaseManager.instance.cm.activeSelf) {
      callback();
      return;
    }
    firstTurn = true;
    PlayCutscene(instance.firstTurnCutscene, callback);
  }

  public static void YourTurn(System.Action callback) {
    if (!tutorialEnabled || yourTurn || PhaseManager.instance.cm.activeSelf) {
      callback();
      return;
    }
    yourTurn = true;
    PlayCutscene(instance.yourTurnCutscene, callback);
  }

  public static void Attack(System.Action callback) {
    // Skipped during the opponent's turn, so only the player's attack shows it.
    if (!tutorialEnabled || attack || PhaseManager.instance.cm.activeSelf || PhaseManager.currentTurn == PhaseManager.opponent) {
      callback();
      return;
    }
    attack = true;
    PlayCutscene(instance.attackCutscene, callback);
  }

  public static void Effect(System.Action callback) {
    if (!tutorialEnabled || effect || PhaseManager.instance.cm.activeSelf) {
      callback();
      return;
    }
    effect = true;
    PlayCutscene(instance.effectCutscene, callback);
  }

  public static void ManaPoints(System.Action callback) {
    if (!tutorialEnabled || manaPoints || PhaseManager.instance.cm.activeSelf) {
      callback();
      return;
    }
    manaPoints = true;
    PlayCutscene(instance.manaPointsCutscene, callback);
  }

  public static void BrokenFace(System.Action callback) {
    // Will not fire until the attack cutscene has played. A face broken earlier never shows it
    // later.
    if (!tutorialEnabled || brokenFace || PhaseManager.instance.cm.activeSelf || !attack) {
      callback();
      return;
    }
    brokenFace = true;
    PlayCutscene(instance.brokenFaceCutscene, callback);
  }

  public static void DieKilled(System.Action callback) {
    if (!tutorialEnabled || dieKilled || PhaseManager.instance.cm.activeSelf) {
      callback();
      return;
    }
    dieKilled = true;
    PlayCutscene(instance.dieKilledCutscene, callback);
  }
}
