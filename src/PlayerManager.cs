/*
 * Keeps the campaign state in static fields backed by PlayerPrefs: the player's dice, gold,
 * inventory, shop and current cutscene. On its first Start, a scene instance copies its serialized
 * defaults and portraits into the statics, loads saved data once and then removes itself. Each
 * setter writes straight to PlayerPrefs, and dice are stored as JSON arrays of their names.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour {

	public static Portrait playerPortrait;
	public static Portrait localOpponentPortrait;

	[SerializeField] Die[] startingDice;
	[SerializeField] Die[] startingShop;
	[SerializeField] string startingCutscene;

	private static Player _player;
	private static int _gold;
	private static Die[] _inventory;
	private static Die[] _shop;
	private static string _cutscene;

	private static Die[] _startingDice;
	private static Die[] _startingShop;
	private static string _startingCutscene;

	[SerializeField] Portrait _playerPortrait;
	[SerializeField] Portrait _localOpponentPortrait;

	/// <summary>
	/// The getter returns _player.Clone() rather than the stored instance. The setter replaces the
	/// stored player and saves its dice names.
	/// </summary>
	public static Player player {
		get { return _player.Clone(); }
		set {
			_player = value;
			SaveDice("player", _player.dice);
		}
	}
	public static int gold {
		get { return _gold; }
		set {
			_gold = value;
			PlayerPrefs.SetInt("gold", _gold);
		}
	}
	public static Die[] inventory {
		get { return _inventory; }
		set {
			_inventory = value;
			SaveDice("inventory", _inventory);
		}
	}
	public static Die[] shop {
		get { return _shop; }
		set {
			_shop = value;
			SaveDice("shop", _shop);
		}
	}
	public static string cutscene {
		get { return _cutscene; }
		set {
			_cutscene = value;
			PlayerPrefs.SetString("cutscene", _cutscene);
		}
	}

	/// <summary>
	/// This stays true while the saved cutscene still equals the starting one.
	/// </summary>
	public static bool needsTutorial { get { return cutscene == _startingCutscene; } }

	/// <summary>
	/// Each static is filled only while it is null, so only the first instance's serialized values
	/// are kept. Destroy(this) removes just this component, not its GameObject.
	/// </summary>
	public void Start() {
		if (_startingDice == null) _startingDice = startingDice;
		if (_startingShop == null) _startingShop = startingShop;
		if (_startingCutscene == null) _startingCutscene = startingCutscene;
		if (playerPortrait == null) playerPortrait = _playerPortrait;
		if (localOpponentPortrait == null) localOpponentPortrait = _localOpponentPortrait;
		if (_player == null) ReadPlayerData();
		Destroy(this);
	}

	/// <summary>
	/// This returns without loading when no PlayerManager has set the starting dice yet. Missing
	/// keys fall back to the starting dice, 10 gold, copies of the starting inventory and shop
	/// arrays, and the starting cutscene.
	/// </summary>
	public static void ReadPlayerData() {
		if (_startingDice == null) {
			return;
		}
		if (PlayerPrefs.HasKey("player")) {
			_player = Player.Create(JsonUtility.FromJson<DiceWrapper>(PlayerPrefs.GetString("player")).dice);
		} else {
			_player = new Player { dice = _startingDice };
		}

		if (PlayerPrefs.HasKey("gold")) {
			_gold = PlayerPrefs.GetInt("gold");
		} else {
			_gold = 10;
		}

		if (PlayerPrefs.HasKey("inventory")) {
			_inventory = DiceManager.Get(JsonUtility.FromJson<DiceWrapper>(PlayerPrefs.GetString("inventory")).dice);
		} else {
			// The starting dice are copied into a new array, so assigning entries in the inventory
			// leaves the starting set intact.
			_inventory = new Die[_startingDice.Length];
			System.Array.Copy(_startingDice, _inventory, _startingDice.Length);
		}

		if (PlayerPrefs.HasKey("shop")) {
			_shop = DiceManager.Get(JsonUtility.FromJson<DiceWrapper>(PlayerPrefs.GetString("shop")).dice);
		} else {
			_shop = new Die[_startingShop.Length];
			System.Array.Copy(_startingShop, _shop, _startingShop.Length);
		}

		if (PlayerPrefs.HasKey("cutscene")) {
			_cutscene = PlayerPrefs.GetString("cutscene");
		} else {
			_cutscene = _startingCutscene;
		}
	}

	public static void SaveDice(string name, Die[] dice) {
		string[] diceNames = new string[dice.Length];
		for (int i = 0; i < diceNames.Length; i++) {
			diceNames[i] = dice[i].name;
		}
		PlayerPrefs.SetString(name, JsonUtility.ToJson(new DiceWrapper { dice = diceNames }));
	}

	/// <summary>
	/// The names are wrapped in a struct because JsonUtility serializes objects, not bare arrays.
	/// </summary>
	struct DiceWrapper {
		public string[] dice;
	}
}
