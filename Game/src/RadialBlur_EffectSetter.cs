/*
 * Drives the radial blur from the camera bias every frame and scales it by a strength that the
 * UpdateRadialBlurStrength message sets; a strength of 0 turns the blur component off and stops
 * the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadialBlur_EffectSetter : MonoBehaviour
{
    public RadialBlur radialBlur;
    public CameraTricky cameraTricky;
    public Surfer surfer;
    float strengthScaler = 1f;

    void OnEnable()
    {
        StartCoroutine(UpdateCo());
        Messenger<float>.AddListener("UpdateRadialBlurStrength", OnUpdateRadialBlurStrength);
    }
    void OnDisable()
    {
        Messenger<float>.RemoveListener("UpdateRadialBlurStrength", OnUpdateRadialBlurStrength);
    }

    void OnUpdateRadialBlurStrength (float str)
    {
        strengthScaler = str;
        radialBlur.enabled = strengthScaler == 0 ? false : true;
        // Stopping first keeps a single update loop running after repeated messages.
        StopAllCoroutines();
        if (strengthScaler != 0f) StartCoroutine(UpdateCo());
    }
    IEnumerator UpdateCo()
    {
        while (true)
        {
            float bias = cameraTricky.GetCurrentCamBias();
            // Blur starts at bias 0.6 and rises by 5 per unit of bias: 0.7 gives 0.5, and the cap
            // of 1.5 is reached at 0.9.
            float strength = bias < 0.6f ? 0f : (bias - 0.6f) * 5f;
            strength = Mathf.Min(1.5f, strength);
            if (surfer.isJumping) strength = 0f; // don't apply blur, based on design
            radialBlur.blurStrength = strength * strengthScaler;
            radialBlur.blurWidth = 0.5f;
            yield return new WaitForEndOfFrame();
        }
    }
}
