using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds one combatant's dice and their scene objects. states is valid only after one of the Init
/// methods has run.
/// </summary>
public class Player {

  /*
    List of dice in the Player's hand
  */
  public Die[] dice;

  /*
    List of DieStates used for selecting Dice and showing UI elements
  */
  public DieState[] states;

  /*
    Number of mana points remaining in the current turn (only applicable to Player true class)
  */
  public int points;

  /*
    Number of mana points the player gets at the start of their turn (only applicable to Player true class)
  */
  public int maxPoints;

  /*
    Creates a player with the dice names in string[], only for opponents, player uses Player.Init since DiceManager
    isn't set up for players, changes based on inventory
  */
  public static Player Create(string[] dice) {
    // states is left null until Init is called.
    return new Player {
      dice = DiceManager.Get(dice)
    };
  }

  /*
    Initializes a player based on their dice. Player Init.
  */
  public void Init(GameObject parent, GameObject tooltipCanvas) {
    states = new DieState[dice.Length];
    for (int i = 0; i < dice.Length; i++) {
      states[i] = dice[i].Init(parent);
      // dicePositions has 5 entries, so a player with more than 5 dice would index past the end.
      states[i].gameObject.transform.localPosition = dicePositions[i] * DiceManager.instance.glyphDiceDistance;
      states[i].gameObject.AddComponent<Tooltip>().tooltipCanvas = tooltipCanvas;
    }
  }

  /*
    Player reinit after inventory changes
  */
  public virtual void Reinit(GameObject parent, GameObject tooltipCanvas, int index) {
    // The old die object is destroyed and rebuilt at the same index and position.
    GameObject.Destroy(states[index].gameObject);
    states[index] = dice[index].Init(parent);
    states[index].gameObject.transform.localPosition = dicePositions[index] * DiceManager.instance.glyphDiceDistance;
    states[index].gameObject.AddComponent<Tooltip>().tooltipCanvas = tooltipCanvas;
  }

  /*
    Initializes a player based on their dice. Opponent Init.
  */
  public virtual void Init(GameObject parent) {
    states = new DieState[dice.Length];
    maxPoints = PointsManager.instance.baseMaxPoints;
    for (int i = 0; i < dice.Length; i++) {
      states[i] = dice[i].Init(parent);
      states[i].gameObject.transform.localPosition = dicePositions[i] * DiceManager.instance.glyphDiceDistance;
      Rollable rollable = states[i].gameObject.AddComponent<Rollable>();
      rollable.originalPosition = dicePositions[i] * DiceManager.instance.glyphDiceDistance;
      Tooltip tooltip = states[i].gameObject.AddComponent<Tooltip>();
      tooltip.tooltipCanvas = SelectionManager.instance.tooltipCanvas;
      tooltip.receiveMouseInput = false;
      states[i].gameObject.AddComponent<Selectable>().callback = state => {
        if (PhaseManager.IsPlayerTurn()) {
          SelectionManager.SelectDie(state);
        }
      };
    }
  }

  /*
    Rolls all of the dice for the Player
  */
  public int Roll() {
    float delay = 0;
    // Only rollable dice are rolled, and the returned count covers only those.
    DieState[] states = this.states.Where(state => state.isRollable).ToArray();
    foreach(DieState state in states) {
      // The roll waits for the longest effect-removal animation among the rolled dice.
      delay = Mathf.Max(delay, state.RemoveEffects());
    }
    PhaseManager.Delay(delay, () => {
      for (int i = 0; i < states.Length; i++) {
        DieState state = states[i];
        foreach (Face face in state.faces) {
          face.effectUsed = false;
        }
        Rollable rollable = state.gameObject.GetComponent<Rollable>();
        // Position is taken from die.slot, not from the array index, and lifted one unit above the
        // board.
        rollable.originalPosition = dicePositions[(int) state.die.slot] * DiceManager.instance.glyphDiceDistance + Vector3.up;
        rollable.Roll();
      }
    });
    return states.Length;
  }

  /*
    Decrements the time remaining on all effects for the Player
  */
  public float DecrementEffects() {
    float maxAnimTime = 0;
    foreach (DieState state in states) {
      // Effects are removed only once turns drops below 0, so an effect with 1 turn survives one
      // decrement. The i-- keeps the loop from skipping the element shifted in by RemoveAt.
      for (int i = 0; i < state.effects.Count; i++) {
        state.effects[i].turns--;
        if (state.effects[i].turns < 0) {
          maxAnimTime = System.Math.Max(maxAnimTime, state.effects[i].Remove(state));
          state.effects.RemoveAt(i);
          i--;
        }
      }
    }
    return maxAnimTime;
  }

  /*
    Returns a copy of the player with a shallow copy of the dice array
  */
  public Player Clone() {
    // states is not copied, so the clone must be initialised before use.
    return new Player {
      dice = (Die[])dice.Clone()
    };
  }

  /*
    DEBUG for each state
  */
  public override string ToString()
  {
    return "Player (" + string.Join(", ", new List<DieState>(states).ConvertAll(i => i.ToString()).ToArray()) + ")";
  }

  /*
    Dice positions for six-sized side
  */
  private static Vector3[] dicePositions = new Vector3[] {
    Vector3.forward,
    Vector3.zero,
    Vector3.back,

    /* Torso */
    Vector3.left,
    Vector3.right
  };
}
