/*
 * A targeted effect that deals snipeAmount using the same armor-first rule as MagicMissile, plays
 * the snipe particles, and checks for victory once their duration has elapsed.
 */
using System;

public class Snipe : Effect
{

    public Snipe()
    {
        isTargeted = true;
    }

    public override void Act(DieState caster, DieState target)
    {
        int armor = target.currentFace.armor;
        Damage(target.transform, Math.Min(armor > 0 ? armor : target.health, DiceEffectsManager.instance.snipeAmount));
        if (armor == 0)
        {
            target.health -= DiceEffectsManager.instance.snipeAmount;
        }
        else
        {
            target.currentFace.armor = Math.Max(0, armor - DiceEffectsManager.instance.snipeAmount);
        }
		float time = AddEffect(DiceEffectsManager.instance.snipePrefab, target.transform);
		PhaseManager.Delay(time, () => {
         	PhaseManager.CheckVictory();
		});
    }

}
