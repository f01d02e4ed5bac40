using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One computer strategy. CheckValid passes only when its act is allowed now by the rules a player
/// meets; Act does it through the calls a player's act goes through (which also pay for it) and
/// calls callback once the act is done. The helpers read the side whose turn it is.
/// </summary>
public abstract class Logic {
    public abstract bool CheckValid();
    public abstract void Act(System.Action callback);

    protected static Player Own { get { return PhaseManager.currentTurn; } }
    protected static Player Enemy { get { return PhaseManager.currentTurn == PhaseManager.player ? PhaseManager.opponent : PhaseManager.player; } }

    protected static DieState[] Living(Player side) {
        return side.states.Where(state => state.health > 0).ToArray();
    }

    protected static T Pick<T>(T[] choices) {
        return choices[Random.Range(0, choices.Length)];
    }

    // Ties go to the first choice.
    protected static T Best<T>(T[] choices, System.Func<T, int> score) {
        return choices.OrderByDescending(score).First();
    }

    /// <summary>
    /// Every attack allowed now, as a player's drag allows it: one a turn, by a selectable own die
    /// on a living enemy die.
    /// </summary>
    protected static (DieState attacker, DieState target)[] Attacks() {
        if (PhaseManager.attackUsed) return new (DieState, DieState)[0];
        return Own.states.Where(a => a.isSelectable).SelectMany(a => Living(Enemy).Select(t => (a, t))).ToArray();
    }

    /// <summary>
    /// What a's hit takes from t by PhaseManager.Damage's rules (armour, or health on a broken
    /// face), capped by what t has left, as the attack shows it.
    /// </summary>
    protected static int Dealt(DieState a, DieState t) {
        int damage = a.currentFace.armor > 0 ? a.currentFace.damage : 0;
        return System.Math.Min(damage, t.currentFace.armor > 0 ? t.currentFace.armor : t.health);
    }

    protected static void Attack(DieState attacker, DieState target, System.Action callback) {
        var attack = PhaseManager.Attack(attacker, target);
        System.Action done = attack.callback;
        attack.callback = () => { done(); callback(); };
    }

    /// <summary>
    /// Every cast of the targeted effect allowed now on a living die of side, by the action wheel's
    /// rules for the caster and the effect's CanCast for the target (never the caster itself).
    /// </summary>
    protected static (DieState caster, DieState target)[] Casts(string effect, Player side) {
        if (PhaseManager.effectUsed) return new (DieState, DieState)[0];
        Effect cast = DiceEffectsManager.effectsDictionary[effect];
        return Own.states.Where(c => c.isSelectable && c.currentFace.effect == effect && !c.currentFace.effectUsed && Own.points >= c.die.set.dieEffectCost && cast.CanCast(c))
            .SelectMany(c => Living(side).Where(t => t != c && cast.CanCast(c, t)).Select(t => (c, t))).ToArray();
    }

    protected static void Cast(DieState caster, DieState target, System.Action callback) {
        SelectionManager.caster = caster;
        SelectionManager.SelectEffectTarget(target);
        TutorialManager.Effect(callback);
    }

    // The wheel's flip and pick-face buttons: a living die and the points for it.
    protected static bool CanTurn(DieState die, int cost) {
        return die.health > 0 && Own.points >= cost;
    }

    protected static void Flip(DieState die, System.Action callback) {
        SelectionManager.actionWheelTarget = die;
        SelectionManager.instance.Flip();
        AfterTurn(callback);
    }

    protected static void PickFace(DieState die, int face, System.Action callback) {
        SelectionManager.actionWheelTarget = die;
        SelectionManager.SelectFace(face);
        AfterTurn(callback);
    }

    // The die records its new face only when it has turned; FlipToFace keeps the pass-turn button
    // off until the die has sunk again, so callback waits for that.
    static void AfterTurn(System.Action callback) {
        PhaseManager.instance.StartCoroutine(WaitTurn(callback));
    }

    static IEnumerator WaitTurn(System.Action callback) {
        Button pass = PhaseManager.instance.passTurnButton.GetComponent<Button>();
        while (!pass.interactable) yield return null;
        callback();
    }
}
