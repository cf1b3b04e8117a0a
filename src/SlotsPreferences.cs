using UnityEngine;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// The player's data, kept in a file under Application.persistentDataPath and read when first used.
/// </summary>
public class SlotsPreferences {
	private static SlotsPreferences instance;

	public static SlotsPreferences Instance {
		get {
			if(instance == null) {
				instance = new SlotsPreferences();
				instance.tryReadExternalData();
			}
			return instance;
		}
	}

	public float Credits = 1000;
	// 1 on, 0 muted.
	public int Sound = 1;
	public bool PlayerPrefsFirstTime = true;
	public string User;
	public bool HasLogInGplus;
	public short FreeCoinsIndex = 1;
	// Milliseconds: the last free-coins claim and the time until the next.
	public long LastTime;
	public long RechargePeriod = 4 * 60 * 60 * 1000;
	public int SpinCount, NextMiniGame, NextMiniGamePosition;
	public int[] MiniGameOrder;
	// The spins between mini-games for tiers 0, 1 and 2.
	public int[] miniGameTiers = {5, 10, 15};

	private string FilePath {
		get { return Path.Combine(Application.persistentDataPath, "player.json"); }
	}

	public void switchUser(string name) {
		User = name;
	}

	public void saveExternalData() {
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(this));
	}

	public void tryReadExternalData() {
		if(File.Exists(FilePath)) {
			JsonConvert.PopulateObject(File.ReadAllText(FilePath), this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
		}
	}
}
