using JsonFx.Json;

/// <summary>
/// The player's settings on this device (music, sound, language, a heart owed back), kept in the
/// user file GameSetting.json.
/// </summary>
public class GameSetting
{
	private const string SETTING_FILE = "GameSetting";

	public static GameSetting inst;

	public bool musicOn = true;
	public bool soundOn = true;
	// "default" takes the system language.
	public string languageCode = "default";
	// A heart owed to the player, given back on the next map visit or win.
	public bool ReturnHeart;

	public static void LoadGameSetting()
	{
		string text = FileManager.LoadUserFile(SETTING_FILE + ".json");
		inst = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<GameSetting>(text);
		if (inst == null)
		{
			inst = new GameSetting();
		}
	}

	public static void Save()
	{
		FileManager.SaveJson(inst, SETTING_FILE, false);
	}

	// The title's debug menu (OnGUI) asks from the first frame, before Main loads the settings.
	public static bool GetSwtich(GameSettingSwtichType type)
	{
		if (inst == null)
		{
			LoadGameSetting();
		}
		return type == GameSettingSwtichType.Music ? inst.musicOn : inst.soundOn;
	}

	public static void SetSwitch(GameSettingSwtichType type, bool isOn)
	{
		if (type == GameSettingSwtichType.Music)
		{
			inst.musicOn = isOn;
		}
		else
		{
			inst.soundOn = isOn;
		}
		Save();
	}
}
