/*
 * Checks how SongSync.HighwayPosition turns a time into a current ring, a next ring and a lerp
 * fraction. The rings come from the shared Highway.Instance.rings, which MakeRings replaces, with
 * the rings spaced 3 units apart along z.
 */
using UnityEngine;
using Xunit;

public class PlayheadTests
{
	static void MakeRings(params float[] seconds)
	{
		TrackServer.Node[] rings = new TrackServer.Node[seconds.Length];
		for (int i = 0; i < rings.Length; i++)
		{
			rings[i].seconds = seconds[i];
			rings[i].pos = new Vector3(0f, 0f, 3f * i);
			rings[i].rot = Quaternion.identity;
		}
		Highway.Instance.rings = rings;
	}

	static void AssertAt(SongSync.HighwayPosition p, int current, int next, float lerp)
	{
		Assert.Equal(current, p.iCurrentRing);
		Assert.Equal(next, p.iNextRing);
		Assert.Equal(lerp, p.fRingLerp, 4);
		Assert.Equal(current + lerp, p.ringPos, 4);
	}

	[Fact]
	public void InitClampsToTheTrackAndInitUnsafeDoesNot()
	{
		MakeRings(0f, 1f, 2f, 3f, 4f);
		SongSync.HighwayPosition p = new SongSync.HighwayPosition();
		p.Init(2.25f);
		AssertAt(p, 2, 3, 0.25f);
		p.Init(-3f);
		AssertAt(p, 0, 1, 0f);
		p.Init(10);
		AssertAt(p, 4, 4, 0f);
		// InitUnsafe takes the value as a ring position and does not clamp it, so 10.5 gives rings
		// 10 and 11 even though the track has only five rings.
		p.InitUnsafe(10.5f);
		AssertAt(p, 10, 11, 0.5f);
	}

	[Fact]
	public void PlayheadFollowsSongTimeBetweenRings()
	{
		MakeRings(0f, 0.5f, 1f, 2f, 3f);
		// 0.75 s falls between ring 1 (0.5 s) and ring 2 (1 s), giving a lerp of 0.25 / 0.5 = 0.5;
		// the interpolated z is then 3 × 1.5 = 4.5.
		SongSync.Update(0.75f);
		AssertAt(SongSync.Playhead, 1, 2, 0.5f);
		Assert.Equal(0.75f, SongSync.Playhead.songPos);
		Assert.Equal(4.5f, Highway.Instance.GetInterpolatedNode(SongSync.Playhead).pos.z, 4);
		SongSync.Update(2.5f);
		AssertAt(SongSync.Playhead, 3, 4, 0.5f);
		SongSync.Update(9f);
		AssertAt(SongSync.Playhead, 4, 4, 0f);
		SongSync.Reset();
		AssertAt(SongSync.Playhead, 0, 1, 0f);
		Assert.Equal(0f, SongSync.Playhead.songPos);
	}
}
