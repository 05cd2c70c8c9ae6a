/*
 * Replays a finished ride on the minimap as a line drawn left to right over the track profile. The
 * line is raised by the recorded jump height at each ring and turns white while airborne, and the
 * score breakdown is shown beside it. Start fills the score texts and schedules Build, which
 * allocates the point and colour buffers, creates the line and one label per landed jump, then
 * starts the repeating UpdateTimed. Each UpdateTimed tick advances songProgress, writes points
 * through AddLineSegment, skips ahead over grounded stretches, and places a jump's label through
 * MarkAirTimeForJump once the replay reaches its landing ring. The vertical range and scale come
 * from the MinimapTexture in minimap.
 */
using UnityEngine;

public class MinimapRideSummary : MonoBehaviour
{
    public MinimapTexture minimap;
    public float jumpHeightScaler;
    
    bool displayOnStart = true;
    
    public Color colorNormal;
    public Color colorJump;

    TrackServer.Node[] rings;
    float maxY;
    float minY;
    /// <summary>
    /// Replay position as a fraction of the ride, from 0 up to but not including 1; it wraps to 0
    /// and restarts the line once it reaches 1.
    /// </summary>
    float songProgress;
    int lineIndex;

    public GameObject airTimeTextPrefab;
    GameObject[] airTextClones;

    Vector2[] line;
    Color[] lineColors;
    VectorLine vectorLine;

    public Material lineMaterial;
    public float lineWidth;

    public SpriteText spriteText_Heading;
    public SpriteText spriteText_BlocksPoints;
    public SpriteText spriteText_TrickPoints;
    public SpriteText spriteText_FinalPoints;
    public Transform jumpPointsText_Parent;

    /// <summary>
    /// Progress added per replay step, so one full pass takes 1000 steps.
    /// </summary>
    float tickSpeed = .001f;
    int currentAirTextClone;
    int nmConsecutiveAirborneLines;

    void Start()
    {
        maxY = minimap.GetMaxY();
        minY = minimap.GetMinY();

        // Build runs half a second later; the height range read just above is read again on every
        // UpdateTimed tick.
        Invoke ("Build", .5f);

        int finalScore = (int)ScorecardFinal.finalScore;
        int trickPoints = ScorecardFinal.totalTrickPoints;

        // Block points are the part of the final score that did not come from tricks. The "#,#"
        // format prints nothing for 0, so a zero score shows no digits.
        spriteText_BlocksPoints.Text = "Block Points: " + (finalScore - trickPoints).ToString("#,#");
        spriteText_TrickPoints.Text = "Trick Points: " + trickPoints.ToString("#,#");
        spriteText_FinalPoints.Text = "Final Score: " + finalScore.ToString("#,#");
    }

    void OnDisable()
    {
        if (vectorLine != null)
        {
            Vector.DestroyLine(vectorLine);
        }
        vectorLine = null;
    }

    void Build()
    {
        rings = Highway.Instance.rings;

        if (rings != null)
        {
            Vector.SetCamera(); // somewhat rude way of user ensuring / loading

            float width = 0;

            minimap.setMapSize();

            // One point per replay tick across the whole ride, and a continuous line needs one
            // fewer colour than points.
            int nmPoints = Mathf.CeilToInt(1f / tickSpeed) + 2;
            // With tickSpeed at .001 this allocates CeilToInt(1000) + 2 = 1002 points and 1001
            // colours, since colours belong to the segments between points.
            line = new Vector2[nmPoints];
            lineColors = new Color[nmPoints - 1];

            // Create the vector line!
            vectorLine = new VectorLine("MyJumpsLine", line, lineColors,
                lineMaterial, lineWidth, width, 2, LineType.Continuous, Joins.Fill);

            // Draw the line at start so user can see it in debug
            Vector.DrawLine(vectorLine);

            // spawn texts
            if (ScorecardFinal.jumpsLandedStats != null)
            {
                // One label per landed jump, used in order by MarkAirTimeForJump through
                // currentAirTextClone.
                airTextClones = new GameObject[ScorecardFinal.jumpsLandedStats.Length];
                for (int i = 0; i < ScorecardFinal.jumpsLandedStats.Length; i++)
                {
                    airTextClones[i] = (GameObject)GameObject.Instantiate(airTimeTextPrefab);
                    airTextClones[i].transform.parent = jumpPointsText_Parent;
                }

                // The replay animation only starts when jump stats exist; otherwise the line stays
                // as first drawn.
                InvokeRepeating("UpdateTimed", .2f, .033f);
            }

        }
    }

