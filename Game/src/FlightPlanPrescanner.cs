/*
 * Runs the flight simulation from every ring to learn how long a jump started there stays
 * airborne, then picks a spaced set of the best jump starts. PrecalcAllJumps fills per-ring
 * distance and time arrays, each ring's jumpSeconds and the maxima; PrecalcOptimalJumps reads
 * those arrays, so it must follow a PrecalcAllJumps call. Every simulation overwrites
 * FlightPathCalculator's local-player results. One shared instance is reached through Instance.
 */
using System.Collections.Generic;
using UnityEngine;

// precalculates and displays possible jumps

public class FlightPlanPrescanner {

	public int[] jumpDistances;
	public float[] jumpTimes;
	public Color[] ringColorsByJumpDistance;
	public Color[] ringColorsByJumpTime;
	public int[] bestJumpRings;

	private int maxJumpDist;
	private float maxJumpTime;

	public float veryJumpy_TotalAirTime;
	public float veryJumpy_AverageAirTime;

	private static FlightPlanPrescanner instance;

	public FlightPlanPrescanner()
    {
        if (instance != null)
        {
            Debug.LogError("FlightPlanPrescanner DOH: tried to create a second singleton");
            return;
        }
        instance = this;
    }
	
	public int GetMaxJumpDist()
	{
		return maxJumpDist;
	}

	public float GetMaxJumpTime()
	{
		return maxJumpTime;
	}

	public struct JUMPNODE
	{
		public int highwayRing;
		public float airDuration;
		public int ringDist;
	}

	/// <summary>
	/// A first pass at a 2 s threshold feeds the very-jumpy totals; the returned set then tries 3,
	/// 2 and 1.5 s until there are at least as many jumps as whole minutes. A 4.5 minute song needs
	/// 4, so 3 jumps at 3 s triggers a retry at 2 s; bestJumpRings ends up holding the last pass
	/// tried.
	/// </summary>
	public JUMPNODE[] PrecalcPossibleJumps(FlightPathCalculator flightPlan, Color[] colors, float songLength)
	{
		int minutes = (int)(songLength / 60);
		int targetJumps = minutes / 2;

		PrecalcAllJumps(Highway.Instance.rings, flightPlan, colors);

		JUMPNODE[] bestJumps = PrecalcOptimalJumps(2.0f);

		veryJumpy_TotalAirTime = 0f;
		for (int i = 0; i < bestJumps.Length; i++)
		{
			veryJumpy_TotalAirTime += bestJumps[i].airDuration;
		}
		veryJumpy_AverageAirTime = veryJumpy_TotalAirTime / (float)bestJumps.Length;

		//jump at least ~1 per minutes, as nice interspurenater to look at
		bestJumps = PrecalcOptimalJumps(3.0f);
		if (bestJumps.Length < minutes)
		{
			bestJumps = PrecalcOptimalJumps(2.0f);
			if (bestJumps.Length < minutes)
			{
				bestJumps = PrecalcOptimalJumps(1.5f);
			}
		}

		return bestJumps;
	}

	/// <summary>
	/// Init comes first so the calculator has its height buffer and gravity; returns the longest
	/// air time found.
	/// </summary>
	public float PrecalcBestJumpTime(TrackServer.Node[] rings)
	{
		FlightPathCalculator.Instance.Init(rings);
		PrecalcAllJumps(rings, FlightPathCalculator.Instance, null);
		return maxJumpTime;
	}

	// debug colors display possible jumps
	private void PrecalcAllJumps(TrackServer.Node[] rings, FlightPathCalculator flightPlan, Color[] colors)
	{
		maxJumpDist = 0;
		maxJumpTime = 0f;
		jumpDistances = new int[rings.Length];
		jumpTimes = new float[rings.Length];
		int jd = 0;
		float jt = 0f;
		SongSync.HighwayPosition playhead = new SongSync.HighwayPosition();

		for (int i = 0; i < rings.Length; i++)
		{
			// The first six and last ten rings get 0 so the simulation's lookbehind and lookahead
			// stay inside the array.
			if (i > 5 && i < rings.Length - 10)
			{
				playhead.InitUnsafe(i);
				flightPlan.CalculateJumpHeights(playhead, rings);
				jd = flightPlan.GetJumpDistanceLocalPlayer();
				if (jd > maxJumpDist)
				{
					maxJumpDist = jd;
				}

				// Air time is read from ring timing over the jump's ring count, so it is 0 when
				// the jump never lands.
				jt = rings[i + jd].seconds - rings[i].seconds;
				if (jt > maxJumpTime)
				{
					maxJumpTime = jt;
				}
			}
			else
			{
				jd = 0;
				jt = 0f;
			}

			jumpDistances[i] = jd;
			jumpTimes[i] = jt;

			rings[i].jumpSeconds = jt;
		}

		if (colors != null)
		{
			ringColorsByJumpDistance = new Color[rings.Length];
            ringColorsByJumpTime = new Color[rings.Length];
			for (int i = 0; i < rings.Length; i++)
			{
				// jump distance debug color
				float jumpDistance01 = (float)jumpDistances[i] / (float)maxJumpDist;
                // Distance is scaled against the longest jump to pick a gradient position.
                ringColorsByJumpDistance[i] = GetColorFrom01Float(colors, jumpDistance01);
                
                // jump time debug color
                float jumpTime01 = jumpTimes[i] / maxJumpTime;
                
                // Jumps under 1.5 s are shown black instead of on the gradient.
                if (jumpTimes[i] < 1.5f)
                {
                    ringColorsByJumpTime[i] = Color.black;
                }
                else
                {
                    ringColorsByJumpTime[i] = GetColorFrom01Float(colors, jumpTime01);
                }
			}
		}
	}
	
