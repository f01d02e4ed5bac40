/*
 * An asset holding the materials and sprites for a die face's unbroken and broken looks.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Data/FaceIcons")]
public class FaceIcons : ScriptableObject {
    public Material unbrokenFaceMaterial;
    public Material brokenFaceMaterial;
    public Sprite unbrokenFaceSprite;
    public Sprite brokenFaceSprite;
}
