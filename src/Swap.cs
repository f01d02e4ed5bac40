/*
 * An untargeted effect that trades the caster with the opposing die in the same slot. Both dice
 * first play their effect removals and are raised, then slide past each other. Their entries in
 * the players' states arrays and their parent containers are then exchanged, and both dice sink
 * and restore their effects. Finally the caster, now on the other side, is made invincible.
 */
using System;
using System.Collections;
using UnityEngine;

public class Swap : Effect
{

    const float SWAP_DURATION = 0.5f;

    public override void Act(DieState caster)
    {
        // Sides are chosen by whether the caster is in the player's states.
        Player castingPlayer = Array.IndexOf(PhaseManager.player.states, caster) > -1 ? PhaseManager.player : PhaseManager.opponent;
        Player targetPlayer = Array.IndexOf(PhaseManager.player.states, caster) > -1 ? PhaseManager.opponent : PhaseManager.player;
        int slot = (int)caster.die.slot;
        DieState target = targetPlayer.states[slot];
        // Shared by both Raise completions: the first only sets this flag and the second starts
        // the slide, so the swap waits for both dice regardless of which rises first.
        bool dieRaised = false;
        Action callback = () =>
        {
            if (!dieRaised)
            {
                dieRaised = true;
            }
            else
            {

                caster.StartCoroutine(SwapDice(caster.transform, target.transform, () =>
                {

                    // swap target and caster states
                    targetPlayer.states[slot] = caster;
                    castingPlayer.states[slot] = target;

                    // swap parents
                    target.transform.SetParent(
                        (castingPlayer == PhaseManager.player ?
                        PhaseManager.instance.playerDiceContainer :
                        PhaseManager.instance.opponentDiceContainer)
                        .transform);
                    caster.transform.SetParent(
                        (castingPlayer == PhaseManager.player ?
                        PhaseManager.instance.opponentDiceContainer :
                        PhaseManager.instance.playerDiceContainer)
                        .transform);

                    // sink both the caster and target
                    target.Sink(() =>
                    {
                        // restore effects on the target
                        target.AddEffects();
                    });
                    // The Invincible cast waits until the caster's restored effects finish adding.
                    caster.Sink(() =>
                    {
                        // restore effects of the caster
                        PhaseManager.Delay(caster.AddEffects(), () =>
                        {
                            // make new die invincible until its first turn
                            DiceEffectsManager.effectsDictionary["invincible"].Act(caster);
                        });
                    });

                }));

            }
        };
        // Each die raises only after its own effect removals finish.
        PhaseManager.Delay(target.RemoveEffects(), () =>
        {
            target.Raise(callback);
        });
        PhaseManager.Delay(caster.RemoveEffects(), () =>
        {
            caster.Raise(callback);
        });
    }

    /// <summary>
    /// Moves both dice linearly to each other's start positions over one unscaled second, and halts
    /// while Time.timeScale is zero. Lerp clamps at 1, so both end exactly on the swapped positions
    /// before callback runs.
    /// </summary>
    IEnumerator SwapDice(Transform caster, Transform target, Action callback)
    {
        Vector3 positionA = caster.position;
        Vector3 positionB = target.position;
        float time = 0.0f;
        while (true)
        {
            time += Time.timeScale > 0f ? Time.unscaledDeltaTime : 0f;
            caster.position = Vector3.Lerp(positionA, positionB, time);
            target.position = Vector3.Lerp(positionB, positionA, time);
            if (time >= 1)
            {
                callback();
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

}
