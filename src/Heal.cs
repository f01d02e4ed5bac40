/*
 * A targeted effect that restores armor on the target's current face, capped at that face's
 * starting armor from die.faces.
 */
using System;

public class Heal : Effect
{

    public Heal()
    {
        isTargeted = true;
    }

    public override void Act(DieState caster, DieState target)
    {
        // Faces at zero armor are not healed, though the particles still play. Example: starting
        // armor 4, current armor 2 and healAmount 3 show +2 and set armor to 4.
        if (target.currentFace.armor > 0)
        {
            Damage(target.transform, -Math.Min(target.die.faces[target.face].armor - target.currentFace.armor,
                DiceEffectsManager.instance.healAmount));
            target.currentFace.armor = Math.Min(
                target.currentFace.armor + DiceEffectsManager.instance.healAmount,
                target.die.faces[target.face].armor);
        }
        AddEffect(DiceEffectsManager.instance.healPrefab, target.transform);
    }

}
