using UnityEngine;

//used to take in a worldSpace position and translate it to screenSpace making sure it stays 2d
public class TranslateToScreenSpace : MonoBehaviour
{

    public Transform attachPoint;
    public Camera cam;

    void Update()
    {
        // Viewport coordinates run 0-1, which is the range GUIText positions use.
        transform.position = cam.WorldToViewportPoint(attachPoint.position);
    }

}
