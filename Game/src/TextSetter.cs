/*
 * Writes a string into a SpriteText and/or TextMesh. If either reference is assigned in the
 * inspector, it uses those; otherwise it searches under this object. Start applies staticMessage
 * when it is non-empty. The SpriteText search goes one level at a time: the single-object overload
 * checks the object itself, then passes its direct children to the list overload, which checks a
 * whole level before going down to the next, so the shallowest match wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextSetter : MonoBehaviour
{
    public SpriteText spriteText;
    public TextMesh textMesh;
    public string staticMessage;

    // Use this for initialization
    void Start () {
        // An empty staticMessage leaves the text as authored.
        if (staticMessage.Length > 0)
        {
            SetText(staticMessage);
        }
    }

    public void SetMaxWidth(float width)
    {
        if (spriteText == null)
        {
            SpriteText sp = GetTopmostSpriteText(gameObject);
            if (sp != null)
            {
                sp.maxWidth = width;
            }
        }
        else
        {
            spriteText.maxWidth = width;
        }
    }

    public void SetText(string message)
    {
        // The search runs only when neither reference is assigned, and it can then set both a
        // found SpriteText and a found TextMesh.
        if (spriteText == null && textMesh == null)
        {
            SpriteText sp = GetTopmostSpriteText(gameObject);
            if (sp != null)
            {
                sp.Text = message;
            }

            // This uses Unity's own child lookup, which also checks this object itself.
            TextMesh tm = gameObject.GetComponentInChildren<TextMesh>();
            if (tm != null)
            {
                tm.text = message;
            }
        }
        else
        {
            if (spriteText != null)
            {
                spriteText.Text = message;
            }
            if (textMesh != null)
            {
                textMesh.text = message;
            }
        }
    }

    private SpriteText GetTopmostSpriteText(GameObject go)
    {
        SpriteText sp = go.GetComponent<SpriteText>();
        if (sp != null)
        {
            return sp;
        }
        else
        {
            List<GameObject> children = new List<GameObject>();
            for (int i = 0; i < go.transform.GetChildCount(); i++)
            {
                children.Add(go.transform.GetChild(i).gameObject);
            }

            return GetTopmostSpriteText(children);
        }
    }

    private SpriteText GetTopmostSpriteText(List<GameObject> gos)
    {
        // An empty level ends the recursion with null.
        if (gos.Count < 1)
        {
            return null;
        }

        List<GameObject> children = new List<GameObject>();
        for (int i = 0; i < gos.Count; i++)
        {
            SpriteText sp = gos[i].GetComponent<SpriteText>();

            if (sp != null)
            {
                return sp;
            }
            else
            {
                for (int j = 0; j < gos[i].transform.GetChildCount(); j++)
                {
                    children.Add(gos[i].transform.GetChild(j).gameObject);
                }
            }
        }

        // Example: root has children A and B, and only B's child holds a SpriteText; A and B fail,
        // so their children form the next level and B's child is returned.
        return GetTopmostSpriteText(children);
    }

}