    /// <summary>
    /// Writes one point into line at lineIndex and returns the recorded jump height at that ring,
    /// which UpdateTimed uses to count airborne steps.
    /// </summary>
    float AddLineSegment(float songProgress, int iCurrentRing)
    {
        // define height
        float jumpHeight = ScorecardFinal.recordedSurferJumpHeights[iCurrentRing];
        
        float yValue = rings[iCurrentRing].pos.y + jumpHeightScaler * jumpHeight;

        // Normalizes against the minimap's range: yValue equal to minY gives 0, equal to maxY
        // gives 1, and jumps can push it above 1.
        float yRatio = (yValue - minY)/(maxY - minY);

        // convert song progress and height to current pixel coordinates

        int duration_xIndex = (int)(songProgress*minimap.mapSize.x);

        // Example: songProgress .5 on a 600-pixel-wide map gives x = 300 + mapPos.x; the height
        // ratio is also multiplied by honestMinimapHeightScaler so the replay uses the static
        // profile's vertical scale.
        Vector2 newPixel = new Vector2(duration_xIndex + minimap.mapPos.x, minimap.honestMinimapHeightScaler * yRatio * minimap.mapSize.y + minimap.mapPos.y);


        line[lineIndex] = newPixel;

        // lineColors holds one fewer entry than line, so the final slot gets no colour.
        if (lineIndex < lineColors.Length)
        {
            // update the color --- we don't want to display the track color during a jump
            lineColors[lineIndex] = jumpHeight > 0 ? Color.white : rings[iCurrentRing].color;
        }

        return jumpHeight;
    }

    void MarkAirTimeForJump()
    {
        if (currentAirTextClone >= airTextClones.Length)
        {
            return;
        }
        
        int iCurrentRing = (int)(rings.Length*songProgress);

        GameObject clone = airTextClones[currentAirTextClone];
        SpriteText spriteText = clone.GetComponentInChildren<SpriteText>();

        if (ScorecardFinal.jumpsLandedStats[currentAirTextClone].pointsScored > 0)
        {
            spriteText.Text = ScorecardFinal.jumpsLandedStats[currentAirTextClone].pointsScored.ToString("#,#") + " points";
            
            // Larger scores get larger text: above 22222 size 10, above 11111 size 8, otherwise 6.
            if (ScorecardFinal.jumpsLandedStats[currentAirTextClone].pointsScored > 22222)
            {
                spriteText.characterSize = 10f;
            }
            else if (ScorecardFinal.jumpsLandedStats[currentAirTextClone].pointsScored > 11111)
            {
                spriteText.characterSize = 8f;
            }
            else
            {
                spriteText.characterSize = 6f;
            }
        }
        else
        {
            // A jump that scored nothing is labelled by what it could have earned: "epic fail"
            // from 10000 up, "crash" above 0, and no text otherwise.
            if (ScorecardFinal.jumpsLandedStats[currentAirTextClone].potentialPoints >= 10000)
            {
                spriteText.Text = "epic fail";
            }
            else if (ScorecardFinal.jumpsLandedStats[currentAirTextClone].potentialPoints > 0)
            {
                spriteText.Text = "crash";
            }
            else
            {
                spriteText.Text = string.Empty;
            }
        }

        // used to determine appropriate length of white segment
        Vector3 pos = line[lineIndex];

        // convert the vector to be between 100 and -100 in both dimensions
        pos.y = 200f*(-.5f + pos.y/Screen.height);
        // Example on a 1920x1080 screen: pixel (960, 810) gives y = 200*(-.5 + .75) = 50 and x =
        // 1.78*200*0 = 0, so the label sits at the line's head in -100..100 units, with x widened
        // by the aspect ratio.
        float ratio = (float)Screen.width/Screen.height;
        pos.x = ratio*200f*(-.5f + pos.x/Screen.width);
        pos.z = -2.1f;
        
        clone.transform.position = pos;

        nmConsecutiveAirborneLines = 0;
        
        currentAirTextClone++;
    }

