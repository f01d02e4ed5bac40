/*
 * A computer opponent asset. Init turns each strategy name into a Logic from OpponentsManager's
 * dictionary and must run before Act. Act runs the first logic that reports itself valid.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Data/Opponent")]
public class Opponent : ScriptableObject {
    
    public string name;
    public Portrait portrait;

    [HideInInspector] public Die[] dice;
    [HideInInspector] public string[] strategy;
    Logic[] logics;

    public void Init() {
        logics = new Logic[strategy.Length];
        for (int i = 0; i < strategy.Length; i++) {
            logics[i] = OpponentsManager.logicDictionary[strategy[i]];
        }
    }

    public void Act() {
        if (PhaseManager.phase == PhaseManager.Phase.ENDED) { return; }
        // After castDelay, next re-enters the computer's Act, so turns loop one logic at a time
        // until none is valid and the attack phase is finished.
        System.Action next = () => {
            PhaseManager.Delay(OpponentsManager.instance.castDelay, () => { PhaseManager.computer.Act(); });
        };
        for (int i = 0; i < logics.Length; i++) {
            try {
                if (logics[i].CheckValid()) {
                    logics[i].Act(next);
                    return;
                }
            } catch (System.Exception e) {
                Debug.LogError("Failed to use logic " + logics[i] + "\n" + e);
            }
        }
        PhaseManager.instance.FinishedAttacking();
    }

    public Player GetPlayer() {
        return new Player() { dice = dice };
    }
}
