/*
 * Every property getter goes through load, which returns the given default when no save exists
 * under its name, so a fresh install starts at 500 coins, 5 gems and 5 energy. Every setter writes
 * through save at once. No value is cached in memory, so each read asks ES2 again and two reads in
 * a row cost two loads. Names become file paths through LocalSaveConfig.GetSavePath, so renaming a
 * key makes the getter fall back to its default and the old save is ignored.
 */
using UnityEngine;
using System;

// The saved progress. Every value is read from and written to its own save through ES2, so it
// survives a restart; setters raise the matching On...Changed event when there is one.
public static class PlayerData {
	public static Action<int> OnCurrencyChanged;
	public static Action<int> OnGemChanged;
	public static Action<int> OnEnergyChanged;
	public static Action<int> OnUtilsAhead1000Changed;
	public static Action<int> OnUtilsAhead2500Changed;
	public static Action<int> OnUtilsResurrectChanged;
	public static Action<float> OnSoundVolumeChanged;

	public const int startingCoins = 500;
	public const int startingGems = 5;
	public const int startingEnergy = 5;

	/// <summary>
	/// Checks for the save first so that a missing one returns defaultValue without calling
	/// ES2.Load; for example, reading currency with no save gives startingCoins, 500. The default
	/// is returned only and is not written back.
	/// </summary>
	static T load<T>(string name, T defaultValue){
		string path = LocalSaveConfig.GetSavePath(name);
		if (!ES2.Exists(path, LocalSaveConfig.ES2Config)){
			return defaultValue;
		}
		return ES2.Load<T>(path, LocalSaveConfig.ES2Config);
	}

	/// <summary>
	/// Writes on every call with no batching, so a loop that sets a property many times writes that
	/// many times.
	/// </summary>
	static void save<T>(string name, T value){
		ES2.Save(value, LocalSaveConfig.GetSavePath(name), LocalSaveConfig.ES2Config);
	}

	// Currency
	public static int currency {
		get { return load("currency", startingCoins); }
		// The event is raised after the write and carries the new value, so a listener that reads
		// currency back gets the same number.
		set { save("currency", value); if (OnCurrencyChanged != null) OnCurrencyChanged(value); }
	}

	public static int gems {
		get { return load("gems", startingGems); }
		set { save("gems", value); if (OnGemChanged != null) OnGemChanged(value); }
	}

	public static int energy {
		get { return load("energy", startingEnergy); }
		set { save("energy", value); if (OnEnergyChanged != null) OnEnergyChanged(value); }
	}

	// Power-up levels
	public static int powerupBoost {
		get { return load("powerupBoost", 0); }
		set { save("powerupBoost", value); }
	}

	public static int powerupCoinValues {
		get { return load("powerupCoinValues", 0); }
		set { save("powerupCoinValues", value); }
	}

	public static int powerupInvisibility {
		get { return load("powerupInvisibility", 0); }
		set { save("powerupInvisibility", value); }
	}

	public static int powerupMagnet {
		get { return load("powerupMagnet", 0); }
		set { save("powerupMagnet", value); }
	}

	public static int powerupMegaCoin {
		get { return load("powerupMegaCoin", 0); }
		set { save("powerupMegaCoin", value); }
	}

	// Gear levels and equipped flags
	public static int utilsHelmet {
		get { return load("utilsHelmet", 0); }
		set { save("utilsHelmet", value); }
	}

	public static int utilsBoots {
		get { return load("utilsBoots", 0); }
		set { save("utilsBoots", value); }
	}

	public static int utilsShield {
		get { return load("utilsShield", 0); }
		set { save("utilsShield", value); }
	}

	/// <summary>
	/// Equipped flags default to true, so gear counts as equipped until false is saved.
	/// </summary>
	public static bool isUtilsHelmetEquipied {
		get { return load("isUtilsHelmetEquipied", true); }
		set { save("isUtilsHelmetEquipied", value); }
	}