	/// <summary>
	/// Scans forward and accepts ring i when its air time meets the threshold, no earlier ring in
	/// range has a longer jump that reaches i, and no ring inside i's own jump has a longer one.
	/// After accepting, it skips past i's jump so marks never overlap.
	/// </summary>
	private JUMPNODE[] PrecalcOptimalJumps(float minAirTimeForMark)
	{
		TrackServer.Node[] rings = Highway.Instance.rings;

		List<int> bestJumps = new List<int>();

		for (int i = 5; i < rings.Length - 30; i++)
		{
			bool isJumpStart = false;

			if (jumpTimes[i] >= minAirTimeForMark)
			{
				isJumpStart = true;

				// check previous dupe
				int checkLeft = i - maxJumpDist - 5;
				// Looks back far enough for the longest jump plus five rings, clamped at ring 0.
				checkLeft = Mathf.Max(0, checkLeft);
                for (int j = checkLeft; j < i; j++)
				{
					// if it is within our jump range, and its better, don't add this jump start
                    if (jumpTimes[j] > jumpTimes[i])
					{
						// The earlier, longer jump only blocks i if it lands at or past i.
						int nextMarkPossible = j + jumpDistances[j];
						if (nextMarkPossible >= i)
						{
							isJumpStart = false;
						}
					}
				}

				// check future dupe
                int checkRight = i + jumpDistances[i];
				// Clamped so the forward check never reads the last five rings.
				checkRight = Mathf.Min(rings.Length - 5, checkRight);
				for (int j = i + 1; j < checkRight; j++)
				{
					// better dupe would be in its range, reject this marker
					if (jumpTimes[j] > jumpTimes[i])
					{
						isJumpStart = false;
					}
				}
			}

			if (isJumpStart)
			{
				// track jump points
				bestJumps.Add(i);

				// this jump, plus some dead ring points
				i += jumpDistances[i];
			}
		}

		bestJumpRings = bestJumps.ToArray();

		JUMPNODE[] jumpNodes = new JUMPNODE[bestJumpRings.Length];
		// JUMPNODE is a struct, so each assignment into the array copies it and one local can be
		// reused.
		JUMPNODE jn;
		jn = new JUMPNODE();
		for (int i = 0; i < jumpNodes.Length; i++)
		{
			jn.highwayRing = bestJumpRings[i];
			jn.airDuration = jumpTimes[jn.highwayRing];
			jn.ringDist = jumpDistances[jn.highwayRing];
			jumpNodes[i] = jn;
		}

		return jumpNodes;
	}

	/// <summary>
	/// Maps 0..1 onto an interpolated colour gradient and needs at least two colours. With 3
	/// colours, 0.5 gives 0.9995: index 0 blended almost fully into index 1.
	/// </summary>
	private Color GetColorFrom01Float(Color[] colors, float the01Float)
	{
		float colorIndexF = the01Float;
		// Scaling by Length - 1.001 keeps 1.0 just below the last index so colorIndex + 1 stays
		// valid.
		colorIndexF *= colors.Length - 1.001f;
		int colorIndex = (int)colorIndexF;
		float lerp = colorIndexF - colorIndex;
        // Out-of-range input is pinned to the last pair, almost entirely its second colour.
        if (colorIndex > colors.Length - 2)
        {
            colorIndex = colors.Length - 2;
            lerp = .99f;
        }

		return colors[colorIndex] * (1f - lerp) + colors[colorIndex + 1] * lerp;
	}

	/// <summary>
	/// Builds the instance on first access; the constructor stores itself in the static field.
	/// </summary>
	public static FlightPlanPrescanner Instance
    {
        get
        {
            if (instance == null)
            {
                new FlightPlanPrescanner();
            }
            return instance;
        }
    }
}
