using UnityEngine;

/// <summary>
/// Shared colours. Block colour ids: 0 green, 1 yellow, 2 magenta, 3 blue, 4 red (weakest to strongest
/// band in TrafficGenerator), 5 grey stone, 6 the highway colour, 7 its inverse, 8 white.
/// </summary>
public static class GlobalColors
{
	/// <summary>
	/// Track palette from the lowest pitch (climbing, calm) to the highest (falling, intense); Highway
	/// blends it by each ring's slope.
	/// </summary>
	public static Color[] trackColors = {
		new Color(0.5f, 0f, 1f),
		new Color(0f, 0.4f, 1f),
		new Color(0f, 1f, 0.3f),
		new Color(1f, 0.9f, 0f),
		new Color(1f, 0.1f, 0f)
	};

	static readonly Color[] blockColors = {
		new Color(0f, 1f, 0.2f),
		new Color(1f, 0.9f, 0f),
		new Color(1f, 0f, 1f),
		new Color(0f, 0.4f, 1f),
		new Color(1f, 0.1f, 0f),
		new Color(0.4f, 0.4f, 0.4f),
		Color.clear,
		Color.clear,
		Color.white
	};

	static readonly Color[] eliteColors = {
		new Color(0f, 1f, 1f),
		new Color(0f, 1f, 1f),
		new Color(0.6f, 0f, 1f),
		new Color(1f, 0.5f, 0f),
		new Color(1f, 0f, 0.3f),
		new Color(0.25f, 0.25f, 0.25f),
		Color.clear,
		Color.clear,
		Color.white
	};

	/// <summary>
	/// The track colour at the playhead, blended between its ring and the next; white before a track exists.
	/// </summary>
	public static Color HighwayColor
	{
		get
		{
			TrackServer.Node[] rings = Highway.Instance.rings;
			if (rings == null || rings.Length == 0)
			{
				return Color.white;
			}
			SongSync.HighwayPosition playhead = SongSync.Playhead;
			int next = Mathf.Min(playhead.iNextRing, rings.Length - 1);
			return Color.Lerp(rings[playhead.iCurrentRing].color, rings[next].color, playhead.fRingLerp);
		}
	}

	public static Color HighwayColorInverse
	{
		get
		{
			Color c = HighwayColor;
			return new Color(1f - c.r, 1f - c.g, 1f - c.b, c.a);
		}
	}

	static Color FromPalette(Color[] palette, int colorID)
	{
		if (colorID == 6)
		{
			return HighwayColor;
		}
		if (colorID == 7)
		{
			return HighwayColorInverse;
		}
		return palette[colorID];
	}

	public static Color GetColorFromColorID(int colorID)
	{
		return FromPalette(blockColors, colorID);
	}

	public static Color GetBlockColorFromColorID(int colorID)
	{
		return FromPalette(blockColors, colorID);
	}

	public static Color GetEliteColorFromID(int colorID)
	{
		return FromPalette(eliteColors, colorID);
	}

	/// <summary>
	/// The colour's luminance as a grey of the same alpha.
	/// </summary>
	public static Color GetGreyscaleFromColor(Color color)
	{
		float grey = 0.299f * color.r + 0.587f * color.g + 0.114f * color.b;
		return new Color(grey, grey, grey, color.a);
	}
}
