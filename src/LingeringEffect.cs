/*
 * Base for effects that stay on a die: Act records an EffectState in the target's effects list and
 * then plays the effect's Add visuals. DieState queries each state through EffectState's
 * forwarding methods. These pass the state itself to the shared effect instance, so per-cast data
 * lives in the state. Add and Remove return durations that DieState combines when effects are
 * reapplied or removed.
 */
using UnityEngine;

public abstract class LingeringEffect : Effect
{

    public LingeringEffect() {
        isTargeted = true;
    }

    /// <summary>
    /// Casting is refused when this same effect instance already has a state on the target, so one
    /// effect cannot be stacked on a die.
    /// </summary>
    public override bool CanCast(DieState caster, DieState target)
    {
        foreach (EffectState state in target.effects)
        {
            if (state.effect == this)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// An untargeted cast applies the effect to the caster itself.
    /// </summary>
    public override void Act(DieState caster)
    {
        Act(caster, caster);
    }

    public override void Act(DieState caster, DieState target)
    {
        // The state is added before Add runs, so the die's computed properties already reflect the
        // effect while its visuals play.
        EffectState state = GetEffectState(caster, target);
        target.effects.Add(state);
        Add(target, state);
    }

    /// <summary>
    /// Default states last one turn; overrides can set another count.
    /// </summary>
    public virtual EffectState GetEffectState(DieState caster, DieState target)
    {
        return new EffectState()
        {
            effect = this,
            turns = 1
        };
    }

    // time it takes to do this, not including hitstop
    public virtual float Add(DieState target, EffectState state)
    {
        return 0;
    }

    // time it takes to do this, not including hitstop
    public virtual float Remove(DieState target, EffectState state)
    {
        return 0;
    }

    /// <summary>
    /// Each query returns the incoming value unchanged, so an effect alters only what it overrides.
    /// </summary>
    public virtual bool GetIsSelectable(bool isSelectable, EffectState state)
    {
        return isSelectable;
    }

    public virtual bool GetIsRollable(bool isRollable, EffectState state)
    {
        return isRollable;
    }

    public virtual int GetHealth(int health, EffectState state)
    {
        return health;
    }

    public virtual int GetDamage(int damage, EffectState state)
    {
        return damage;
    }

    public virtual int GetArmor(int armor, EffectState state)
    {
        return armor;
    }

    /// <summary>
    /// Per-application record. turns holds the count set at cast time.
    /// </summary>
    public class EffectState
    {

        public LingeringEffect effect;

        public int turns;

        public virtual float Add(DieState target)
        {
            return effect.Add(target, this);
        }

        // time it takes to do this, not including hitstop
        public virtual float Remove(DieState target)
        {
            return effect.Remove(target, this);
        }

        public virtual bool GetIsSelectable(bool isSelectable)
        {
            return effect.GetIsSelectable(isSelectable, this);
        }

        public virtual bool GetIsRollable(bool isRollable)
        {
            return effect.GetIsRollable(isRollable, this);
        }

        public virtual int GetHealth(int health)
        {
            return effect.GetHealth(health, this);
        }

        public virtual int GetDamage(int damage)
        {
            return effect.GetDamage(damage, this);
        }

        public virtual int GetArmor(int armor)
        {
            return effect.GetArmor(armor, this);
        }

    }
}
