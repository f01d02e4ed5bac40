/*
 * Holds the runtime state of one die in play: a per-die copy of its faces, its current face, its
 * health and the lingering effects attached to it. Health, selectability and rollability are
 * computed on read by passing a base value through every entry of effects in list order. Health
 * changes are deferred by one fixed update. When health first drops to zero or below, the die
 * plays its death presentation and awards points. Sink, Raise and RotateDie drive motion from
 * Update and coroutines, and they return estimated durations that the effect classes pass to
 * PhaseManager.Delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class DieState : MonoBehaviour
{

    /// <summary>
    /// Per-state copies of the die's faces, built by the die setter. Armor on these copies can drop
    /// and be restored while die.faces keeps the starting values.
    /// </summary>
    [HideInInspector]
    public Face[] faces;
    /// <summary>
    /// Lingering effect states in the order they were attached. The computed properties fold over
    /// them in this order, so a later entry sees an earlier entry's result and can override it.
    /// </summary>
    [HideInInspector]
    public List<LingeringEffect.EffectState> effects = new List<LingeringEffect.EffectState>();

    /// <summary>
    /// Base health before effects. Only the die setter and UpdateHealth change it.
    /// </summary>
    private int _health;
    private int _face;
    private Die _die;

    /// <summary>
    /// A die starts selectable when it is alive and its current face has armor, and each effect can
    /// then change that; Freeze, for example, forces false.
    /// </summary>
    public bool isSelectable
    {
        get
        {
            bool isSelectable = health > 0 && faces[face].armor > 0;
            for (int i = 0; i < effects.Count; i++)
            {
                isSelectable = effects[i].GetIsSelectable(isSelectable);
            }
            return isSelectable;
        }
    }

    /// <summary>
    /// Alive dice start rollable, and Lock turns this false. Because health here is the reported
    /// value, an effect that reports zero health, such as Invincible, also makes the die
    /// unrollable.
    /// </summary>
    public bool isRollable
    {
        get
        {
            bool isRollable = health > 0;
            for (int i = 0; i < effects.Count; i++)
            {
                isRollable = effects[i].GetIsRollable(isRollable);
            }
            return isRollable;
        }
    }

    /// <summary>
    /// Reported health is _health passed through each effect's GetHealth in list order.
    /// </summary>
    public int health
    {
        get
        {
            int health = _health;
            for (int i = 0; i < effects.Count; i++)
            {
                health = effects[i].GetHealth(health);
            }
            return health;
        }
        set
        {
            // The setter stores a delta from the reported health, not the value, and applies it
            // one fixed update later; reading health immediately after setting still returns the
            // old value.
            StartCoroutine(UpdateHealth(value - health));
        }
    }

    /// <summary>
    /// Setting the face also refreshes the Tooltip, if the object has one, with the new face index.
    /// </summary>
    public int face
    {
        get
        {
            return _face;
        }
        set
        {
            Tooltip tooltip = GetComponent<Tooltip>();
            if (tooltip != null)
            {
                tooltip.UpdateFace(value);
            }
            _face = value;
        }
    }

    /// <summary>
    /// Indexes faces with face, so the die setter must have run and face must be within faces.
    /// </summary>
    public Face currentFace
    {
        get
        {
            return faces[face];
        }
    }

    /// <summary>
    /// Assigning a die rebuilds faces as fresh Face objects owned by this state and resets base
    /// health to the die's health, discarding any earlier damage.
    /// </summary>
    public Die die
    {
        get
        {
            return _die;
        }
        set
        {
            _die = value;
            faces = new Face[_die.faces.Length];
            for (int loop = 0; loop < faces.Length; loop++)
            {
                Die.Face face = _die.faces[loop];
                faces[loop] = new Face(
                    face.effect,
                    face.damage,
                    face.armor,
                    this);
            }
            _health = _die.health;
        }
    }

    /// <summary>
    /// True when the die is alive by reported health and at least one face, not only the current
    /// one, still has armor.
    /// </summary>
    public bool hasArmoredFace
    {
        get
        {
            if (health <= 0) return false;
            bool result = false;
            foreach (Face face in faces)
            {
                if (face.armor > 0) result = true;
            }
            return result;
        }
    }

    /// <summary>
    /// Pending completion for Sink or Raise. Update moves the die only while this is non-null, so a
    /// Sink or Raise given null would never move.
    /// </summary>
    private System.Action callback;

    /// <summary>
    /// Local position that Update moves toward; Sink and Raise change only its y.
    /// </summary>
    private Vector3 target;

    private void Update()
    {
        if (callback != null)
        {
            // Moves diceSinkSpeed units per unscaled second, but stands still while Time.timeScale
            // is zero, so pausing halts sinking and raising.
            float step = Time.timeScale > 0f ? DiceManager.instance.diceSinkSpeed * Time.unscaledDeltaTime : 0f;
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, step);
            if (transform.localPosition.Equals(target))
            {
                // The field is cleared before the callback runs, so a callback that starts a new
                // Sink or Raise keeps its new callback.
                System.Action done = callback;
                callback = null;
                done();
            }
        }
    }

    /// <summary>
    /// Example: with reported health 5, health -= 3 gives a delta of -3. After the fixed update,
    /// _health goes from 2 to -1, and because it was above zero before, the death branch runs once.
    /// A later hit on a dead die skips that branch because the previous value is not above zero.
    /// </summary>
    private IEnumerator UpdateHealth(int healthDelta)
    {
        yield return new WaitForFixedUpdate();
        _health += healthDelta;

        // check if die is dying
        if (_health <= 0 && _health - healthDelta > 0)
        {
            GameObject indicator = Instantiate(DiceManager.instance.deadDieIndicatorPrefab, gameObject.transform);
            ParticleSystem[] systems = indicator.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem system in systems)
            {
                ParticleSystem.MainModule main = system.main;
                // Dividing by DiceManager.instance.timeScale sets the particle rate against that
                // global scale; at timeScale 0.5 they run twice as fast.
                main.simulationSpeed /= DiceManager.instance.timeScale;
            }
            indicator.transform.position = gameObject.transform.position + Vector3.up;
            indicator.transform.rotation = Quaternion.identity;
            // Turning the collider into a trigger and fading the die to half alpha in its set
            // color mark it as dead.
            gameObject.GetComponent<BoxCollider>().isTrigger = true;
            gameObject.GetComponent<MeshRenderer>().material.color = new Color(
                die.set.color[0],
                die.set.color[1],
                die.set.color[2],
                0.5f);
            for (int loop = 0; loop < faces.Length; loop++)
            {
                Face face = faces[loop];
                face.border.SetActive(false);
                face.damageObject.SetActive(false);
                face.armorObject.SetActive(false);
                face.effectObject.SetActive(false);
                face.healthObject.SetActive(true);
                face.icon.GetComponent<MeshRenderer>().material = die.icons.brokenFaceMaterial;
                face.healthObject.GetComponent<TextMeshPro>().text = "0";
            }
            // Point awards run only after the effect removal time has passed and
            // TutorialManager.DieKilled invokes its callback.
            Action finalCallback = () =>
            {
                TutorialManager.DieKilled(() =>
                {
                    // The dead die belonged to the player when it is in the player's states.
                    bool playerLostDie = Array.IndexOf(PhaseManager.player.states, this) > -1;
                    Vector3 position = transform.position + Vector3.up * 5;
                    // rewardKillingDie gives a point to the side that killed the die, and
                    // rewardDieKilled gives one to the side that lost it. addDeadDiceToMax raises
                    // the losing side's maxPoints by one.
                    if (PointsManager.instance.rewardKillingDie)
                    {
                        PointsManager.SpawnPoint(position, (playerLostDie ? PhaseManager.opponent : PhaseManager.player));
                    }
                    if (PointsManager.instance.rewardDieKilled)
                    {
                        PointsManager.SpawnPoint(position, (playerLostDie ? PhaseManager.player : PhaseManager.opponent));
                    }
                    if (PointsManager.instance.addDeadDiceToMax)
                    {
                        Player player = playerLostDie ? PhaseManager.player : PhaseManager.opponent;
                        player.maxPoints++;
                    }
                });
            };
            // RemoveEffects plays its removal visuals and returns the longest of their durations
            // before the list is cleared. Clearing first would make it return 0 and skip every
            // removal.
            PhaseManager.Delay(RemoveEffects(), finalCallback);
            effects.Clear();
            SoundsManager.PlaySound(SoundsManager.instance.dieDeathSounds, gameObject.transform.position);
        }

        // update the health displayed on faces
        for (int loop = 0; loop < faces.Length; loop++)
        {
            Face face = faces[loop];
            // Negative base health is displayed as 0.
            face.healthObject.GetComponent<TextMeshPro>().text = Mathf.Max(0, _health).ToString();
        }

        Tooltip tooltip = GetComponent<Tooltip>();
        if (tooltip != null)
        {
            tooltip.UpdateHealth(_health);
        }
    }

    /// <summary>
    /// Starts the rotation and returns its estimated time: the angle divided by the coroutine's
    /// rate of diceRotateSpeed / 2 degrees per second, scaled by DiceManager.instance.timeScale.
    /// Example: 90 degrees at speed 180 and timeScale 1 gives 1 second. The rotation table is keyed
    /// first by the number of faces, then by the face index.
    /// </summary>
    public float RotateDie(int face)
    {
        StartCoroutine(_RotateDie(face));
        return Quaternion.Angle(transform.rotation, DiceManager.dieFaceRotations[faces.Length][face]) / (DiceManager.instance.diceRotateSpeed / DiceManager.instance.timeScale / 2);
    }

    private IEnumerator _RotateDie(int face)
    {
        Quaternion targetRotation = DiceManager.dieFaceRotations[faces.Length][face];
        while (true)
        {
            var step = Time.timeScale > 0f ? DiceManager.instance.diceRotateSpeed * Time.unscaledDeltaTime / 2 : 0f;
            // Completion is tested before rotating, so the final RotateTowards call lands on the
            // target because the remaining angle is under one step. Paused time gives a step of 0
            // and keeps the loop waiting.
            bool rotationComplete = Quaternion.Angle(transform.rotation, targetRotation) < step;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, step);
            if (rotationComplete) break;
            yield return null;
        }
        // face is set only after the rotation ends, so the face value and tooltip change when the
        // die visibly lands.
        this.face = face;
    }

    public void FixPositions()
    {
        foreach (Face face in faces)
        {
            face.FixPositions();
        }
    }

    /// <summary>
    /// Lowers the die to local y 0. The returned 1 / diceSinkSpeed is the time to cover one unit,
    /// the distance between the raised and sunk heights; speed 2 gives 0.5 seconds. Calling this
    /// while a move is pending logs an error and then replaces the pending target and callback.
    /// </summary>
    public float Sink(Action callback)
    {
        target = transform.localPosition;
        target.y = 0;
        if (this.callback != null)
        {
            Debug.LogError("Attempted to raise while already raising or sinking.");
        }
        this.callback = callback;
        return 1 / DiceManager.instance.diceSinkSpeed;
    }

    /// <summary>
    /// Raises the die to local y 1, with the same timing and pending-move rule as Sink.
    /// </summary>
    public float Raise(Action callback)
    {
        target = transform.localPosition;
        target.y = 1;
        if (this.callback != null)
        {
            Debug.LogError("Attempted to raise while already raising or sinking.");
        }
        this.callback = callback;
        return 1 / DiceManager.instance.diceSinkSpeed;
    }

    /// <summary>
    /// Reapplies each attached effect's visuals. The effects play together, so the result is the
    /// longest duration, or 0 with no effects.
    /// </summary>
    public float AddEffects()
    {
        float time = 0;
        foreach (LingeringEffect.EffectState state in effects)
        {
            time = Mathf.Max(time, state.Add(this));
        }
        return time;
    }

    /// <summary>
    /// Plays each effect's removal without detaching it from effects, and returns the longest
    /// duration.
    /// </summary>
    public float RemoveEffects()
    {
        float time = 0;
        foreach (LingeringEffect.EffectState state in effects)
        {
            time = Mathf.Max(time, state.Remove(this));
        }
        return time;
    }

    public override string ToString()
    {
        return "DieState (" + die.name + ", " + currentFace.damage + ":" + currentFace.armor + ")";
    }

}
