/*
 * Animates one die lunging at a target die, resolves the hit at the end of the lunge, then returns
 * the attacker. Start raises both dice and queues Begin. Update advances time and runs whichever
 * step delegate is current: a no-op first, then Attacking, then Returning, then a no-op again.
 * Impact handles the damage popup, camera shake, particles and sound. Finish sinks both dice,
 * restores the attacker's pose, shows its recoil damage, then passes callback to TutorialManager
 * and removes this component.
 */
using UnityEngine;
using System;

public class Attack : MonoBehaviour {
    const float attackDuration = 0.5f;
    const float returnDuration = 0.5f;

    Vector3 begin, end;
    float time;
    Quaternion startRotation;
    Vector3 startPosition;
    int damageDealt;
    DieState attacker;
    public DieState target;
    System.Action state;
    public System.Action impact;
    public System.Action callback;
    public bool isAttackingOpponent;
    void Start() {
        begin = transform.position;
        attacker = GetComponent<DieState>();
        attacker.Raise(Begin);
        target.Raise(() => { });
        state = () => { };
    }

    void Update() {
        // Time is unscaled, so the pause has to be checked here; while timeScale is zero the
        // animation stalls instead of running on.
        if (Time.timeScale == 0)
            return;

        time += Time.unscaledDeltaTime;
        state();
    }

    void Attacking() {
        float progress = System.Math.Min(time / attackDuration, 1);
        // Squaring progress eases the motion in: halfway through the duration, the die has covered
        // a quarter of the distance.
        transform.position = Vector3.Lerp(begin, end, progress * progress);
        if (time > attackDuration) {
            Impact();
        }
    }

    void Returning() {
        float progress = System.Math.Min(time / returnDuration, 1);
        transform.position = Vector3.Lerp(end, begin, progress * progress);
        if (time > returnDuration) {
            Finish();
        }
    }

    void Begin() {
        // RemoveEffects returns how long to wait before moving. The begin position is re-read
        // here, after the raise, rather than kept from Start.
        PhaseManager.Delay(attacker.RemoveEffects(), () => {
            time = 0;
            state = Attacking;
            begin = startPosition = transform.position;
            startRotation = transform.rotation;
            // The end point is one unit above the target and offset one unit on z: -1 when
            // attacking the opponent, +1 otherwise.
            end = target.transform.position + new Vector3(0, 1, isAttackingOpponent ? -1 : 1);
        });
    }

    void Impact() {
        state = Returning;
        time = 0;
        // Lower Armor, Deal Damage
        damageDealt = System.Math.Min(attacker.currentFace.armor, target.currentFace.armor > 0 ? target.currentFace.damage : 0);
        impact();
        // The popup shows the attacker's damage capped by the target's armor, or by its health
        // once armor is 0. For example, damage 4 against armor 2 shows -2. It reads the target
        // face after impact() has run.
        Damage(target.transform, Math.Min(target.currentFace.armor > 0 ? target.currentFace.armor : target.health, attacker.currentFace.damage));
        float force = attacker.currentFace.damage;
        CameraShake._instance.Shake(force, (target.transform.position - begin).normalized);
        var impactEffect = UnityEngine.Object.Instantiate(DiceManager.instance.impactPrefab, target.transform);
        var impactPosition = impactEffect.transform.position;
        impactPosition.y++;
        impactEffect.transform.position = impactPosition;
        impactEffect.transform.rotation = Quaternion.identity;
        var lifetime = 0f;
        // The effect object is destroyed once its longest child system has finished, measured as
        // duration plus maximum start lifetime.
        foreach (var particle in impactEffect.GetComponentsInChildren<ParticleSystem>()) {
            var main = particle.main;
            lifetime = Mathf.Max(lifetime, main.duration + main.startLifetime.constantMax);
        }
        UnityEngine.Object.Destroy(impactEffect, lifetime);
        AudioClip[] clips = null;
        // A sword picks its sound by what it hits: flesh when the target face has no armor,
        // otherwise the target's slot. Every other attacker picks by its own slot, and Helmet
        // shares the default branch.
        if (attacker.die.slot == Die.Slot.Sword) {
            if (target.currentFace.armor == 0) {
                clips = SoundsManager.instance.swordOnFleshSounds;
            } else {
                switch (target.die.slot) {
                    case Die.Slot.Sword:
                        clips = SoundsManager.instance.swordOnSwordSounds;
                        break;
                    case Die.Slot.Shield:
                        clips = SoundsManager.instance.swordOnShieldSounds;
                        break;
                    default:
                        clips = SoundsManager.instance.swordOnArmorSounds;
                        break;
                }
            }
        } else {
            switch (attacker.die.slot) {
                case Die.Slot.Helmet:
                default:
                    clips = SoundsManager.instance.helmetAttackSounds;
                    break;
                case Die.Slot.Torso:
                    clips = SoundsManager.instance.torsoAttackSounds;
                    break;
                case Die.Slot.Boots:
                    clips = SoundsManager.instance.bootAttackSounds;
                    break;
                case Die.Slot.Shield:
                    clips = SoundsManager.instance.shieldAttackSounds;
                    break;
            }
        }
        if (clips != null) {
            SoundsManager.PlaySound(clips, target.transform.position);
        }
    }

    void Finish() {
        // Clearing the step delegate stops Update from moving the die while the sinks run.
        state = () => { };
        attacker.Sink(() => {
            transform.rotation = startRotation;
            transform.position = startPosition;
            Damage(transform, damageDealt);
            // Destroy(this) removes only this component, not the die object.
            PhaseManager.Delay(attacker.AddEffects(), () => {
                TutorialManager.Attack(callback);
            });
            Destroy(this);
        });
        target.Sink(() => { });
    }

    void Damage(Transform transform, int amount) {
        // A zero amount shows no popup.
        if (amount == 0) { return; }
        var indicatorRoot = new GameObject("Damage Indicator");
        indicatorRoot.transform.position = transform.position + Vector3.up * 2;
        var indicator = Instantiate(DiceManager.instance.damagePrefab, indicatorRoot.transform);
        indicator.GetComponentInChildren<TMPro.TextMeshPro>().text = "-" + amount;
        var controller = indicator.GetComponent<Animator>().runtimeAnimatorController;
        // The popup root is destroyed after the clip named Fade Out-Up ends. If no clip has that
        // name, nothing here destroys it.
        foreach (var clip in controller.animationClips) {
            if (clip.name == "Fade Out-Up") {
                Destroy(indicatorRoot, clip.length);
                return;
            }
        }
    }
}
