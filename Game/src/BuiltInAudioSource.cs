/*
 * This finds and caches the scene's BuiltInAudioSource so other code can reach its AudioSource.
 * Both the instance getter and Exists search the scene whenever the cache compares equal to null,
 * which also happens after the cached object is destroyed. Only the getter warns, and only in the
 * editor, when no object is found.
 */
using UnityEngine;

public class BuiltInAudioSource : MonoBehaviour 
{
    public AudioSource audioSource;

    private static BuiltInAudioSource s_Instance = null;

    public static BuiltInAudioSource instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(BuiltInAudioSource)) as BuiltInAudioSource;
                if (s_Instance == null && Application.isEditor)
                {
                    Debug.LogWarning("Could not locate a BuiltInAudioSource object. You should have exactly one BuiltInAudioSource in the scene.");
                }
            }

            return s_Instance;
        }
    }

    public static bool Exists()
    {
        if (s_Instance == null)
        {
            s_Instance = FindObjectOfType(typeof(BuiltInAudioSource)) as BuiltInAudioSource;
        }

        return (s_Instance != null);
    }
}
