using UnityEngine;
using System.Collections;

/// <summary>
/// Forces a UIButton into its hover look while the loaded scene index is in ForcedHoverScenes, and
/// can bold a child GUIText to match. Start launches one coroutine that rechecks at the end of
/// every frame for the object's lifetime. The coroutine is never started if there is no UIButton.
/// </summary>
public class ForceHoverByCurrentScene : MonoBehaviour
{
    public int[] ForcedHoverScenes;
    public bool boldGUITextOnForce = true;
    UIButton button;
    GUIText gtext;

    void Start()
    {
        button = base.gameObject.GetComponent<UIButton>();
        gtext = base.gameObject.GetComponentInChildren<GUIText>();
        if (button != null)
        {
            StartCoroutine(UpdateCO());
        }
    }

    IEnumerator UpdateCO()
    {
        while (true)
        {
            // A null list leaves the button's forced state untouched.
            if (ForcedHoverScenes != null)
            {
                bool forcedOn = false;
                for (int i = 0; i < ForcedHoverScenes.Length; i++)
                {
                    if (Application.loadedLevel == ForcedHoverScenes[i])
                    {
                        button.SetForceDisplayState_Hover(true);
                        forcedOn = true;
                        break;
                    }
                }
                if (!forcedOn)
                {
                    // The force is cleared explicitly when no index matches, so an earlier forced
                    // hover does not linger.
                    button.SetForceDisplayState_Hover(false);
                }
                if (boldGUITextOnForce && gtext != null)
                {
                    // Only the GUIText found on this object or its children at Start is changed.
                    gtext.fontStyle = forcedOn ? FontStyle.Bold : FontStyle.Normal;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
