/*
 * A lingering effect that makes its target unselectable and shows ice around it, which dissolves
 * in when added and out when removed.
 */
using UnityEngine;

public class Freeze : LingeringEffect
{

    const float DISSOLVE_DURATION = 0.5f;

    GameObject freeze;

    public override bool GetIsSelectable(bool isSelectable, EffectState state)
    {
        return false;
    }

    public override float Add(DieState target, EffectState state)
    {
        // The ice sits on the ground under the die, at its x and z.
        freeze = GameObject.Instantiate(DiceEffectsManager.instance.freezePrefab);
        freeze.transform.position = new Vector3(target.transform.position.x, 0, target.transform.position.z);
        freeze.transform.rotation = Quaternion.Euler(0, 180, 0);
        target.StartCoroutine(Dissolve(freeze.GetComponentInChildren<MeshRenderer>(), 1, 0));
        return DISSOLVE_DURATION;
    }

    /// <summary>
    /// Destruction waits for the longer of the dissolve and the remaining particle lifetimes, but
    /// only the dissolve time is returned.
    /// </summary>
    public override float Remove(DieState target, EffectState state)
    {
        float time = DISSOLVE_DURATION;
        time = Mathf.Max(time, Effect.StopEmitting(freeze));
        GameObject.Destroy(freeze, time);
        target.StartCoroutine(Dissolve(freeze.GetComponentInChildren<MeshRenderer>(), 0, 1));
        return DISSOLVE_DURATION;
    }

    /// <summary>
    /// Animates _DissolveAmount from start to end over DISSOLVE_DURATION unscaled seconds; the null
    /// check covers a renderer that is already destroyed. The loop runs one step past 1, which Lerp
    /// clamps to end.
    /// </summary>
    System.Collections.IEnumerator Dissolve(MeshRenderer spikes, float start, float end)
    {
        float time = 0;
        while (true)
        {
            time += Time.unscaledDeltaTime / DISSOLVE_DURATION;
            if (spikes != null)
            {
                spikes.material.SetFloat("_DissolveAmount", Mathf.Lerp(start, end, time));
            }
            if (time > 1)
            {
                break;
            }
            yield return null;
        }
    }

}
