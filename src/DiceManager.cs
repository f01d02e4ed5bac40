using System.Collections.Generic;
using UnityEngine;

public class DiceManager : MonoBehaviour
{
	public static DiceManager instance;

    [Tooltip("Whether or not to allow a player to use abilities multiple times per turn")]
    public bool allowMultipleEffectsPerTurn;
    [Tooltip("Whether or not to allow a single die face use its ability multiple times per turn")]
    public bool allowMultipleEffectsPerFace;

    public GameObject textPrefab;
    public GameObject borderPrefab;
    public GameObject iconPrefab;
    public GameObject deadDieIndicatorPrefab;
    public GameObject impactPrefab;
    public GameObject damagePrefab;
    public GameObject pointsPrefab;
    public GameObject tooltipPrefab;
    public GameObject tooltipTextPrefab;
    public GameObject tooltipNumberPrefab;
    public GameObject tooltipImagePrefab;
    public GameObject tooltipIconPrefab;
    public Sprite diceBorderSprite;
    private Die[] dice;

    [Tooltip("How much force to apply to the dice in a random direction when rolling")]
    public float diceForce = 100f;
    [Tooltip("How much movement a die can have and still be considered \"still\"")]
    public float diceMovementThreshold = 0.01f;
    [Tooltip("How long (in seconds) a die needs to be still before being considered finished rolling")]
    public float diceStillnessDuration = 0.2f;
    [Tooltip("How quickly dice return to their original position after rolling")]
    public float diceReturnSpeed = 50f;
    [Tooltip("How quickly dice sink into the ground after returning to their original position")]
    public float diceSinkSpeed = 5f;
    [Tooltip("How quickly dice orient themselves after rolling")]
    public float diceRotateSpeed = 500f;
    [Tooltip("Degrees off a die can be before counting as cocked")]
    public float cockedDieThreshold = 10f;
    [Tooltip("When throwing up dice, we make sure its not within this many degrees of straight up")]
    public float thrownUpwardsThreshold = 10f;
    [Tooltip("When placing dice onto the player glyph, how far apart any two adjacent dice are")]
    public float glyphDiceDistance = 1.8f;
    [Tooltip("How fast the game runs, where 1.0 is normal speed. Does not effect UI animations.")]
    public float timeScale = 1.0f;

    //
    // Unity Methods
    //

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Set timeScale in the beginning
        Time.timeScale = timeScale; 

        // These are static, so they are filled only once across scenes. The key is the number of
        // sides, and only 6-sided dice are defined.
        if (dieFaces.Count == 0)
        {
            // Map die side counts to the local direction each face points in
            dieFaces.Add(6, new Vector3[] {Vector3.up, Vector3.forward, Vector3.right, Vector3.left, Vector3.back, Vector3.down});
        }

        // Rotation values to apply to die to lay it perfectly flat.
        // Purposfully inverted from dieFaces, so that we lay it flat, then check dieFaces to get the value we care about
        if (dieFaceRotations.Count == 0)
        {
            // The index must match dieFaces: rotation i lays the die so that face i points up.
            dieFaceRotations.Add(6, new Quaternion[] {
                Quaternion.Euler(0, 0, 0),
                Quaternion.Euler(-90, 0, 180),
                Quaternion.Euler(0, 90, 90),
                Quaternion.Euler(0, -90, -90),
                Quaternion.Euler(90, 0, 0),
                Quaternion.Euler(0, 180, 180)
            });
        }
        // Load in All Prefab Dice That Exist Across all games.
        Object[] loaded = Resources.LoadAll("Dice", typeof(Die));
        dice = new Die[loaded.Length];
        for (int i = 0; i < dice.Length; i++)
        {
            dice[i] = (Die)loaded[i];
        }

        if (PlayerManager.inventory == null)
        {
            PlayerManager.ReadPlayerData();
        }
    }

    public static Die Get(string name)
    {
        foreach(Die die in instance.dice)
        {
            if (die.name == name)
                return die;
        }

        Debug.LogError("Could not find die with name " + name);

        // An unknown name logs an error and falls back to the first die. This throws if no dice
        // were loaded.
        return instance.dice[0];
    }

    public static Die[] Get(string[] names)
    {
        Die[] list = new Die[names.Length];
        for(int i = 0; i < names.Length; i++)
        {
            list[i] = Get(names[i]);
        }
        return list;
    }

    // This is used by Die.cs, Rollable.cs and FirstTurnDie.cs. Kind of pulls double duty as enum, array, and rotation checker for specific die sides
    public static Dictionary<int, Vector3[]> dieFaces = new Dictionary<int, Vector3[]>();

    public static Dictionary<int, Quaternion[]> dieFaceRotations = new Dictionary<int, Quaternion[]>();
}
