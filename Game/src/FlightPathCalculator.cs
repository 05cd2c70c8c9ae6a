/*
 * Simulates a jump along the highway ring by ring and records, for each ring from the jump start,
 * the height the airborne player would have there. CalculateJumpHeights sets the launch speed,
 * calls CalculateJump to step velocity and gravity across ring timings until the path meets the
 * track, and switches to CalculateHop's sine arc when the air time is under the character's
 * minimum. Results are left in shared fields (jumpDistance, jumpRingStart and the local-player
 * copies) that callers read after the call, so each calculation overwrites the previous one. Init
 * must run first so the height buffer and gravity are set, and one shared instance is reached
 * through Instance.
 */
using UnityEngine;

public class FlightPathCalculator 
{
	/// <summary>
	/// Upward speed added to the track's own vertical speed at launch; reset to minJumpVel on every
	/// CalculateJumpHeights call and raised by 20 on each retry.
	/// </summary>
	public float jumpVel;

	private float minJumpTime;
	private float minJumpVel;
	private float gravity;
	private float gracePeriodBeforeGravity;
	/// <summary>
	/// Gravity is added once per 0.02 seconds of simulated air time, so the fall is stepped at a
	/// fixed rate whatever the spacing of the rings.
	/// </summary>
	private float accelerationUdateInterval = 0.02f;
	private bool allowPositiveYVel;
	private bool isElite;

	/// <summary>
	/// World-space Y per ring of the local player's path; index 0 is the ring at
	/// jumpRingStartLocalPlayer, and the array has one slot per ring from Init.
	/// </summary>
	public float[] jumpHeightsLocalPlayer;
	private int jumpRingStart;
	private int jumpDistance;
	public int jumpRingStartLocalPlayer;
	public int jumpDistanceLocalPlayer;

	private int jumpFixSteps;
	/// <summary>
	/// Set at the start of CalculateJump and cleared only when the path meets the track; if still
	/// set afterwards the jump distance is forced to 0.
	/// </summary>
	private bool bTriedToCalculateJumpPastTrackEnd;
	private bool useSmoothJumpPaths;

	private static FlightPathCalculator instance;

	/// <summary>
	/// The first instance built becomes the shared one; later constructions log an error and are
	/// not registered.
	/// </summary>
	public FlightPathCalculator()
    {
        if (instance != null)
        {
            Debug.LogError("FlightPathCalculator.cs DOH: tried to create a second singleton");
            return;
        }
        instance = this;
    }

	public void Init(TrackServer.Node[] rings)
	{
		jumpRingStart = 0;
		isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;
		gravity = CharacterManager.Instance.gravity;
		jumpHeightsLocalPlayer = new float[rings.Length];
	}

    /// <summary>
    /// Averages the track's vertical speed (physicalY change over seconds) across the 7 gaps of an
    /// 8-ring window, behind the playhead when possible and ahead of it near the start. For
    /// iCurrentRing 20 the gaps between rings 12 and 19 are used; for iCurrentRing 3, rings 3 to
    /// 10.
    /// </summary>
    public float GetCurrentYVel(TrackServer.Node[] rings, SongSync.HighwayPosition playhead)
    {
        int numNodes = 8;
        int start;
        int end;
        if (playhead.iCurrentRing > numNodes)
        {
            start = playhead.iCurrentRing - numNodes;
            end = playhead.iCurrentRing;
        }
        else
        {
            start = playhead.iCurrentRing;
            end = start + numNodes;
        }

        float height;
        float dt;
        float vel = 0f;
        for (int i = 0; i < numNodes - 1; i++)
        {
            height = rings[start + i + 1].physicalY - rings[start + i].physicalY;
            dt = rings[start + i + 1].seconds - rings[start + i].seconds;
            // A zero time gap would divide by zero, so the whole result becomes 0 instead.
            if (dt > 0f)
            {
                vel += height / dt;
            }
            else
            {
                if (end > 115)
                {
                    Debug.LogError("Flightplan: dt was zero in GetCurrentYVel");
                }
                return 0f;
            }
        }
        // Turns the sum of 7 gap speeds into their mean.
        vel /= (numNodes - 1);

        // Unless positive speeds are allowed, an uphill slope adds nothing, so only a downhill
        // track carries into the launch.
        if (allowPositiveYVel == false)
        {
            vel = Mathf.Min(0f, vel);
        }

        return vel;
    }

	public int GetJumpDistanceLocalPlayer()
	{
		return jumpDistanceLocalPlayer;
	}

	public int GetJumpFixSteps()
	{
		return jumpFixSteps;
	}

	// returns jump distance and saves jump heights for each row
    public int CalculateJumpHeights(SongSync.HighwayPosition playhead, TrackServer.Node[] rings)
	{
        // Copies the start ring and distance into the public fields that FlightPlan reads while
        // drawing.
        int jd = CalculateJumpHeights(ref jumpHeightsLocalPlayer, playhead, rings);
        jumpRingStartLocalPlayer = jumpRingStart;
        jumpDistanceLocalPlayer = jumpDistance;
        return jd;
	}

