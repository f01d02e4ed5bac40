/*
 * Base class for die abilities, plus static helpers for their visual feedback. Subclasses override
 * the untargeted or targeted Act and CanCast overloads, and isTargeted tells which pair applies;
 * the defaults do nothing and allow casting. Damage spawns a floating number. AddEffect and
 * StopEmitting spawn or wind down particle objects and return how long they last, so callers can
 * schedule follow-up steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class Effect
{

    // used to determine when targeting is applicable
    public bool isTargeted = false;

    public virtual void Act(DieState caster) { }

    public virtual void Act(DieState caster, DieState target) { }

    public virtual bool CanCast(DieState caster) { return true; }

    public virtual bool CanCast(DieState caster, DieState target) { return true; }

    /// <summary>
    /// The particle object is parented to target, lifted one unit and given identity world
    /// rotation. Its lifetime is the largest duration plus maximum start lifetime over its systems,
    /// times DiceManager.instance.timeScale. Example: a system with duration 1 and lifetime 0.5 at
    /// timeScale 1 gives 1.5 seconds, after which the object is destroyed.
    /// </summary>
    public static float AddEffect(GameObject effectPrefab, Transform target)
    {
        // instantiate the effect
        GameObject effect = MonoBehaviour.Instantiate(effectPrefab, target);
        Vector3 position = effect.transform.position;
        position.y++;
        effect.transform.position = position;
        effect.transform.rotation = Quaternion.identity;
        float totalTime = 0.0f;
        foreach (ParticleSystem system in effect.GetComponentsInChildren<ParticleSystem>())
        {
            ParticleSystem.MainModule main = system.main;
            // set lifetime to duration + max lifetime (don't care that lifetime can be a range; just use the max)
            totalTime = Mathf.Max(totalTime, main.duration + main.startLifetime.constantMax);
        }
        totalTime *= DiceManager.instance.timeScale;
        UnityEngine.Object.Destroy(effect, totalTime);
        return totalTime;
    }

    /// <summary>
    /// Positive amounts are shown as a loss, so 3 appears as "-3". Negative amounts are shown as a
    /// gain in green, so -2 appears as "+2". Zero shows nothing. The indicator is a separate object
    /// placed two units above transform and not parented to it, so it does not follow the die.
    /// </summary>
    public static void Damage(Transform transform, int amount)
    {
        if (amount == 0) return;
        GameObject indicator = new GameObject("Damage Indicator");
        indicator.transform.position = transform.position + Vector3.up * 2;
        GameObject damageNumber = MonoBehaviour.Instantiate(DiceManager.instance.damagePrefab, indicator.transform);
        damageNumber.GetComponentInChildren<TextMeshPro>().text = (amount > 0 ? "-" : "+") + Math.Abs(amount);
        if (amount <= 0)
        {
            damageNumber.GetComponentInChildren<TextMeshPro>().color = Color.green;
        }
        RuntimeAnimatorController runtimeController = damageNumber.GetComponent<Animator>().runtimeAnimatorController;
        // The indicator is destroyed after the length of the "Fade Out-Up" clip, scaled by
        // DiceManager.instance.timeScale.
        for (int i = 0; i < runtimeController.animationClips.Length; i++)
        {
            if (runtimeController.animationClips[i].name == "Fade Out-Up")
            {
                UnityEngine.Object.Destroy(indicator, runtimeController.animationClips[i].length * DiceManager.instance.timeScale);
                break;
            }
        }

    }

    /// <summary>
    /// Stops new particles while letting existing ones finish. It returns the longest maximum start
    /// lifetime, multiplied by DiceManager.instance.timeScale only when useUnscaledTime is true, so
    /// callers know when the object can be destroyed.
    /// </summary>
    public static float StopEmitting(GameObject gameObject, bool useUnscaledTime = true)
    {
        float time = 0.0f;
        foreach (ParticleSystem system in gameObject.GetComponentsInChildren<ParticleSystem>())
        {
            ParticleSystem.MainModule main = system.main;
            time = Mathf.Max(time, main.startLifetime.constantMax * 
                (useUnscaledTime ? DiceManager.instance.timeScale : 1f));
            ParticleSystem.EmissionModule emission = system.emission;
            emission.enabled = false;
        }
        return time;
    }

}
