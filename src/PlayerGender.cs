/// <summary>
/// The player's gender, which picks the voice of hunt sounds.
/// </summary>
public enum PlayerGender
{
	Male,
	Female
}
