using UnityEngine;
using System.Globalization;

/// <summary>
/// Persistent singleton with the player's coins (what the coin meter holds) and mystery points (the
/// mystery meter), both saved in KeychainPrefs as they change. Bucks are kept by GameValues; this only
/// passes buck changes on.
/// </summary>
public class PlayerStats : MonoBehaviour {

	const string coinsKey = "playerCoins";
	const string mysteryPointsKey = "playerMysteryPoints";

	private static PlayerStats myInstance = null;
	public static PlayerStats GetInstance { get { return myInstance; } }

	private float coins;
	private float mysteryPoints;

	public float Coins { get { return coins; } }
	public float MysteryPoints { get { return mysteryPoints; } }

	void Awake() {
		if (myInstance != null && myInstance != this) {
			Destroy(gameObject);
			return;
		}
		myInstance = this;
		DontDestroyOnLoad(gameObject);
		UpdateValues();
	}

	void OnDestroy() {
		if (myInstance == this) myInstance = null;
	}

	/// <summary>
	/// Rereads the saved values, after something else changed the store (a reset, a purchase).
	/// </summary>
	public void UpdateValues() {
		coins = KeychainPrefs.GetFloat(coinsKey, 0);
		mysteryPoints = KeychainPrefs.GetFloat(mysteryPointsKey, 0);
	}

	public void ModifyCoinValue(float delta) {
		SetCoins(coins + delta);
	}

	public void ModifyCoinValue(string delta) {
		ModifyCoinValue(float.Parse(delta, CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Sets and saves the coin total.
	/// </summary>
	public void SetCoinValue(int value) {
		SetCoins(value);
	}

	void SetCoins(float value) {
		coins = value;
		KeychainPrefs.SetFloat(coinsKey, coins);
	}

	public float AddMysteryPoints(float points) {
		SetMysteryPoints(mysteryPoints + points);
		return mysteryPoints;
	}

	public void SetMysteryPoints(float value) {
		mysteryPoints = value;
		KeychainPrefs.SetFloat(mysteryPointsKey, mysteryPoints);
	}

	/// <summary>
	/// Spent bucks come in negative.
	/// </summary>
	public void ModifyBuckValue(int delta, GameValues.ModifiedBuckType type) {
		GameValues.SaveModifiedBuckAmount(delta, type);
	}

	public void ModifyBuckValue(string delta, GameValues.ModifiedBuckType type) {
		ModifyBuckValue(int.Parse(delta, CultureInfo.InvariantCulture), type);
	}

	/// <summary>
	/// Nothing to keep: its callers credit the bucks through GameHandler.DollarsCollected.
	/// </summary>
	public void ModifiyEarnedBuckValue(int amount) {
	}

	/// <summary>
	/// At the end of a game: writes the store out.
	/// </summary>
	public void FinalCleanup() {
		KeychainPrefs.Save();
	}
}
