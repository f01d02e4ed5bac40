/*
 * An asset pairing a material and a sprite for a portrait.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Data/Portrait")]
public class Portrait : ScriptableObject {
	public Material material;
	public Sprite sprite;
}
