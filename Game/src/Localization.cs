/// <summary>
/// Text lookup for shown strings. No translations exist, so a text is its own key.
/// </summary>
public static class Localization
{
	public static string localize(string key)
	{
		return key;
	}
}
