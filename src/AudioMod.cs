using UnityEngine;

public class AudioMod : MonoBehaviour
{
    [Range(0.0f, 1.0f)] public float volume = 1, volume2 = 1;
    public bool ignore_parents;
    public bool autoplay;

    public AudioMod child;

    [HideInInspector] public int visited_frame;

    // every frame, after Player has set the volumes, the sources that this AudioMod governs play at its level
    void LateUpdate()
    {
        Apply(transform, GetLevel());
    }

    // volume × volume2, times the level of the nearest AudioMod above unless ignore_parents
    float GetLevel()
    {
        float level = volume * volume2;
        if (!ignore_parents)
        {
            for (Transform t = transform.parent; t; t = t.parent)
            {
                AudioMod parent_mod = t.GetComponent<AudioMod>();
                if (parent_mod)
                    return level * parent_mod.GetLevel();
            }
        }
        return level;
    }

    // the sources on this object, and below it down to the next AudioMod
    void Apply(Transform t, float level)
    {
        foreach (AudioSource source in t.GetComponents<AudioSource>())
            source.volume = level;

        for (int i = 0; i < t.childCount; i++)
        {
            if (!t.GetChild(i).GetComponent<AudioMod>())
                Apply(t.GetChild(i), level);
        }
    }
}