    /// <summary>
    /// Retries while the air time stays under minJumpTime, adding 20 to the launch speed each time;
    /// it stops early when a try never touched down. The retry count is also passed as the start
    /// height offset, so try n begins n units above the track.
    /// </summary>
    public int CalculateJumpHeights(ref float[] jumpHeights, SongSync.HighwayPosition playhead, TrackServer.Node[] rings)
    {
        jumpVel = minJumpVel;

        bool keepCalculating = true;
        float airSeconds = 0f;

        //if jumping past end of track, updates socring to fix this condition
        //only apply to the flight plan when we detect it happened
        float jumpFixStep = 0f;
        jumpFixSteps = 0;

        while (keepCalculating)
        {
            airSeconds = CalculateJump(ref jumpHeights, playhead, rings, true, jumpVel, -1f, jumpFixStep, 0f, 0f);
            if (airSeconds >= minJumpTime)
            {
                keepCalculating = false;
            }
            else
            {
                Debug.LogError("This shouldn't ever happen. JumpFixStep was used somehow");
                if (bTriedToCalculateJumpPastTrackEnd == true)
                {
                    //can't find valid jump, stop calculating. this is for the end of track case that this JumpFixStep conpensates for
                    keepCalculating = false;
                }
                else
                {
                    jumpFixSteps++;
                    jumpVel += 20f;
                    jumpFixStep++;
                }
            }
        }

        // A jump shorter than the character's minimum air time is replaced by a fixed hop; the
        // hop's return value is ignored and its ring count becomes jumpDistance.
        if (airSeconds < CharacterManager.Instance.minimumJump_Time)
        {
            CalculateHop(ref jumpHeights, playhead, rings, CharacterManager.Instance.minimumJump_Time);
        }
        
        return jumpDistance;
    }

    /// <summary>
    /// Continues a path from the global playhead with a given vertical speed and extra start
    /// height, with no ground launch, writing into and returning the same array.
    /// </summary>
    private float[] RecalculateJumpHeights(ref float[] jumpHeights, float startVel, float startJumpHeight, float lift, float liftDuration)
    {
        SongSync.HighwayPosition playhead = SongSync.Playhead;
        TrackServer.Node[] rings = Highway.Instance.rings;

        CalculateJump(ref jumpHeights, playhead, rings, false, 0f, startVel, startJumpHeight, lift, liftDuration);

        return jumpHeights;
    }

    /// <summary>
    /// Finds the first ring at least airSeconds after the start ring (or the last ring), then
    /// writes a half-sine arc of height minimumJump_MaxHeight above each ring's pos.y. With
    /// ringDist 4 the offsets are 0, 0.707, 1, 0.707 times that height.
    /// </summary>
    private float CalculateHop(ref float[] jumpHeights, SongSync.HighwayPosition playhead, TrackServer.Node[] rings, float airSeconds)
    {
        jumpDistance = 0;
        jumpRingStart = playhead.iCurrentRing;
        int end = playhead.iCurrentRing;
        float startTime = rings[jumpRingStart].seconds;

        for (int i = jumpRingStart; i < rings.Length; i++)
        {
            end = i;
            if (rings[i].seconds - startTime >= airSeconds)
            {
                break;
            }
        }

        // Zero when the start ring already meets the time, in which case no heights are written
        // and jumpDistance stays 0.
        int ringDist = end - jumpRingStart;
        float h = 0f;
        
        float maxHeight = CharacterManager.Instance.minimumJump_MaxHeight;
        for (int i = 0; i < ringDist; i++)
        {
            h = maxHeight * Mathf.Sin((float)i / (float)ringDist * Mathf.PI);
            jumpHeights[i] = (rings[i + jumpRingStart].pos.y + h);
            jumpDistance++;
        }
        
        return rings[end].seconds - rings[jumpRingStart].seconds;
    }

