/*
 * Describes a die asset: its faces, stats, slot, set and prefab. Init spawns the prefab under a
 * parent, tints it with the set color and makes it kinematic. It then gives each face its
 * direction from DiceManager's table, picks a random starting face and rotates the die to show it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Die")]
public class Die : ScriptableObject {
   public enum Slot { Helmet, Torso, Boots, Shield, Sword }
   
    [System.Serializable]
    public class Face {
        [SerializeField] private DiceEffectsManager.Effects _effect;
        public string effect => _effect.ToString().ToLower();

        public int damage, armor;

    }

    public string name;
    public GameObject diePrefab;
    public int health;
    public Slot slot;
    public int cost;
    public FaceIcons icons;
    public DieSet set;
    [HideInInspector] public Face[] faces;

    public DieState Init(GameObject parent) {
        var die = Instantiate(diePrefab, parent.transform);
        die.GetComponent<MeshRenderer>().material.color = set.color;
        die.GetComponent<Rigidbody>().isKinematic = true;
        var state = die.GetComponent<DieState>();
        state.die = this;
        // The direction and rotation tables are indexed by the prefab's face count, while the loop
        // walks this asset's faces, so the two counts must match.
        var dirs = DiceManager.dieFaces[state.faces.Length];
        for (int i = 0; i < faces.Length; i++) {
            state.faces[i].Init(dirs[i], die);
        }
        state.face = Random.Range(0, state.faces.Length);
        die.transform.rotation = DiceManager.dieFaceRotations[state.faces.Length][state.face];
        return state;
    }

    public static Vector3 DirectionalToRotational(Vector3 directional) {
        // Forward crossed with itself is zero, so it gets an explicit half turn about y. Any other
        // unit direction maps to a 90-degree turn about the cross axis; for example, up gives (90,
        // 0, 0).
        if (directional.Equals(Vector3.forward)) {
            return new Vector3(0f, 180f, 0f);
        }
        return Vector3.Cross(directional, Vector3.forward) * 90f;
    }

    public override string ToString() {
        return name;
    }
}
