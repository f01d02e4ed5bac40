/*
 * Fills static lookup tables shared by every instance: effect objects keyed by lowercase name, and
 * icon materials and sprites keyed by the names in the inspector-set effectIcons array. Each table
 * is filled only while empty, so the first manager to wake with entries decides their contents.
 * Prefabs and tuning values stay per-instance, and instance exposes the last manager to wake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiceEffectsManager : MonoBehaviour
{
    public static DiceEffectsManager instance;

    /// <summary>
    /// Static, so the tables outlive the component that filled them.
    /// </summary>
    public static Dictionary<string, Effect> effectsDictionary = new Dictionary<string, Effect>();
    public static Dictionary<string, Material> effectIconsDictionary = new Dictionary<string, Material>();
    public static Dictionary<string, Sprite> effectIconSpritesDictionary = new Dictionary<string, Sprite>();

    public enum Effects
    {
        None,
        Heal,
        Lock,
        Snipe,
        Wave,
        Freeze,
        MagicMissile,
        Swap,
    };

    /// <summary>
    /// One inspector entry; its name keys both icon tables.
    /// </summary>
    [Serializable]
    public struct MaterialKey
    {
        public string name;
        public Material material;
        public Sprite sprite;
    }

    public GameObject healPrefab;
    public GameObject snipePrefab;
    public GameObject wavePrefab;
    public GameObject freezePrefab;
    public GameObject missilePrefab;
    public GameObject missileImpactPrefab;
    public MaterialKey[] effectIcons;

    [Tooltip("How much the heal effect heals dice for")]
    public int healAmount = 2;
    [Tooltip("How much the snipe effect damages dice for")]
    public int snipeAmount = 2;
    [Tooltip("How many missiles are launched by magic missiles")]
    public int missileCount = 3;
    [Tooltip("How much damage each magic missile does")]
    public int missileDamage = 1;

    void Awake()
    {
        instance = this;

        // Load effects
        if (effectsDictionary.Count == 0)
        {
            // The empty-check keeps a second Awake from calling Add with existing keys, which
            // would throw.
            effectsDictionary.Add("heal", new Heal());
            effectsDictionary.Add("lock", new Lock());
            effectsDictionary.Add("snipe", new Snipe());
            effectsDictionary.Add("wave", new Wave());
            effectsDictionary.Add("freeze", new Freeze());
            effectsDictionary.Add("magicmissile", new MagicMissile());
            effectsDictionary.Add("swap", new Swap());
            effectsDictionary.Add("invincible", new Invincible());
        }

        // Load effect icons
        if (effectIconsDictionary.Count == 0)
        {
            // Only the icon-material table's count is checked; the sprite table is filled in step
            // with it. An empty effectIcons array leaves both empty, so the next Awake tries
            // again, and duplicate names in the array make Add throw.
            for (int i = 0; i < effectIcons.Length; i++)
            {
                effectIconsDictionary.Add(effectIcons[i].name, effectIcons[i].material);
                effectIconSpritesDictionary.Add(effectIcons[i].name, effectIcons[i].sprite);
            }
        }
    }
}
