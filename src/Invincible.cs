/*
 * A lingering effect with zero turns that reports the target's health as 0, so DieState treats the
 * die as neither selectable nor rollable. It has no visuals, so Add and Remove take no time.
 */
using UnityEngine;

public class Invincible : LingeringEffect
{

    public override EffectState GetEffectState(DieState caster, DieState target)
    {
        return new EffectState() { 
			effect = this,
			turns = 0 
		};
    }

    public override int GetHealth(int health, EffectState state)
    {
        return 0;
    }

    public override float Add(DieState target, EffectState state)
    {
        return 0;
    }

    public override float Remove(DieState target, EffectState state)
    {
        return 0;
    }

}