    /// <summary>
    /// Steps height forward ring by ring from the playhead using each ring's seconds and returns
    /// the air time from the current ring to the ring jumpDistance ahead, which is 0 when the path
    /// never comes down before the last five rings.
    /// </summary>
    private float CalculateJump(ref float[] jumpHeights, SongSync.HighwayPosition playhead, TrackServer.Node[] rings, bool isStartingOnGround, float jumpVel, float startVel, float startJumpHeight, float lift, float liftDuration)
    {
        bTriedToCalculateJumpPastTrackEnd = true;

        float jumpedTime = 0f;
        float gravityTime = 0f;

        float currentVel = startVel;

        if (isStartingOnGround == true)
        {
            currentVel = GetCurrentYVel(rings, playhead);
            currentVel += jumpVel;
        }
        
        jumpDistance = 0;

        // The playhead sits between two rings, so both its time and its physical height are
        // interpolated by fRingLerp.
        float secondsSinceRingLand = Mathf.Lerp(rings[playhead.iCurrentRing].seconds, rings[playhead.iNextRing].seconds, playhead.fRingLerp);
        float currentHeight = Mathf.Lerp(rings[playhead.iCurrentRing].physicalY, rings[playhead.iNextRing].physicalY, playhead.fRingLerp);

        if (startJumpHeight > 0f)
        {
            currentHeight += startJumpHeight;
        }

        float dt = rings[playhead.iNextRing].seconds - secondsSinceRingLand;
        float distanceFromLastRing = secondsSinceRingLand - rings[playhead.iCurrentRing].seconds;
        // Back-extrapolates along the launch speed to the current ring so entry 0 lies on the same
        // line as the launch point; 0.1 s past the ring at speed 30 puts it 3 units lower.
        float heightBackAtLastRing = currentHeight - distanceFromLastRing * currentVel;

        float height = heightBackAtLastRing;

        // Heights are simulated in physicalY units and stored in render space by adding their
        // offset above physicalY to the ring's pos.y.
        jumpHeights[jumpDistance++] = rings[playhead.iCurrentRing].pos.y + (height - rings[playhead.iCurrentRing].physicalY);
        currentHeight = currentHeight + (dt * currentVel);

        float height2 = currentHeight;

        jumpHeights[jumpDistance++] = rings[playhead.iNextRing].pos.y + (height2 - rings[playhead.iNextRing].physicalY);

        float t = dt;
        float gravt = t;
        float initialVel = currentVel;

        // Stops five rings short of the end, so a path still airborne there counts as never
        // landing.
        for (int i = playhead.iNextRing + 1; i < rings.Length - 5; i++)
        {
            dt = rings[i].seconds - rings[i - 1].seconds;
            currentHeight = currentHeight + (dt * currentVel);

            height = currentHeight - rings[i].physicalY;
            // The scaler changes only the stored render height; the simulated currentHeight used
            // for the landing test is unscaled.
            height *= CharacterManager.Instance.postPhysicsJumpHeightScaler;
            jumpHeights[jumpDistance++] = rings[i].pos.y + height;

            // The landing ring is the first one at or below the track, and its height has already
            // been written.
            if (currentHeight <= rings[i].physicalY)
            {
                bTriedToCalculateJumpPastTrackEnd = false;
                break;
            }

            gravityTime += dt;
            jumpedTime += dt;
            // Gravity starts only after gracePeriodBeforeGravity of air time; gravt carries
            // leftover time, so a 0.05 s gap adds gravity twice and keeps 0.01.
            if (jumpedTime > gracePeriodBeforeGravity)
            {
                gravt += dt;
                while (gravt > accelerationUdateInterval)
                {
                    gravt -= accelerationUdateInterval;
                    currentVel += gravity;
                }
            }
        }

        float timeElapsed = rings[playhead.iCurrentRing + jumpDistance].seconds - rings[playhead.iCurrentRing].seconds;

        // Smooth mode reruns the flight from the launch speed with every gap replaced by the mean
        // gap of the first pass's span, overwriting entries from index 2 and deciding the landing
        // again.
        if (useSmoothJumpPaths == true)
        {
            if (bTriedToCalculateJumpPastTrackEnd == false && jumpDistance > 0)
            {
                currentVel = initialVel;
                gravt = t;

                bTriedToCalculateJumpPastTrackEnd = true;
                int startIndex = playhead.iCurrentRing;
                int endIndex = startIndex + jumpDistance;

                float avgDeltaTime = (rings[endIndex].seconds - rings[startIndex].seconds) / (endIndex - startIndex);

                height = jumpHeights[1];

                // Entries 0 and 1 from the first pass are kept as the start of the smoothed path.
                jumpDistance = 2;

                for (int i = playhead.iNextRing + 1; i < rings.Length - 5; i++)
                {
                    dt = avgDeltaTime;

                    height += (dt * currentVel);
                    jumpHeights[jumpDistance++] = height;

                    if (height <= rings[i].physicalY)
                    {
                        bTriedToCalculateJumpPastTrackEnd = false;
                        break;
                    }

                    gravityTime += dt;
                    jumpedTime += dt;
                    if (jumpedTime > gracePeriodBeforeGravity)
                    {
                        gravt += dt;
                        while (gravt > accelerationUdateInterval)
                        {
                            gravt -= accelerationUdateInterval;
                            currentVel += gravity;
                        }
                    }
                }
            }

            float calculatedTime = rings[playhead.iCurrentRing + jumpDistance].seconds - rings[playhead.iCurrentRing].seconds;
        }

        // No landing found, so the distance is 0 and the returned air time is 0.
        if (bTriedToCalculateJumpPastTrackEnd == true)
        {
            jumpDistance = 0;
        }

        jumpRingStart = playhead.iCurrentRing;
        
        return rings[playhead.iCurrentRing + jumpDistance].seconds - rings[playhead.iCurrentRing].seconds;
    }

    /// <summary>
    /// Builds the instance on first access; the constructor stores itself in the static field.
    /// </summary>
    public static FlightPathCalculator Instance
    {
        get
        {
            if (instance == null)
            {
                new FlightPathCalculator();
            }
            return instance;
        }
    }
}
