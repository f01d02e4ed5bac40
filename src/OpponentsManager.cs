/*
 * Builds a static table of opponent logic objects keyed by descriptive names, then loads every
 * Opponent asset in the Resources "Opponents" folder and calls Init on each. Awake also stores
 * this component in the static instance that Get searches by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpponentsManager : MonoBehaviour {
    public static OpponentsManager instance;
    Opponent[] opponents;
    public float selectDelay = 2, castDelay = 2;
    public static Dictionary<string, Logic> logicDictionary = new Dictionary<string, Logic>();

    void Awake () {
        instance = this;
        // The static dictionary outlives scene reloads, and Add would throw on duplicate keys, so
        // it is filled only while empty.
        if (logicDictionary.Count == 0) {
            logicDictionary.Add("Attack Random Broken Die", new AttackRandomBrokenDieLogic());
            logicDictionary.Add("Attack Random Die", new AttackRandomDieLogic());
            logicDictionary.Add("Attack Poorly", new TutorialLogic());
            logicDictionary.Add("Lock Poorly", new TutorialLockLogic());
            logicDictionary.Add("Snipe Random Die", new UseEffectRandomTargetLogic("snipe", false));
            logicDictionary.Add("Lock Random Die", new UseEffectRandomTargetLogic("lock", false));
            logicDictionary.Add("Heal Random Die", new UseEffectRandomTargetLogic("heal", true));
            logicDictionary.Add("Heal Random Damaged Die", new HealDamagedDieLogic());
            logicDictionary.Add("Flip Die if No Face-Up Dice", new FlipIfAllFacesBrokenLogic());
            logicDictionary.Add("Snipe Face with Effect", new SnipeEffectDieLogic());
            logicDictionary.Add("Break Face with Effect", new BreakEffectDieLogic());
            logicDictionary.Add("Flip Die to Face with Effect", new FlipToEffectLogic());
            logicDictionary.Add("Attack Best Trade", new AttackBestTradeLogic());
        }

        // LoadAll filters by type, so the "as" cast below matches the loaded type.
        var enemies = Resources.LoadAll("Opponents", typeof(Opponent));
        opponents = new Opponent[enemies.Length];
        for (int i = 0; i < opponents.Length; i++) {
            opponents[i] = enemies[i] as Opponent;
            opponents[i].Init();
        }
    }

    /// <summary>
    /// Depends on Awake having set instance. A name with no match logs an error and returns the
    /// first opponent.
    /// </summary>
    public static Opponent Get (string name) {
        foreach (var opponent in instance.opponents) if (opponent.name == name) return opponent;
        Debug.LogError("Could not find enemy with name " + name);
        return instance.opponents[0];
    }
}
