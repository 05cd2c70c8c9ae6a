/// <summary>
/// A song the player can ride. Paths starting "http" are streamed songs; specialPath then names
/// the local copy once SongLoader has downloaded it.
/// </summary>
public class Song
{
	public string Name;
	public Artist artist = new Artist();
	public string Path;
	public string specialPath;
	public float DurationSeconds;
	public uint durationMilliseconds;
	public float specialDuration;
	public float sumsPerSecond;
	public double secondsPerStrength;

	public Song(string path)
	{
		Path = path;
		Name = System.IO.Path.GetFileNameWithoutExtension(path.Split('?')[0]);
		artist.Name = "Unknown Artist";
	}

	public string getSpecialPath()
	{
		return string.IsNullOrEmpty(specialPath) ? Path : specialPath;
	}
}
