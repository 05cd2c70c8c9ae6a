/*
 * Keeps a live ranked scoreboard of named competitors. SetScore updates a list sorted by
 * descending score and marks it dirty. A coroutine started in Start checks the flag every 0.25
 * seconds and syncs one row object per name. It creates rows for new names, refreshes score text
 * and moves rows to their rank slot. Rows are keyed by competitor name, so one name always maps to
 * one row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LiveScoreboard : MonoBehaviour {
    /// <summary>
    /// A struct, so copies read from displayRows must be written back after changes.
    /// </summary>
    private struct DisplayRow {
        public uint score;
        public string displayScore;
        public int currentRank;
        public GameObject go;
        public TextMesh nameField;
        public TextMesh scoreField;
    }

    private static LiveScoreboard s_Instance = null;

    public static LiveScoreboard instance {
        get {
            if (s_Instance == null) {
                // The result of the scene search is cached; the warning is logged only in the
                // editor.
                s_Instance = FindObjectOfType(typeof(LiveScoreboard)) as LiveScoreboard;

                if (s_Instance == null && Application.isEditor) {
                    Debug.LogWarning("Could not locate a LiveScoreboard object. You should have exactly one LiveScoreboard in the scene.");
                }
            }
            return s_Instance;
        }
    }
    /// <summary>
    /// Same lookup as instance, but without the warning.
    /// </summary>
    public static bool Exists() {
        if (s_Instance == null) {
            s_Instance = FindObjectOfType(typeof(LiveScoreboard)) as LiveScoreboard;
        }
        return s_Instance != null;
    }
    public GameObject scoreboardRow;
    public Vector3 topRowPos;
    public Vector3 rowSpacing;
    /// <summary>
    /// Set by SetScore and cleared by the coroutine after a redraw, so many updates within 0.25
    /// seconds cause one redraw.
    /// </summary>
    private bool dirty;
    public class LiveScoreboardPlayer {
        public string name;
        public uint score;
        public string displayScore;

    }
    public List<LiveScoreboardPlayer> liveScoreboardPlayers;
    private Dictionary<string, DisplayRow> displayRows;
	void Start () {
        displayRows = new Dictionary<string, DisplayRow>();
        liveScoreboardPlayers = new List<LiveScoreboardPlayer>();
        StartCoroutine(LoopUpdateScoreDisplay());
	}

	private void SortLiveScoreboardPlayers() {
        liveScoreboardPlayers.Sort((LiveScoreboardPlayer lsp1, LiveScoreboardPlayer lsp2) => {
            // Arguments are reversed to sort highest score first; List.Sort is not stable, so
            // equal scores may swap places.
            return lsp2.score.CompareTo(lsp1.score);
        });
    }

    public void SetScore(string competitorName, uint competitorScore) {
        SetScore(competitorName, competitorScore, null);
    }

    public void SetScore(string competitorName, uint competitorScore, string displayScore) {
        if (string.IsNullOrEmpty(displayScore)) {
            // Thousands separators: 1234567 becomes "1,234,567"; with this format a score of 0
            // gives an empty string.
            displayScore = competitorScore.ToString("#,#");
        }
        bool found = false;
        for (int i = 0; i < liveScoreboardPlayers.Count; i++) {
            // Names are matched exactly; an unknown name adds a new entry.
            if (liveScoreboardPlayers[i].name == competitorName) {
                liveScoreboardPlayers[i].score = competitorScore;
                liveScoreboardPlayers[i].displayScore = displayScore;
                found = true;
                break;
            }
        }
        if (!found) {
            LiveScoreboardPlayer newLSP = new LiveScoreboardPlayer();
            newLSP.name = competitorName;
            newLSP.score = competitorScore;
            newLSP.displayScore = displayScore;
            liveScoreboardPlayers.Add(newLSP);
        }
        SortLiveScoreboardPlayers();
        dirty = true;
    }

    private void UpdateDisplayRowTextScore(DisplayRow dr, bool transitionSlowly) {
        if (dr.scoreField != null) {
            dr.scoreField.text = dr.displayScore;
        }
    }

    private void MoveDisplayRowToRank(DisplayRow dr, bool transitionSlowly) {
        // Rank 0 sits at topRowPos and each rank below adds one rowSpacing: rank 2 is topRowPos +
        // 2 * rowSpacing.
        Vector3 newPos = topRowPos + rowSpacing * (float)dr.currentRank;
        if (!transitionSlowly) {
            dr.go.transform.localPosition = newPos;
        }
        else {
            float time = 0.6f;
            // Tweens the local position over 0.6 seconds with an exponential ease-out.
            iTween.MoveTo(dr.go, iTween.Hash("easetype", iTween.EaseType.easeOutExpo,
                                                      "x", newPos.x,
                                                      "y", newPos.y,
                                                      "z", newPos.z,
                                                      "time", time,
                                                      "isLocal", true));
        }
    }

    private void UpdateScoreDisplay() {
        DisplayRow displayRow = new DisplayRow();
        for (int i = 0; i < liveScoreboardPlayers.Count; i++) {
            // On a miss, TryGetValue resets displayRow to its default, so a new row starts with
            // empty fields.
            if (displayRows.TryGetValue(liveScoreboardPlayers[i].name, out displayRow)) {
                displayRow.score = liveScoreboardPlayers[i].score;
                displayRow.displayScore = liveScoreboardPlayers[i].displayScore;
                UpdateDisplayRowTextScore(displayRow, true);

                // Rows move only when their rank changes, so settled rows are not re-tweened.
                if (displayRow.currentRank != i) {
                    displayRow.currentRank = i;
                    MoveDisplayRowToRank(displayRow, true);
                }

                // Writes the modified struct copy back; without this the new rank would be lost
                // and the row re-tweened on each redraw.
                displayRows[liveScoreboardPlayers[i].name] = displayRow;
            }
            else {
                displayRow.score = liveScoreboardPlayers[i].score;
                displayRow.displayScore = liveScoreboardPlayers[i].displayScore;
                displayRow.currentRank = i;
                displayRow.go = (GameObject)Instantiate(scoreboardRow);
                displayRow.go.transform.parent = transform;
                TextMesh[] tmArr = displayRow.go.GetComponentsInChildren<TextMesh>();
                for (int j = 0; j < tmArr.Length; j++) {
                    // Text fields are found by the placeholder text the row prefab ships with,
                    // before it is overwritten.
                    if (tmArr[j].text == "username") displayRow.nameField = tmArr[j];
                    if (tmArr[j].text == "score") displayRow.scoreField = tmArr[j];
                }
                if (displayRow.nameField != null) {
                    displayRow.nameField.text = liveScoreboardPlayers[i].name;
                }
                UpdateDisplayRowTextScore(displayRow, false);
                displayRows.Add(liveScoreboardPlayers[i].name, displayRow);
                MoveDisplayRowToRank(displayRow, false);
            }
        }
    }
    
    private IEnumerator LoopUpdateScoreDisplay() {
        // The loop ends the first time it finds the component disabled; Start runs once, so this
        // coroutine is not restarted afterwards.
        while (enabled) {
            yield return new WaitForSeconds(0.25f);
            if (dirty) {
                UpdateScoreDisplay();
                dirty = false;
            }
        }
    }
}
