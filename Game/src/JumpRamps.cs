/*
 * Places a pool of wide jump ramps on the highway at rings with long jumps as the playhead moves.
 * Init scans the rings once and builds the list of jump rings. After GameplayStart, PlaceJumpRamps
 * runs every half second. It recycles ramps that have fallen behind the playhead onto the next
 * unused jump ring.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpRamps : MonoBehaviour {
    public Object rampWide;
    public Object rampThin;
    GameObject[] rampsWide;
    GameObject[] rampsThin;

    int backJumpRingIndex;
    /// <summary>
    /// The ring each pooled ramp sits on, matched to rampsWide by index.
    /// </summary>
    int[] rampRings;

    SongSync.HighwayPosition mPlayHead;

    bool initialized = false;

    List<int> jumpnodes;
    /// <summary>
    /// Index of the next unused entry in jumpnodes; it is never reset, so each jump ring gets a
    /// ramp once.
    /// </summary>
    int nextJumpNode;
    void Init() {
        float minSecondsJump = 4;
        mPlayHead = new SongSync.HighwayPosition();

        int numRamps = 10;

        rampRings = new int[numRamps];

        rampsWide = new GameObject[numRamps];

        for (int i = 0; i < numRamps; i++) {
            // A far negative ring counts as behind the playhead, so every ramp is free on the
            // first PlaceJumpRamps call.
            rampRings[i] = -9999;
            rampsWide[i] = (GameObject)Instantiate(rampWide);
            rampsWide[i].transform.parent = transform;
            rampsWide[i].SetActiveRecursively(false);
        }

        jumpnodes = new List<int>();
        const int segmentSizeCalc = 15;
        TrackServer.Node[] rings = Highway.Instance.rings;

        // Blocks of 15 rings: rings 0-14, 15-29 and so on; the last block may be shorter.
        for (int i = 0; i < rings.Length; i += segmentSizeCalc) {
            float longestJumpSeconds = -999;
            int longestJumpIndex = 0;
            for (int j = 0; j < segmentSizeCalc; j++) {
                int index = i + j;
                if (index >= rings.Length) {
                    continue;
                }
                // Strictly greater, so among equal jump times the first ring in the block is kept.
                if (rings[index].jumpSeconds > longestJumpSeconds) {
                    longestJumpSeconds = rings[index].jumpSeconds;
                    longestJumpIndex = index;
                }
            }

            // Only blocks whose longest jump lasts at least 4 seconds get a ramp.
            if (longestJumpSeconds >= minSecondsJump) {
                // The search window spans 30 rings on each side of the block's peak, clamped to
                // the track: a peak at ring 10 searches rings 0 to 39.
                int minOffset = Mathf.Max(0, longestJumpIndex - segmentSizeCalc * 2);
                int maxOffset = Mathf.Min(rings.Length - 1, longestJumpIndex + segmentSizeCalc * 2);
                for (int j = minOffset; j < maxOffset; j++) {
                    // A strictly longer jump inside the window replaces the block's own peak; the
                    // window's longest jump gets the node. Nodes land in scan order, not ring order.
                    if (rings[j].jumpSeconds > longestJumpSeconds) {
                        longestJumpSeconds = rings[j].jumpSeconds;
                        longestJumpIndex = j;
                    }
                }
                // Neighbouring blocks can settle on the same ring through their windows, so
                // duplicates are dropped.
                if (!jumpnodes.Contains(longestJumpIndex)) {
                    jumpnodes.Add(longestJumpIndex);
                }
            }
        }
    
        initialized = true;
    }

    void OnEnable() {
        Messenger.AddListener(GameMsg.GameplayStart, OnGameplayStart);
    }
    
    void OnDisable() {
        Messenger.RemoveListener(GameMsg.GameplayStart, OnGameplayStart);
        // Stops the repeating PlaceJumpRamps call started in OnGameplayStart.
        CancelInvoke();
    }
    void OnGameplayStart() {
        if (enabled) {
            InvokeRepeating("PlaceJumpRamps", 0, 0.5f);
        }
    }

    void PlaceJumpRamps() {
        if(!CharacterManager.Instance.useRamps) {
            return;
        }

        if (!initialized) {
            // Deferred until the first placement because it reads the highway rings.
            Init();
        }

        int headRing = SongSync.Playhead.iCurrentRing;
        int renderRingRange = 50;
        int mostNegativeRing = 0;

        for(int i = 0; i < rampsWide.Length; i++) {
            // A ramp counts as passed once its ring is more than 50 rings behind the playhead:
            // with the head at ring 120, ramps on rings below 70 are recycled.
            if (rampRings[i] < headRing - renderRingRange) {
                rampsWide[i].SetActiveRecursively(false);

                // Once every jump ring has been used, recycled ramps stay hidden.
                if (nextJumpNode < jumpnodes.Count) {
                    int j = jumpnodes[nextJumpNode++];
                    rampsWide[i].transform.position = Highway.Instance.rings[j].pos;
                    rampsWide[i].transform.rotation = Highway.Instance.rings[j].rot;
                    rampsWide[i].SetActiveRecursively(true);
                    rampRings[i] = j;
                }
            }
        }
    }
}
