/*
 * Holds the track as one shared array of ring nodes and answers questions about it: which ring
 * matches a time, which ring gives the best jump, how high the waving water or the guardrail sits,
 * and which color a ring's slope maps to. FinishTrackFromTrackServer is the setup path: it takes
 * the rings, derives the slope range, colors, bounds and an intensity ranking, then records a
 * yaw-free copy of the path and computes guardrail heights. ApplyCorkTwist and ApplyCircleTwist
 * rebuild ring positions from their pitch and end in CalcGuardrailHeights, so the guardrails
 * follow the new shape. The water methods share the scratch position mPlayHead and a per-frame
 * height cache. Nearly every method reads rings, so rings must be set first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Highway {
	
    /// <summary>
    /// Set by the first constructor call, made either directly or through the lazy Instance getter.
    /// </summary>
    private static Highway instance;

	/// <summary>
	/// A second construction logs an error and returns early, so that object is never registered
	/// and never gets its own mPlayHead created; only the registered instance is fully set up.
	/// </summary>
	public Highway() {
		if (instance != null) {
			Debug.LogError("Highway.cs DOH: tried to create a second singleton");
			return;
		}
		instance = this;
        mPlayHead = new SongSync.HighwayPosition();
	}
    /// <summary>
    /// ApplyCorkTwist only clamps heights when this is below 99999, so the default leaves heights
    /// unclamped.
    /// </summary>
    public static float maxAllowedTrackHeight = 999999999f;
    /// <summary>
    /// Rings are expected in time order: the time lookups below stop at the first ring past their
    /// target, which only gives the right answer when seconds never decrease along the array.
    /// </summary>
    public TrackServer.Node[] rings;
	/// <summary>
	/// Creates the singleton on first access, so reading Instance never returns null.
	/// </summary>
	public static Highway Instance {
		get {
			if (instance == null)
				new Highway();
			return instance;
		}
	}
	
	float maxTilt = 0.7f;
	float fTiltSmoother;
	bool bExtremeSteep;

	
	/************************************************************************************/
	
		
	public Vector3 trackBounds_Min;
	/// <summary>
	/// Together with trackBounds_Min, forms the axis-aligned box around all ring positions,
	/// refilled by GetTrackBounds whenever rings are replaced through the setup paths.
	/// </summary>
	public Vector3 trackBounds_Max;
	
    /// <summary>
    /// Finds the last ring whose seconds are at or before elapsedTime in two passes: a coarse scan
    /// every 40 rings, then a ring-by-ring scan inside the last 40-ring block reached. Example with
    /// rings 0.25 s apart and elapsedTime 12.6: the coarse pass settles on ring 40 (10 s) because
    /// ring 80 is at 20 s, and the fine pass walks to ring 50 (12.5 s) and stops at ring 51 (12.75
    /// s). Times before ring 0, or an empty array, give 0.
    /// </summary>
    public int GetRingFromElapsedTime( float elapsedTime ) {
        int ring = 0;

        for( int i=0; i<rings.Length; i+=40 ) {
            if( rings[i].seconds <= elapsedTime ) {
                ring = i;
            }
            else {
                break;
            }
        }
        // Capped at rings.Length so a block near the end does not run off the array.
        for( int end=Mathf.Min( rings.Length, ring + 40), i=ring; i<end; i++ ) {
            if( rings[i].seconds <= elapsedTime ) {
                ring = i;
            }
            else {
                break;
            }
        }

        return(ring);
    }

    /// <summary>
    /// Pair of ring indices returned by FindStartEndSpanForDuration.
    /// </summary>
    public struct TwoInts {
        public int start;
        public int end;
        public TwoInts( int start, int end ) { this.start=start; this.end=end; }
    }

    /// <summary>
    /// start walks backward from iCurrentRing to the first ring at or before current time plus
    /// prescanTime, so only a negative prescanTime moves it earlier; end walks forward to the first
    /// ring at or after current time plus postscanTime and stays at iCurrentRing if none is
    /// reached. Example with rings 0.25 s apart, iCurrentRing 20 (5 s), prescanTime -0.5 and
    /// postscanTime 1: start is ring 18 (4.5 s) and end is ring 24 (6 s).
    /// </summary>
    public TwoInts FindStartEndSpanForDuration(int iCurrentRing, float prescanTime, float postscanTime ) {
        int start = iCurrentRing;
        int end = iCurrentRing;

        float targetTime = rings[iCurrentRing].seconds + prescanTime;
        for( int iRing = iCurrentRing; iRing >= 0; iRing-- ) {
			if( rings[iRing].seconds <= targetTime ) {
				start = iRing;
				break;
			}
        }

		targetTime = rings[iCurrentRing].seconds + postscanTime;
        for( int iRing = iCurrentRing; iRing < rings.Length; iRing++ ) {
			if( rings[iRing].seconds >= targetTime ) {
				end = iRing;
				break;
			}
        }

        return(new TwoInts( start, end ) );
    }

    /// <summary>
    /// Returns the ring in the time span whose jumpSeconds is closest to targetAirTime. If any ring
    /// within 10 rings either side of iCurrentRing is flagged isOptimalJump by MarkOptimalJumps,
    /// the span is widened to cover that whole window so the flagged area can win. Ties keep the
    /// earlier ring, and if no ring scores an error under 9999 the result is ring 0.
    /// </summary>
    public TrackServer.Node FindBestJumpRing( int iCurrentRing, float prescanTime,
        float postscanTime, float targetAirTime ) {
        TwoInts startEnd = FindStartEndSpanForDuration( iCurrentRing, prescanTime, postscanTime );
        int start = startEnd.start;
        int end = startEnd.end;
        bool usedOptimalArea = false;

        // See if there are any areas close to us that are optimal, and if so, bias our jump to here
        // if we're even closish to them
        int startForCheck = Mathf.Max( 0, iCurrentRing - 10 );
        int endForCheck = Mathf.Min( rings.Length-1, iCurrentRing + 10 );
        for( int i = startForCheck; i <= endForCheck; i++ ) {
            if( rings[i].isOptimalJump ) {
                usedOptimalArea = true;
            }
        }
        if( usedOptimalArea ) {
            start = Mathf.Min( start, startForCheck );
            end = Mathf.Max( end, endForCheck );
        }

        float bestError = 9999;
        int bestRing = 0;
        // Both ends are inclusive here, unlike the half-open hint loop in MarkOptimalJumps.
        for( int iRing = start; iRing <= end; iRing++ ) {
            float error = Mathf.Abs( targetAirTime - rings[iRing].jumpSeconds );
            if( error < bestError ) {
                bestError = error;
                bestRing = iRing;
            }
        }
       return( rings[bestRing] );
    }

    /// <summary>
    /// Number of jumps whose heights were written during the last MarkOptimalJumps call; reset at
    /// the start of that pass.
    /// </summary>
    public int veryBestJumpsRecorded = 0;
	/// <summary>
	/// Rebuilds per-ring jump flags from the prescanner's best jumps. Every ring's flags and stored
	/// height are cleared first, so marks from an earlier call never survive. Each best-jump ring
	/// gets isOptimalJump, and the rings from five before it to four after it get showAsJumpHint,
	/// since end is exclusive; for a jump at ring 100 that is rings 95 to 104.
	/// </summary>
	public void MarkOptimalJumps(FlightPlanPrescanner.JUMPNODE[] bestJumps) {
		for (int i = 0; i < rings.Length; i++) {
			rings[i].isOptimalJump = false;
            rings [i].veryBestJumps_JumpHeight = 0;
            rings[i].showAsJumpHint = false;
		}

        int start = 0;
        int end = 0;
        for (int i = 0; i < bestJumps.Length; i++) {
            rings[bestJumps[i].highwayRing].isOptimalJump = true;
            start = Mathf.Max( 0, bestJumps[i].highwayRing - 5 );
            end = Mathf.Min( rings.Length, bestJumps[i].highwayRing + 5 );
            for( int k=start; k<end; k++ ) {
                rings [k].showAsJumpHint = true;
            }
        }

        // --high killers--
        //
        // for the highest air time jumps, we'll record the jump height.  We want to be able to draw air time -vs- jump height
        // lines, so we're going to pick the "interesting" parts -- the very highest air times.
        // We sort the jumps by air time and record their jump heights.

        List<FlightPlanPrescanner.JUMPNODE> sortedJumps = new List<FlightPlanPrescanner.JUMPNODE>();
        for (int i = 0; i < bestJumps.Length; i++) {
            sortedJumps.Add(bestJumps[i]);
        }
        // Sort those bad boys...
        sortedJumps.Sort (delegate(FlightPlanPrescanner.JUMPNODE p1, FlightPlanPrescanner.JUMPNODE p2) {
            return p2.airDuration.CompareTo(p1.airDuration);
        });

        // With alwaysTakeMax true the early exit below is skipped and every jump is processed; the
        // exit would otherwise stop at the first jump under 5 s of air once 3 had been recorded.
        bool alwaysTakeMax = true;
        int minHighJumpsCount = 3;
        veryBestJumpsRecorded = 0;
        float nextLceHighAirTime = 5f;

        for (int i = 0; i < sortedJumps.Count; i++) {
            if (!alwaysTakeMax) {
                // Use these as conditions to figure out when we should stop looking for very high jumps.
                if ((sortedJumps [i].airDuration < nextLceHighAirTime)
                    && (veryBestJumpsRecorded >= minHighJumpsCount)) {
                    break;
                }
            }

			//Fetch the jump height and put it in the ring struct;
            SongSync.HighwayPosition worldhead = new SongSync.HighwayPosition();
            worldhead.InitUnsafe(sortedJumps [i].highwayRing);
            int arrayCount;

            // The returned count is how many entries of jumpHeightsLocalPlayer are copied onto
            // consecutive rings, starting at the jump's own ring.
            arrayCount = FlightPathCalculator.Instance.CalculateJumpHeights(worldhead, rings);

            float[] jumpHeights = FlightPathCalculator.Instance.jumpHeightsLocalPlayer;
            int jumpSourceIndex = 0;
            int endpoint = sortedJumps[i].highwayRing + arrayCount;
			for (int k = sortedJumps[i].highwayRing; k < endpoint; k++) {
                // Stored relative to the track: an absolute height of 12 over a ring at y 4 is
                // kept as 8.
                rings[k].veryBestJumps_JumpHeight = jumpHeights[jumpSourceIndex] - rings[k].pos.y;
                jumpSourceIndex++;
			}
                
            // Once we've ridden a jump, it's "very best"
            veryBestJumpsRecorded++;
        }
    }
    
    /// <summary>
    /// Ring indices ordered from highest to lowest intensity, filled in FinishTrackFromTrackServer.
    /// </summary>
    public int[] ringIndicesByIntensity;

    /// <summary>
    /// Water cache: entry k belongs to ring wavingWater_StartRing + k, up to numWavingWaterHeights
    /// entries, and wavingWaterUpdateFrame limits refreshes to one per frame.
    /// </summary>
    int wavingWater_StartRing;
    int numWavingWaterHeights = 200;
    float[] wavingWaterHeights;
	int wavingWaterUpdateFrame = -1;

    /// <summary>
    /// Side output of GetWavingWaterHeight: the ring intensity interpolated at the last position it
    /// was asked about.
    /// </summary>
    public float extraReturn_WavingWaterIntensity;
    
    /// <summary>
    /// Fills the cache from startRing onward, stopping after numWavingWaterHeights entries or at
    /// the last ring. Without water each entry is the ring's track y. With water it samples two
    /// spots per ring through mPlayHead, so callers must re-initialize mPlayHead afterward.
    /// </summary>
    void CalcWavingWaterHeights( int startRing) {
		float wc = CharacterManager.Instance.waterCompression;
        if( wavingWaterHeights == null ) {
            wavingWaterHeights = new float[numWavingWaterHeights];
        }

        wavingWater_StartRing = startRing;
        int fillIdx = 0;
        // A float that rises by 1 each pass, in step with i, so the second Init always gets a
        // whole ring position.
        float useRing = startRing;

        if( Game.Instance.useWater ) {
            for( int i=startRing; i<rings.Length; i++ ) {
                // Need height at both our playhead AND wc * our playhead distance away from it
                mPlayHead.Init( useRing + wc * (useRing - SongSync.Playhead.ringPos) );
                float curHeightNoComp = rings[mPlayHead.iCurrentRing].guardrailHeight - rings[mPlayHead.iCurrentRing].pos.y;
                float nextHeightNoComp = rings[mPlayHead.iNextRing].guardrailHeight - rings[mPlayHead.iNextRing].pos.y;
                float heightNoComp = curHeightNoComp + (mPlayHead.fRingLerp * (nextHeightNoComp - curHeightNoComp));

                mPlayHead.Init( useRing);
                float curHeight = rings[mPlayHead.iCurrentRing].guardrailHeight;
                float nextHeight = rings[mPlayHead.iNextRing].guardrailHeight;
                float height = curHeight + (mPlayHead.fRingLerp * (nextHeight - curHeight));

                wavingWaterHeights[fillIdx++] = height - heightNoComp;
                if( fillIdx >= numWavingWaterHeights ) {
                    break;
                }

                useRing += 1;
            }
        }
        else {
            for( int i=startRing; i<rings.Length; i++ ) {
                wavingWaterHeights[fillIdx++] = rings[i].pos.y;
                if( fillIdx >= numWavingWaterHeights ) {
                    break;
                }
            }
        }
    }
    
	/// <summary>
	/// Range of rotVector.y over all rings, set by GetSlopeMinMax and used by GetColorFromSlope to
	/// map a slope onto 0..1.
	/// </summary>
	public float maxSlope;
	public float minSlope;

    /// <summary>
    /// Scratch position reused by the water methods; each Init overwrites the previous one.
    /// </summary>
    SongSync.HighwayPosition mPlayHead;

    /// <summary>
    /// Returns the height at a fractional ring position, lerped between the ring and the next one.
    /// Without water it is the track y. With water the cache is rebuilt once per frame starting
    /// five rings behind the playhead, and positions outside the cache fall back to track y.
    /// </summary>
    public float GetWavingWaterHeight(float objectRingPos, float waterCompressionIgnored = 0) {
		mPlayHead.Init(objectRingPos);

	    if( !Game.Instance.useWater ) {
	        		float cur = rings[mPlayHead.iCurrentRing].pos.y;
	        		float next = rings[mPlayHead.iNextRing].pos.y;
	            return (cur + (mPlayHead.fRingLerp * (next - cur)));
		}

		if( wavingWaterUpdateFrame != Time.frameCount ) {
			wavingWaterUpdateFrame = Time.frameCount;
			CalcWavingWaterHeights( Mathf.Max( 0, SongSync.Playhead.iCurrentRing - 5 ) );
			// CalcWavingWaterHeights moved mPlayHead, so it is set back to the object's position
			// before being read.
			mPlayHead.Init(objectRingPos);
		}

        extraReturn_WavingWaterIntensity = 
            rings [mPlayHead.iCurrentRing].intensity
            + (mPlayHead.fRingLerp * (rings [mPlayHead.iNextRing].intensity - rings [mPlayHead.iCurrentRing].intensity));

        // The upper bound stops one short of the cache end so iNextRing is also inside it.
        // Example: a cache starting at ring 95 serves iCurrentRing 95 through 293.
        if (mPlayHead.iCurrentRing < wavingWater_StartRing + numWavingWaterHeights - 1
            && mPlayHead.iCurrentRing >= wavingWater_StartRing) {
            float cur = wavingWaterHeights [mPlayHead.iCurrentRing - wavingWater_StartRing];
            float next = wavingWaterHeights [mPlayHead.iNextRing - wavingWater_StartRing];
            return (cur + (mPlayHead.fRingLerp * (next - cur)));
        }
        else {
            float cur = rings [mPlayHead.iCurrentRing].pos.y;
            float next = rings [mPlayHead.iNextRing].pos.y;
            return (cur + (mPlayHead.fRingLerp * (next - cur)));
        }
	}
	

	/// <summary>
	/// Replaces track heights with straight guardrail segments. From each segment start it tries
	/// lengths 2, 9, 15, 25, 35, 55 and 85 rings in turn and keeps the longest one before the first
	/// that fails, where a length fails if any ring inside strays too far from the straight line
	/// between its end rings. Length 2 is kept even if it fails. Consecutive segments share their
	/// end ring. Once a tried length would reach the array end, every ring from that segment start
	/// takes its own track y and the pass ends.
	/// </summary>
	public TrackServer.Node[] CalcGuardrailHeights() {
		int[] numSegs = new int[7];
		numSegs[0] = 2;
		numSegs[1] = 9;
		numSegs[2] = 15;
		numSegs[3] = 25;
		numSegs[4] = 35;
		numSegs[5] = 55;
		numSegs[6] = 85;

		int[] histVals = new int[100];
		for (int i = 0; i < histVals.Length; i++) {
			histVals[i] = 0;
		}
        //
        int startRing = 0;
        int endRing = 0;
        int iSeg = 0;
        float diff = 0;
        //
        List<int> ringsToCenter = new List<int>();
        // Limits for rings on either side of the line; both are 3.
        float maxTilt0 = 3f;
        float maxTilt1 = 3f;
        int maxSegHeight = numSegs[0];
        int startRingHolder = 0;
        bool foundSegDistance = false;

        for (; startRingHolder < rings.Length; startRingHolder = endRing) {
            maxSegHeight = numSegs[0];
            for (int i = 0; i < numSegs.Length; i++) {
                startRing = startRingHolder;
                iSeg = numSegs[i];
                endRing = startRingHolder + iSeg;

                if (endRing >= rings.Length) {
                    for (int i2 = startRing; i2 < rings.Length; i2++) {
                        rings [i2].guardrailHeight = rings [i2].pos.y;
                    }
                    foundSegDistance = true;
                    break;
                }
                diff = (rings [endRing].pos.y - rings [startRing].pos.y) / ((float)iSeg);
                float segCount = 1;
                float checkEnd;
                float myAngle;
                float absFromThis;
                float sinAngle;
                float yDeltaTargetToStart;
                bool segFits = true;
                for (int j = startRing + 1; j <= endRing; j++) {
                    // The deviation is divided by sin(90 - |pitch|), the cosine of the pitch, so
                    // steeper rings allow less vertical gap. Example: a gap of 1.5 at pitch 60
                    // gives 1.5 / 0.5 = 3, which still fits.
                    myAngle = 90f - Mathf.Abs (rings [j].rotVector.y);
                    checkEnd = rings [j].pos.y;
                    yDeltaTargetToStart = rings [startRing].pos.y + (segCount * diff);
                    bool isBelow;
                    if (yDeltaTargetToStart < checkEnd) {
                        isBelow = true;
                    } else {
                        isBelow = false;
                    }
                    absFromThis = Mathf.Abs (yDeltaTargetToStart - checkEnd);

                    sinAngle = Mathf.Sin( Mathf.Deg2Rad * myAngle);
                    float test = absFromThis / sinAngle;
                    if (isBelow && test > maxTilt0) {
                        segFits = false;
                        break;
                    } else if (!isBelow && test > maxTilt1) {
                        segFits = false;
                        break;
                    }
                    segCount++;
                }
                if (segFits) {
                    maxSegHeight = numSegs [i];
                } else {
                    break;
                }
            }
            if (foundSegDistance) {
                break;
            }
            startRing = startRingHolder;
            // Counts chosen segment lengths; 100 slots cover the longest length, 85.
            histVals [maxSegHeight]++;
            iSeg = maxSegHeight;
            endRing = startRing + iSeg;
            // The chosen segment is laid as a straight ramp: ring startRing + k gets the start y
            // plus k times the per-ring rise.
            diff = (rings [endRing].pos.y - rings [startRing].pos.y) / ((float)iSeg);
            float segCount2 = 0;
            for (int i = startRing; i <= endRing; i++) {
                rings [i].guardrailHeight = rings [startRing].pos.y + (segCount2 * diff);
                segCount2++;
            }
            // Only joints with more than three rings on both sides are kept, so the smoothing
            // below can read two rings either way.
            if (endRing > 3 && endRing < rings.Length - 3) {
                ringsToCenter.Add (endRing);
            }
        }
        for (int i = 0; i < histVals.Length; i++) {
            if (histVals [i] > 0) {
            }
        }
        // Smooths each joint in order: middle, then after, then before, each using the new middle.
        // Example heights 0, 1, 4, 5, 6 around a joint become 0, 1.5, 3, 4.5, 6, an even slope.
        foreach (int ring in ringsToCenter) {
            rings[ring].guardrailHeight = rings [ring - 1].guardrailHeight + ((rings [ring + 1].guardrailHeight - rings [ring - 1].guardrailHeight) / 2);
            rings[ring + 1].guardrailHeight = rings [ring].guardrailHeight + ((rings [ring + 2].guardrailHeight - rings [ring].guardrailHeight) / 2);
            rings[ring - 1].guardrailHeight = rings [ring].guardrailHeight + ((rings [ring - 2].guardrailHeight - rings [ring].guardrailHeight) / 2);
        }
        return rings;
    }

    /// <summary>
    /// Returns the first ring at least timeDelta seconds after startRing or, for zero or negative
    /// timeDelta, the first ring scanning backward that lies at least that far before it; a zero
    /// delta returns startRing itself. -1 means the scan ran off the array.
    /// </summary>
    public int GetNextRingByTimeDelta(int startRing, float timeDelta) {
        float startTime = rings[startRing].seconds;

        if( timeDelta > 0 ) {
            for( int i=startRing; i<rings.Length; i++ ) {
                if( rings[i].seconds - startTime >= timeDelta ) {
                    return( i );
                }
            }
        }
        else {
            for( int i=startRing; i>=0; i-- ) {
                if( rings[i].seconds - startTime <= timeDelta ) {
                    return( i );
                }
            }
        }
        return( -1 );
    }

	/// <summary>
	/// Blends position and rotation toward the next ring by fRingLerp; at zero the current ring's
	/// values come back unchanged. Quaternion.Lerp normalizes its result.
	/// </summary>
	public TrackServer.Node GetInterpolatedNode( SongSync.HighwayPosition playhead ) {
			TrackServer.Node tempNode = rings[playhead.iCurrentRing];

			if (playhead.fRingLerp > 0f) {
				// lerp from current ring to the current ring + 1
				tempNode.pos = MathS.Vector3Lerp(tempNode.pos, rings[playhead.iNextRing].pos, playhead.fRingLerp);
				tempNode.rot = Quaternion.Lerp(tempNode.rot, rings[playhead.iNextRing].rot, playhead.fRingLerp);
			}
			
			return( tempNode );
		}


	/************************************************************************************/

    public float GetAverageTilt(int start, int end) {
		// Averages rotVector.y over the half-open range [start, end) after clamping both ends into
		// the array. Example: start -5 and end 3 averages rings 0, 1 and 2. An empty or reversed
		// range, or an empty array, gives 0.
		float val = 0;
		start = Mathf.Max(0, Mathf.Min(start, rings.Length - 1));
		end = Mathf.Max(0, Mathf.Min(end, rings.Length - 1));
		if (end > start) {
			if (start < rings.Length && end < rings.Length) {
				for (int i = start; i < end; i++) {
					val += rings [i].rotVector.y;
				}
			}
			return val / (end - start);
		} else {
			return 0;
		}
}

    /// <summary>
    /// Same clamping and half-open range as GetAverageTilt, averaging x into avg.x and y into
    /// avg.y; z stays 0, and an empty range returns the zero vector.
    /// </summary>
    public Vector3 GetAverageAngles(int start, int end) {
		Vector3 avg = new Vector3();
		float valy = 0;
		float valx = 0;
		start = Mathf.Max(0, Mathf.Min(start, rings.Length - 1));
		end = Mathf.Max(0, Mathf.Min(end, rings.Length - 1));
		if (end > start) {
			if (start < rings.Length && end < rings.Length) {
				for (int i = start; i < end; i++) {
					valy += rings [i].rotVector.y;
					valx += rings [i].rotVector.x;
				}
			}
			float diff = end-start;
			avg.y = valy / diff;
			avg.x = valx / diff;
		} 
		return avg;
}

	/// <summary>
	/// Maps slope to its 0..1 fraction of the minSlope–maxSlope range, scales that by colors.Length
	/// - 1.001 and blends the two neighbouring colors. Example with 3 colors and a slope halfway:
	/// 0.5 × 1.999 = 0.9995, almost all colors[1]. Needs at least two colors and GetSlopeMinMax run
	/// first.
	/// </summary>
	private Color GetColorFromSlope(Color[] colors, float slope) {

		float percIn = (slope - minSlope) / (maxSlope - minSlope);
		percIn = Mathf.Clamp01(percIn);


		percIn *= colors.Length - 1.001f; // if this is 1.001 and it's 0, in order to get 100% colors[x + 1] we need to say slopes is .999 even when it's really 1.  I can't say 1.00001 because by the time we get here it's been clampled to 0-1
		
		percIn = Mathf.Max(0, percIn);
		
		int x = (int)percIn;
		float slopeDelta = percIn - x;
		// Keeps x + 1 inside the array if percIn lands on the last color.
		if (x > colors.Length - 2) {
			x = colors.Length - 2;
			slopeDelta = 0.99f;
		}

		return colors[x] * (1 - slopeDelta) + colors[x+1] * slopeDelta;
	}
	
	/// <summary>
	/// Refreshes the slope range before coloring so the palette spans the current track, then
	/// broadcasts UpdatedTrackColors without requiring a listener.
	/// </summary>
	public void UpdateTrackColors(Color[] colors) {
		if (rings != null) {
			GetSlopeMinMax();
			for (int i = 0; i < rings.Length; i++) {
				rings[i].color = GetColorFromSlope(colors, rings[i].rotVector.y);
			}

            Messenger.Broadcast("UpdatedTrackColors", MessengerMode.DONT_REQUIRE_LISTENER);
			Debug.Log("Track colors updated");
		} else {
			Debug.LogWarning("tried to update highway colors before rings exist!");
		}
	}
	
	/// <summary>
	/// Axis-aligned bounds of all ring positions; with no rings the ±100000000 starting values stay
	/// in place.
	/// </summary>
	private void GetTrackBounds(TrackServer.Node[] rings) {		
		trackBounds_Min = new Vector3(100000000, 100000000, 100000000);
		trackBounds_Max = new Vector3(-100000000, -100000000, -100000000);
		
		for (int i = 0; i < rings.Length; i++) {
			trackBounds_Min.x = Mathf.Min(rings[i].pos.x , trackBounds_Min.x);
			trackBounds_Min.y = Mathf.Min(rings[i].pos.y , trackBounds_Min.y);
			trackBounds_Min.z = Mathf.Min(rings[i].pos.z , trackBounds_Min.z);
			
			trackBounds_Max.x = Mathf.Max(rings[i].pos.x , trackBounds_Max.x);
			trackBounds_Max.y = Mathf.Max(rings[i].pos.y , trackBounds_Max.y);
			trackBounds_Max.z = Mathf.Max(rings[i].pos.z , trackBounds_Max.z);
		}
	}
	
	/// <summary>
	/// Scans every ring's rotVector.y for its smallest and largest values.
	/// </summary>
	private void GetSlopeMinMax() {
		minSlope = 9999;
		maxSlope = -9999;
		for (int i = 0; i < rings.Length; i++) {
			if (rings[i].rotVector.y > maxSlope) {
				maxSlope = rings[i].rotVector.y;
			}
			if (rings[i].rotVector.y < minSlope) {
				minSlope = rings[i].rotVector.y;
			}
		}
	}

	/// <summary>
	/// Setup path for a new track. rings come from TrackServer unless crude_rings is given, and
	/// coloring is skipped when colors is null. Each ring is stamped with its index in origOrder
	/// before sorting, so the intensity ranking can point back to it. The closing ApplyCorkTwist
	/// call with curviness 0 writes only straightPos and straightRot, a yaw-free copy of the path,
	/// leaving pos alone, and then computes guardrails.
	/// </summary>
	public TrackServer.Node[] FinishTrackFromTrackServer(Color[] colors, TrackServer.Node[] crude_rings = null) { // assumes spline ring is already made, and we're only making the emissions (guardrail/color)
        
        if( crude_rings == null ) {
            rings = TrackServer.Instance.GetTrack ();
        } else {
            rings = crude_rings;
        }

		GetSlopeMinMax();
		
		if (colors != null) {
			UpdateTrackColors(colors);
		}
		
		GetTrackBounds(rings);

        // Sort rings by intensity to make ringIndicesByIntensity
        List<TrackServer.Node> sortedNodes = new List<TrackServer.Node>();
        for (int i = 0; i < rings.Length; i++) {
            rings [i].origOrder = i;
            sortedNodes.Add (rings [i]);
        }
        // List.Sort is not stable, so rings with equal intensity may appear in any order.
        sortedNodes.Sort (delegate(TrackServer.Node p1, TrackServer.Node p2) {
            return p2.intensity.CompareTo (p1.intensity);
        });

        // Fill array with original indices
        ringIndicesByIntensity = new int[sortedNodes.Count];
        for (int i = 0; i < ringIndicesByIntensity.Length; i++) {
            ringIndicesByIntensity [i] = sortedNodes [i].origOrder;
        }

        ApplyCorkTwist(0f, 1f, true);

        return rings ;
	}

    /// <summary>
    /// Only swaps the array and refreshes the bounds; colors, guardrails and the intensity ranking
    /// are not recomputed.
    /// </summary>
    public void SetRingsFromMOD(TrackServer.Node[] modRings) {
        rings = modRings;
        GetTrackBounds(rings);
    }

    /// <summary>
    /// Angles are in radians, as Math.Sin expects; the quaternion becomes a rotation-only matrix.
    /// </summary>
    private Matrix4x4 CreateMatrixFromYawPitchRoll(float yaw, float pitch, float roll)
    {
        Matrix4x4 result;
        Quaternion quaternion;

        BuildQuaternionFromYawPitchRoll(yaw, pitch, roll, out quaternion);
        BuildMatrixFromQuaternion(ref quaternion,out result);
        return result;
    }

    private void ApplyCorkTwist( float curvinessScaler, float steepnessScaler) {
        ApplyCorkTwist( curvinessScaler, steepnessScaler, false );
    }
    /// <summary>
    /// Rebuilds the path as a chain of 3-unit steps, each pointing along the ring's pitch times
    /// steepnessScaler and a yaw that accumulates a sine swerve weighted by ring intensity and
    /// curvinessScaler. In normal mode pos, rotVector and rot are overwritten, so a second call
    /// scales the already scaled pitch again. With storeInStraightPosOnly only straightPos and
    /// straightRot change. Guardrails are recomputed at the end either way.
    /// </summary>
    private void ApplyCorkTwist( float curvinessScaler, float steepnessScaler, bool storeInStraightPosOnly) {
        float ya;
        float pi;
        float ro = 0;
        Vector3 vLastPosition = new Vector3(0, 0, 0);
        Vector3 vNewStep = new Vector3(0, 0, 0);
        
        float myWorldLength = 3f;
        
        // Swerve period in rings; the int overload of Random.Range excludes the maximum, giving
        // 750 to 1249.
        int nextSwerveAt = UnityEngine.Random.Range( 750, 1250 );
        float minPitch = 99999f;
        float maxPitch = -99999f;
        for( int i=0; i<rings.Length; i++ ) {
            minPitch = Mathf.Min( minPitch, rings[i].rotVector.y );
            maxPitch = Mathf.Max( maxPitch, rings[i].rotVector.y );
        }
        for (int i = 0; i < rings.Length;  i ++) {
            pi = steepnessScaler * rings[i].rotVector.y;

            float swerveFactor = (float)( i % nextSwerveAt) / (float)nextSwerveAt;

            swerveFactor *= Mathf.PI * 2f;
            // Example: a quarter period in, sin(π/2) = 1, so that ring adds 0.99 × intensity ×
            // curvinessScaler degrees of yaw; with curviness 0 the yaw stays 0.
            swerveFactor = Mathf.Sin( swerveFactor);

            float intensity = rings[i].intensity;
            float straightenedUponHigherIntensity = 1f;
            float newRo = ro + (swerveFactor * 0.99f * intensity * curvinessScaler);
            float roDiff = newRo - ro;
            float roDiffStraightened = roDiff * straightenedUponHigherIntensity;
            ya = ro + roDiffStraightened;
            
            // Pitch is applied about the local right axis, then yaw about world up.
            Quaternion thisVert = Quaternion.AngleAxis (pi, Vector3.right);
            Quaternion thisHoriz = Quaternion.AngleAxis (ya, Vector3.up);
            Quaternion thisRot = thisHoriz * thisVert;
            
            vNewStep.x = 0;
            vNewStep.y = 0;
            vNewStep.z = myWorldLength;
            vNewStep = thisRot * vNewStep;

            if (!storeInStraightPosOnly) {
                rings [i].pos = vLastPosition + vNewStep;
                // With a height cap set, y is no longer accumulated but set from pitch: negative
                // pitch maps to cap × pitch/minPitch and the rest to the negated cap ×
                // pitch/maxPitch. Example: cap 50 and a pitch of half minPitch gives y 25.
                if (maxAllowedTrackHeight < 99999f) {
                    if (rings [i].rotVector.y < 0) {
                        rings [i].pos = new Vector3 (rings [i].pos.x, maxAllowedTrackHeight * (rings [i].rotVector.y / minPitch), rings [i].pos.z);
                    } else {
                        rings [i].pos = new Vector3 (rings [i].pos.x, -maxAllowedTrackHeight * (rings [i].rotVector.y / maxPitch), rings [i].pos.z);
                    }
                }
                // The next step starts from the capped position.
                vLastPosition = rings [i].pos;

                rings [i].rotVector.x = ya;
                rings [i].rotVector.y = pi;
                rings [i].rot = Quaternion.Euler (pi, ya, 0);

                ro = ya;
            } else {
                rings[i].straightPos = vLastPosition + vNewStep;
                vLastPosition = rings[i].straightPos;

                rings[i].straightRot = Quaternion.Euler( pi, ya, 0);

                ro = ya;
            }
        }
        CalcGuardrailHeights ();  
    }

    /// <summary>
    /// Bends the track into an arc while keeping each ring's pitch. The first pass walks the track
    /// with no yaw to record each ring's cumulative forward distance; the second sets yaw to -0.2 ×
    /// 360 × that distance's fraction of the total, running from 0 to -72 degrees at the last ring,
    /// then rebuilds positions and guardrails.
    /// </summary>
    private void ApplyCircleTwist() {
        float ya = 0;
        float pi;
        float yaLast = 0;
        Vector3 vLastPosition = new Vector3(0, 0, 0);
        Vector3 vNewStep = new Vector3(0, 0, 0);

        float myWorldLength = 3f;

        float yawMath = 360f / (float)rings.Length;

        float steepnessScaler = 1f;


        int nextSwerveAt = UnityEngine.Random.Range( 750, 1250 );
        float minPitch = 99999f;
        float maxPitch = -99999f;
        for (int i = 0; i < rings.Length; i++) {
            minPitch = Mathf.Min( minPitch, rings[i].rotVector.y );
            maxPitch = Mathf.Max( maxPitch, rings[i].rotVector.y );
        }

        float[] xlocations = new float[rings.Length];
        Vector3 tempCircleLoc = Vector3.zero;

        for (int iSeg = 0; iSeg < rings.Length;  iSeg ++) {
            // Recorded before this ring's step, so the last entry, used as circum, is the distance
            // up to the final ring, where the fraction becomes exactly 1.
            xlocations[iSeg] = tempCircleLoc.z;

            pi = steepnessScaler * rings[iSeg].rotVector.y;
            ya = 0f;

            Quaternion thisVert = Quaternion.AngleAxis(pi, Vector3.right);
            Quaternion thisHoriz = Quaternion.AngleAxis(ya, Vector3.up);
            Quaternion thisRot = thisHoriz * thisVert;

            vNewStep.x = 0;
            vNewStep.y = 0;
            vNewStep.z = myWorldLength;
            vNewStep = thisRot * vNewStep;

            tempCircleLoc += vNewStep;

        }

		float circum = xlocations[xlocations.Length - 1];
        for (int iSeg = 0; iSeg < rings.Length;  iSeg ++) {
            pi = steepnessScaler * rings[iSeg].rotVector.y;
            ya = -.2f * ((float)(360.0 * ((double)xlocations[iSeg] / (double)circum)));

            Quaternion thisVert = Quaternion.AngleAxis(pi, Vector3.right);
            Quaternion thisHoriz = Quaternion.AngleAxis(ya, Vector3.up);
            Quaternion thisRot = thisHoriz * thisVert;

            vNewStep.x = 0;
            vNewStep.y = 0;
            vNewStep.z = myWorldLength;
            vNewStep = thisRot * vNewStep;

            rings[iSeg].pos = vLastPosition + vNewStep;

            vLastPosition = rings[iSeg].pos;

            rings[iSeg].rotVector.x = ya;
            rings[iSeg].rotVector.y = pi;
            rings [iSeg].rot = Quaternion.Euler (pi, ya, 0);

            yaLast = ya;
        }
        CalcGuardrailHeights();
    }

    // Debug Stuff
	public void ApplyTwist (string twistmode) {
        // A null mode returns before logging; unknown names, and "default", change nothing.
        if (twistmode == null) {
            return;
        }
		Debug.Log ("%*%*%*%*%*%*%*%*%*%*%*%*%*%*%*%*%*%*%*" + "Apply Twist Mode: " + twistmode);
		// Each name maps to a curviness and steepness pair for ApplyCorkTwist, which here
		// overwrites ring positions, so modes applied one after another compound their pitch
		// scaling.
		switch (twistmode) {
		case "cork":
			ApplyCorkTwist(1, 1);
			break;
		case "straight":
			ApplyCorkTwist(0, 1);
			break;
		case "straightish":
			ApplyCorkTwist(0.6f, 1);
			break;
		case "straightisher":
			ApplyCorkTwist(0.4f, 1);
			break;
		case "straightishest":
			ApplyCorkTwist(0.15f, 1);
			break;
		case "straightishest_flatishest":
			ApplyCorkTwist(0.1f, 0.1f);
			break;
		case "straightishest_flatish":
			ApplyCorkTwist(0.1f, 0.3f);
			break;
		case "straightisher_flatish":
			ApplyCorkTwist(0.4f, 0.3f);
			break;
		case "straight_flat50":
			ApplyCorkTwist(0.0f, 0.5f);
			break;
		case "straight_flat25":
			ApplyCorkTwist(0.0f, 0.25f);
			break;
		case "straight_flatish":
			ApplyCorkTwist(0.0f, 0.3f);
			break;
		case "straight_flatisher":
			ApplyCorkTwist(0.0f, 0.2f);
			break;
		case "straight_flatishest":
			ApplyCorkTwist(0.0f, 0.1f);
			break;
		case "straight_flat":
			ApplyCorkTwist(0f, 0f);
			break;
		case "cork_flatish":
			ApplyCorkTwist(1f, 0.4f);
			break;
		case "circle":
			ApplyCircleTwist();
			break;
		case "default":
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Half-angle form with yaw about Y, pitch about X and roll about Z, in radians. Example: yaw π
	/// with the others 0 gives (0, 1, 0, 0).
	/// </summary>
	private void BuildQuaternionFromYawPitchRoll(float yaw, float pitch, float roll, out Quaternion result) {
		// Roll first, about axis the object is facing, then
		// pitch upward, then yaw to face into the new heading
		float halfRoll = roll * 0.5f;
		float sinRoll = (float)Math.Sin(halfRoll);
		float cosRoll = (float)Math.Cos(halfRoll);
		
		float halfPitch = pitch * 0.5f;
		float sinPitch = (float)Math.Sin(halfPitch);
		float cosPitch = (float)Math.Cos(halfPitch);
		
		float halfYaw = yaw * 0.5f;
		float sinYaw = (float)Math.Sin(halfYaw);
		float cosYaw = (float)Math.Cos(halfYaw);
		
		result.x = (cosYaw * sinPitch * cosRoll) + (sinYaw * cosPitch * sinRoll);
		result.y = (sinYaw * cosPitch * cosRoll) - (cosYaw * sinPitch * sinRoll);
		result.z = (cosYaw * cosPitch * sinRoll) - (sinYaw * sinPitch * cosRoll);
		result.w = (cosYaw * cosPitch * cosRoll) + (sinYaw * sinPitch * sinRoll);
	}
	
	/// <summary>
	/// Only a unit quaternion yields a pure rotation here, and the last row and column carry no
	/// translation. Example: (0, 0, 0, 1) gives the identity.
	/// </summary>
	private void BuildMatrixFromQuaternion (ref Quaternion quaternion, out Matrix4x4  result) {
		// Precalculate coordinate products
		float x = quaternion.x * quaternion.x;
		float y = quaternion.y * quaternion.y;
		float z = quaternion.z * quaternion.z;
		float xy = quaternion.x * quaternion.y;
		float zw = quaternion.z * quaternion.w;
		float zx = quaternion.z * quaternion.x;
		float yw = quaternion.y * quaternion.w;
		float yz = quaternion.y * quaternion.z;
		float xw = quaternion.x * quaternion.w;
		
		result.m00 = 1 - 2 * (y + z);
		result.m01 = 2 * (xy + zw);
		result.m02 = 2 * (zx - yw);
		result.m03 = 0;
		
		result.m10 = 2 * (xy - zw);
		result.m11 = 1 - 2 * (z + x);
		result.m12 = 2 * (yz + xw);
		result.m13 = 0;
		
		result.m20 = 2 * (zx + yw);
		result.m21 = 2 * (yz - xw);
		result.m22 = 1 - 2 * (y + x);
		result.m23 = 0;
		
		result.m30 = 0;
		result.m31 = 0;
		result.m32 = 0;
		result.m33 = 1;
	}
}
