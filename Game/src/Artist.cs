/// <summary>
/// Plain holder for an artist's name, kept in one public field.
/// </summary>
public class Artist
{
	public string Name;
}