    /// <summary>
    /// Runs every .033 seconds once Build has created the labels; each call writes at least one
    /// point, then skips ahead over grounded stretches so that only airborne sections animate step
    /// by step.
    /// </summary>
    void UpdateTimed()
    {
        if (!this.enabled || !this.gameObject.active)
        {
            return;
        }

        if (vectorLine == null)
        {
            return;
        }

        // The replay pauses whenever CharacterManager reports canJump as false.
        if (! CharacterManager.Instance.canJump)
        {
            return;
        }

        rings = Highway.Instance.rings;

        if (rings == null)
        {
            Debug.LogWarning("MinimapJumpMarkers: tried to use highway.rings before it was initialized");
            return;
        }

        // Re-read every tick so a rebuild of the minimap, such as after new track colours, is
        // picked up.
        maxY = minimap.GetMaxY();
        minY = minimap.GetMinY();


        // mark current jump text
        int iCurrentRing = (int)(rings.Length*songProgress);
        // Example: with 3000 rings and songProgress .25 the current ring is 750; once that reaches
        // the next jump's landing ring, that jump's label is shown.
        if (currentAirTextClone < airTextClones.Length)
        {
            if (iCurrentRing >= ScorecardFinal.jumpsLandedStats[currentAirTextClone].landingRing)
            {
                MarkAirTimeForJump();
            }
        }

        // Recomputing the map rectangle each tick keeps new points aligned if the screen size
        // changes.
        minimap.setMapSize();

        float jumpAmount = AddLineSegment(songProgress, iCurrentRing);

        if (jumpAmount > .1f)
        {
            nmConsecutiveAirborneLines++;
        }

        // get a fresh song progress for next calculation
        int prevLineIndex = lineIndex;
        lineIndex++;

        // Clamping keeps writes inside the buffer; further steps overwrite the last slot.
        if (lineIndex >= line.Length)
        {
            lineIndex = line.Length-1;
        }


        songProgress += tickSpeed;
        
        // At the end of a pass the line restarts from the left edge; currentAirTextClone is not
        // reset, so labels already placed stay where they are.
        if (songProgress >= 1)
        {
            songProgress = 0;
            lineIndex = 0;
            nmConsecutiveAirborneLines = 0;
        }

        // While the current ring's recorded jump height is below .01 (on the ground), keep
        // stepping and writing points within this same tick, so ground stretches appear at once.
        if (ScorecardFinal.jumpsLandedStats.Length > 0)
        {
            iCurrentRing = (int)(rings.Length*songProgress);
            int nmLoops = 0;

            while (ScorecardFinal.recordedSurferJumpHeights[iCurrentRing] < .01f)
            {
                // update current ring
                iCurrentRing = (int)(rings.Length*songProgress);

                // mark current jump text
                if (currentAirTextClone < airTextClones.Length)
                {
                    if (iCurrentRing >= ScorecardFinal.jumpsLandedStats[currentAirTextClone].landingRing)
                    {
                        MarkAirTimeForJump();
                    }
                }

                AddLineSegment(songProgress, iCurrentRing);
                
                // jump the line ahead if .. we havn't finished run thru segments
                prevLineIndex = lineIndex;
                lineIndex++;

                if (lineIndex >= line.Length)
                {
                    lineIndex = line.Length-1;
                }
                
                songProgress += tickSpeed;
                
                if (songProgress >= 1)
                {
                    songProgress = 0;
                    lineIndex = 0;
                    nmConsecutiveAirborneLines = 0;
                }

                nmLoops++;
                // 2000 steps is two full passes at this tickSpeed, so the loop ends even when no
                // ring records a jump height.
                if (nmLoops > 2000)
                {
                    Debug.LogError("MinimapJumpMarkers has looped to much. breaking");
                    break;
                }
            }
        }
        

        // populate the rest of the line with the prev value
        for (int i = prevLineIndex; i < line.Length; i++)
        {
            // Moves every slot after the head onto the last written point, so the unrevealed part
            // of the line has zero length.
            line[i] = line[prevLineIndex];
        }

        // Colours are pushed before drawing because AddLineSegment changes lineColors in place.
        Vector.SetColors(vectorLine, lineColors);

        // draw the line chart!
        Vector.DrawLine(vectorLine);
    }
}
