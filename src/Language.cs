/// <summary>
/// The languages the game has texts for. Each one names a file in Resources/Languages.
/// </summary>
public enum Language
{
	English
}
