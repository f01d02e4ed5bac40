/*
 * An asset that groups dice under a shared name and color, with an effect cost plus the icon,
 * prefab and description that represent the set in the inventory.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Data/DieSet")]
public class DieSet : ScriptableObject {
    public string name;
    public Color color;
    public int dieEffectCost;
    [Tooltip("Icon to place on the dice set die in the inventory system")]
    public Material inventoryIcon;
    [Tooltip("Prefab of the die to represent the dice set in the inventory system")]
    public GameObject inventoryPrefab;
    [TextArea(3, 10)]
    public string description;
}
