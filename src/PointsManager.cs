/*
 * Holds the scene's point-reward settings as a singleton reached through instance, and spawns
 * point objects. SpawnPoint instantiates DiceManager's points prefab, places it at a world
 * position and assigns the side it belongs to. PhaseManager calls SpawnPoint when a turn begins
 * and reads the per-round reward flags through instance.
 */
using UnityEngine;

public class PointsManager : MonoBehaviour {

	public static PointsManager instance;

	[Tooltip("Reward player with point for breaking an opponent die's face")]
	public bool rewardBreakingFace;
	[Tooltip("Reward player with point for killing an opponent's die")]
	public bool rewardKillingDie;
	[Tooltip("Reward player with point for having a die's face broken")]
	public bool rewardFaceBroken;
	[Tooltip("Reward player with point for having a die killed")]
	public bool rewardDieKilled;
	[Tooltip("Reward player with point every round")]
	public bool rewardPerRound;
	[Tooltip("Reward player with point for every dead die they have, every round")]
	public bool rewardPerDeadDiePerRound;
	[Tooltip("How many points the player can have at one time")]
	public int baseMaxPoints;
	[Tooltip("Whether to increment the max number of points every time one of your dice dies")]
	public bool addDeadDiceToMax;
	[Tooltip("How many points it costs to flip a die")]
	public int flipDieCost = 1;
	[Tooltip("How many points it costs to select which side of a die is face up")]
	public int selectFaceCost = 2;

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// This does not read instance, so it works without an awoken PointsManager, but it does need
	/// DiceManager.instance.
	/// </summary>
	public static void SpawnPoint(Vector3 position, Player player) {
		Point point = Instantiate(DiceManager.instance.pointsPrefab).GetComponent<Point>();
		point.transform.position = position;
		point.player = player;
	}
}
