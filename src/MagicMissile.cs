/*
 * An untargeted effect that fires a number of missiles from the caster at randomly chosen opposing
 * dice, one every MISSILE_DELAY. Each missile flies as a coroutine on the caster. On arrival it
 * plays an impact, applies damage to armor or health, and checks for victory.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;

public class MagicMissile : Effect
{
    const float MISSILE_DELAY = 0.5f;
    const float MISSILE_SPEED = 8f;

    public override void Act(DieState caster)
    {
        // The opposing side is the opponent when the caster is among the player's states,
        // otherwise the player.
        DieState[] opponents = (Array.IndexOf(PhaseManager.player.states, caster) > -1 ? PhaseManager.opponent : PhaseManager.player).states.ToArray();
        DieState[] targets = new DieState[DiceEffectsManager.instance.missileCount];
        for (int loop = 0; loop < targets.Length; loop++)
        {
            // Targets are drawn with repeats allowed and may include dead dice, which later take
            // no damage.
            targets[loop] = opponents[UnityEngine.Random.Range(0, opponents.Length)];
		}
		// The first missile launches after 0.5 seconds, and each later one 0.5 seconds after the
		// previous.
		float time = MISSILE_DELAY;
		foreach (DieState target in targets) {
			PhaseManager.Delay(time, () => {
				GameObject missile = GameObject.Instantiate(DiceEffectsManager.instance.missilePrefab);
				missile.transform.position = caster.transform.position + Vector3.up;
				caster.StartCoroutine(Missile(missile.transform, target.transform));
			});
			time += MISSILE_DELAY;
		}
    }

    IEnumerator Missile(Transform missile, Transform target)
    {
        while (true)
        {
            // Flies MISSILE_SPEED units per unscaled second toward a point one unit above the
            // target, and halts while Time.timeScale is zero.
            float step = Time.timeScale > 0f ? MISSILE_SPEED * Time.unscaledDeltaTime : 0f;
            missile.position = Vector3.MoveTowards(missile.position, target.position + Vector3.up, step);
            if (missile.position == target.position + Vector3.up)
            {
                GameObject.Destroy(missile.gameObject, Effect.StopEmitting(missile.gameObject));
                GameObject impact = GameObject.Instantiate(DiceEffectsManager.instance.missileImpactPrefab, target);
                impact.transform.position = target.position + Vector3.up;
                impact.transform.rotation = Quaternion.identity;
                float totalTime = 0.0f;
                foreach (ParticleSystem system in impact.GetComponentsInChildren<ParticleSystem>())
                {
                    ParticleSystem.MainModule main = system.main;
                    // set lifetime to duration + max lifetime (don't care that lifetime can be a range; just use the max)
                    totalTime = Mathf.Max(totalTime, main.duration + main.startLifetime.constantMax);
                }
                GameObject.Destroy(impact, totalTime * DiceManager.instance.timeScale);

                DieState state = target.GetComponent<DieState>();
                // A target that is already dead by reported health still gets the impact, but
                // takes no damage.
                if (state.health <= 0) break;
                int armor = state.currentFace.armor;
                // Armor absorbs the whole hit without spilling into health. Example: armor 1 with
                // missileDamage 3 shows -1 and leaves armor 0. With armor 0 and health 2, it shows
                // -2, and health drops by the full 3 on the next fixed update.
                Damage(target, Math.Min(armor > 0 ? armor : state.health, DiceEffectsManager.instance.missileDamage));
                if (armor == 0)
                {
                    state.health -= DiceEffectsManager.instance.missileDamage;
                }
                else
                {
                    state.currentFace.armor = Math.Max(0, armor - DiceEffectsManager.instance.missileDamage);
                }
                PhaseManager.CheckVictory();
                break;
            }
            // Each frame the missile is aimed at the target and turned a further -90 degrees about
            // the up axis.
            missile.LookAt(target.position + Vector3.up);
            missile.Rotate(Vector3.up, -90);
            yield return new WaitForEndOfFrame();
        }
    }

}