	public static bool isUtilsBootsEquipied {
		get { return load("isUtilsBootsEquipied", true); }
		set { save("isUtilsBootsEquipied", value); }
	}

	public static bool isUtilsShieldEquipied {
		get { return load("isUtilsShieldEquipied", true); }
		set { save("isUtilsShieldEquipied", value); }
	}

	// Utilities stock
	public static int utilsAhead1000 {
		get { return load("utilsAhead1000", 0); }
		set { save("utilsAhead1000", value); if (OnUtilsAhead1000Changed != null) OnUtilsAhead1000Changed(value); }
	}

	public static int utilsAhead2500 {
		get { return load("utilsAhead2500", 0); }
		set { save("utilsAhead2500", value); if (OnUtilsAhead2500Changed != null) OnUtilsAhead2500Changed(value); }
	}

	public static int utilsResurrect {
		get { return load("utilsResurrect", 0); }
		set { save("utilsResurrect", value); if (OnUtilsResurrectChanged != null) OnUtilsResurrectChanged(value); }
	}

	// Characters; the starting character is always unlocked.
	public static bool getCharacterUnlocked(string charType){
		// The key is "char_" plus charType. With no save, the default is worked out on each read:
		// only the ownedChar of the scene's GameCharSceneSetting counts as unlocked. Saving false
		// for that character later overrides the default.
		return load("char_" + charType, charType == GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar);
	}

	public static void setCharacterUnlocked(string charType, bool unlocked){
		save("char_" + charType, unlocked);
	}

	public static string currentCharacter {
		// With no save, this also falls back to the scene's ownedChar, so it matches the character
		// that getCharacterUnlocked treats as unlocked.
		get { return load("currentCharacter", GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().ownedChar); }
		set { save("currentCharacter", value); }
	}

	// Scores
	public static int highestScore {
		get { return load("highestScore", 0); }
		set { save("highestScore", value); }
	}

	public static int lastRun {
		get { return load("lastRun", 0); }
		set { save("lastRun", value); }
	}

	public static int totalGames {
		get { return load("totalGames", 0); }
		set { save("totalGames", value); }
	}

	public static int pendToPostHighestScore {
		get { return load("pendToPostHighestScore", 0); }
		set { save("pendToPostHighestScore", value); }
	}

	// Settings
	public static float settingsSoundVolume {
		// Volume defaults to 1 and sensitivity to 0.5 until a value is saved.
		get { return load("settingsSoundVolume", 1f); }
		set { save("settingsSoundVolume", value); if (OnSoundVolumeChanged != null) OnSoundVolumeChanged(value); }
	}

	public static float settingsSensitivity {
		get { return load("settingsSensitivity", 0.5f); }
		set { save("settingsSensitivity", value); }
	}

	// Missions
	public static bool getMission(MissionsController.MissionList mission){
		// The key is "mission_" plus the enum member's name, so renaming a member makes its saved
		// flag unreachable. This class only reads these flags.
		return load("mission_" + mission, false);
	}

	public static bool lastTimeHaveSentAchievement {
		get { return load("lastTimeHaveSentAchievement", false); }
		set { save("lastTimeHaveSentAchievement", value); }
	}

	// Tutorials and first visits
	public static int currentRoadTutorialProgress {
		get { return load("currentRoadTutorialProgress", 0); }
		set { save("currentRoadTutorialProgress", value); }
	}

	public static bool isFirstTimeInCharStore {
		get { return load("isFirstTimeInCharStore", true); }
		set { save("isFirstTimeInCharStore", value); }
	}

	// Stored with the round-trip format so DateTime.Parse reads it back.
	public static string nextCollectStampTime {
		// With no save, this returns the present moment as round-trip text; that default is not
		// saved, so each read before the first set gives a new, later time.
		get { return load("nextCollectStampTime", TimeManager.GetCurrentDateTime().ToString("o")); }
		set { save("nextCollectStampTime", value); }
	}
}
