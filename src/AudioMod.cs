using UnityEngine;

public class AudioMod : MonoBehaviour
{
    [Range(0.0f, 1.0f)] public float volume = 1, volume2 = 1;
    public bool ignore_parents;
    public bool autoplay;

    public AudioMod child;

    [HideInInspector] public int visited_frame;
}
