/// <summary>
/// Picks which setting GetSwtich and SetSwitch use: music or sound.
/// </summary>
public enum GameSettingSwtichType
{
	Music,
	Sound
}
