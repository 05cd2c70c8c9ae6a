/*
 * Shows the pending score of the trick in progress as text, clearing it when no trick runs or the
 * score is not positive.
 */
using UnityEngine;

public class TrickScore_Flyup : MonoBehaviour
{
    public TextMesh textMesh;

    public SurferTricks surferTricks;

    float desiredFlyupHeight;
    float flyupHeight;

    int prevShownScore = -1;

    void LateUpdate()
    {
        // -1 marks no running trick; the text is rewritten only when the value changes, and "#,#"
        // inserts the culture's group separator, e.g. 12500 becomes 12,500.
        int currentTrickPendingScore = -1;
        if (surferTricks.trickID >= 0)
        {
            currentTrickPendingScore = surferTricks.GetCurrentTrickPendingScore();
        }

        if (currentTrickPendingScore != prevShownScore)
        {
            if (currentTrickPendingScore > 0)
            {
                textMesh.text = currentTrickPendingScore.ToString("#,#");
            }
            else
            {
                textMesh.text = string.Empty;
            }
        }

        prevShownScore = currentTrickPendingScore;
    }

    void MsgUpdatedTrickScore(int newTrickScore)
    {
        if (newTrickScore <= 0)
        {
            textMesh.text = string.Empty;
            return;
        }

        flyupHeight = 0.0f;
        desiredFlyupHeight = 0.0f;
        textMesh.text = newTrickScore.ToString("#,#");
    }

}
