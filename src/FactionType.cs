/// <summary>
/// The player's faction. The names are the server's faction ids, so ToString gives the id that
/// ChangeFaction sends, and a reply's faction id parses back by name.
/// </summary>
public enum FactionType
{
	NONE,
	UMBR,
	KNTS,
	HLFR
}
