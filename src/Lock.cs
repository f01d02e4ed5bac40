/*
 * A lingering effect that makes its target unrollable and marks it by turning the die 45 degrees
 * about the vertical axis when added, and back when removed.
 */
using System.Collections;
using UnityEngine;

public class Lock : LingeringEffect
{

    public override bool GetIsRollable(bool isRollable, EffectState state)
    {
        return false;
    }

    /// <summary>
    /// The returned estimate divides the angle by the coroutine's rate of diceRotateSpeed / 4
    /// degrees per second and scales it by DiceManager.instance.timeScale. At speed 180 and
    /// timeScale 1, 45 degrees takes 1 second.
    /// </summary>
    public override float Add(DieState target, EffectState state)
    {
        target.StartCoroutine(RotateDie(target, new Vector3(0, 45, 0)));
        return Quaternion.Angle(
            target.transform.rotation, 
            Quaternion.Euler(target.transform.rotation.eulerAngles + new Vector3(0, 45, 0))) / 
            (DiceManager.instance.diceRotateSpeed / DiceManager.instance.timeScale / 4);
    }

    public override float Remove(DieState target, EffectState state)
    {
        target.StartCoroutine(RotateDie(target, new Vector3(0, -45, 0)));
        return Quaternion.Angle(
            target.transform.rotation,
            Quaternion.Euler(target.transform.rotation.eulerAngles + new Vector3(0, -45, 0))) /
            (DiceManager.instance.diceRotateSpeed / DiceManager.instance.timeScale / 4);
    }

    IEnumerator RotateDie(DieState target, Vector3 delta)
    {
        // The end rotation is fixed from the rotation at the start, and the last line sets it
        // exactly after the final step. Unlike the rotation in DieState, this step keeps running
        // while Time.timeScale is zero.
        Quaternion end = Quaternion.Euler(target.transform.rotation.eulerAngles + delta);
        while (true)
        {
            var step = DiceManager.instance.diceRotateSpeed * Time.unscaledDeltaTime / 4;
            bool rotationComplete = Quaternion.Angle(target.transform.rotation, end) < step;
            target.transform.rotation = Quaternion.RotateTowards(target.transform.rotation, end, step);
            if (rotationComplete) break;
            yield return null;
        }
        target.transform.rotation = end;
    }

}
