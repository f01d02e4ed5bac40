/*
 * An untargeted effect that sweeps a wave across the opposing dice, turning each rollable one to
 * another face. It disables the pass-turn button and removes effects from the dice that are
 * rollable at the start. Then, on a schedule of WAVE_DELAY steps, it moves the wave and rotates
 * die 4, dice 0 to 2, and die 3. After die 3, the callback restores the removed effects and
 * re-enables the button once they finish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Wave : Effect
{

    const float WAVE_DELAY = 0.5f;
    const float WAVE_SPEED = 5f;

    /// <summary>
    /// The fixed indices 0 to 4 require the opposing states array to hold at least five dice.
    /// </summary>
    public override void Act(DieState caster)
    {
        // disable the pass turn button
        PhaseManager.instance.passTurnButton.GetComponent<Button>().interactable = false;

        // collect the opposing dice and those that can be rolled
        DieState[] potentialTargets =
            (System.Array.IndexOf(PhaseManager.player.states, caster) > -1 ? PhaseManager.opponent : PhaseManager.player).states;
        // targets is fixed here and decides whose effects are removed and later restored; each
        // rotation step checks isRollable again at its own time.
        DieState[] targets = potentialTargets
            .Where(state => state.isRollable)
            .ToArray();

        // remove the lingering effects on the targets
        float time = 0;
        foreach (DieState target in targets)
        {
            time = Mathf.Max(time, target.RemoveEffects());
        }

        // callback executed after effects removed
        System.Action callback = () =>
        {
            // add the lingering effects on the targets again
            float addTime = 0;
            foreach (DieState target in targets)
            {
                addTime = Mathf.Max(addTime, target.AddEffects());
            }
            // re-enable the pass turn button
            PhaseManager.Delay(addTime, () =>
            {
                PhaseManager.instance.passTurnButton.GetComponent<Button>().interactable = true;
            });
        };

        // animate the wave moving across and turning the dice to other faces
        GameObject wave = GameObject.Instantiate(DiceEffectsManager.instance.wavePrefab);
        wave.SetActive(false);
        // Timeline example: with a longest removal of 1 second, the wave appears at 1.0, die 4
        // turns at 1.5, dice 0 to 2 at 2.0 and die 3 at 2.5. The wave stops emitting at 3.0.
        PhaseManager.Delay(time, () =>
        {
            // The wave starts at x 5, one unit above the height of die 4.
            Vector3 position = potentialTargets[4].transform.position + Vector3.up;
            position.x = 5;
            wave.transform.position = position;
            wave.SetActive(true);
            caster.StartCoroutine(MoveLeft(wave));
        });
        time += WAVE_DELAY;
        PhaseManager.Delay(time, () =>
        {
            if (potentialTargets[4].isRollable)
            {
                RotateRight(potentialTargets[4]);
            }
        });
        time += WAVE_DELAY;
        PhaseManager.Delay(time, () =>
        {
            for (int loop = 0; loop < 3; loop++)
            {
                if (potentialTargets[loop].isRollable)
                {
                    RotateRight(potentialTargets[loop]);
                }
            }
        });
        time += WAVE_DELAY;
        PhaseManager.Delay(time, () =>
        {
            // The callback is tied to die 3's sink, or runs directly when die 3 cannot roll, so
            // effects are restored exactly once either way.
            if (potentialTargets[3].isRollable)
            {
                RotateRight(potentialTargets[3], callback);
            }
            else
            {
                callback();
            }
        });
        time += WAVE_DELAY;
        PhaseManager.Delay(time, () =>
        {
            GameObject.Destroy(wave, Effect.StopEmitting(wave));
        });
    }

    /// <summary>
    /// Raises the die, rotates it to the mapped face and sinks it. Faces map 1 to 3, 2 to 1, 3 to
    /// 4, and any other index to 2; a die on face 3, for example, ends on face 4.
    /// </summary>
    void RotateRight(DieState target, System.Action callback = null)
    {
        // get desired face rotation
        int face;
        switch (target.face)
        {
            case 1:
                face = 3;
                break;
            case 2:
                face = 1;
                break;
            case 3:
                face = 4;
                break;
            default:
                face = 2;
                break;
        }
        target.Raise(() =>
        {
            PhaseManager.Delay(target.RotateDie(face), () =>
            {
                // A no-op is passed when no callback is given, because DieState moves the die only
                // while its callback is non-null.
                target.Sink(callback ?? new System.Action(() => { }));
            });
        });
    }

    /// <summary>
    /// Moves the wave left at WAVE_SPEED units per scaled second until the object is destroyed,
    /// which Unity's null comparison detects.
    /// </summary>
    IEnumerator MoveLeft(GameObject wave)
    {
        while (wave != null)
        {
            wave.transform.position = wave.transform.position + Vector3.left * Time.deltaTime * WAVE_SPEED;
            yield return new WaitForEndOfFrame();
        }
    }

}
