using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class VOManager : MonoBehaviour
{
    const string vo_resources_path = "VO"; // voice-over clips, each named by the hash of its text

    Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public void LoadClips()
    {
        clips.Clear();
        foreach (var clip in Resources.LoadAll<AudioClip>(vo_resources_path))
            clips[clip.name] = clip;
    }

    // FNV-1a over the text's characters: the same in every run (string.GetHashCode isn't), and it can be negative or zero
    public int GetHash(string text)
    {
        unchecked
        {
            int hash = (int)2166136261;
            foreach (char c in text)
            {
                hash ^= c;
                hash *= 16777619;
            }
            return hash;
        }
    }

    public AudioClip GetClip(string text)
    {
        if (string.IsNullOrEmpty(text))
            return null;

        AudioClip clip;
        return clips.TryGetValue(GetHash(text).ToString(CultureInfo.InvariantCulture), out clip) ? clip : null;
    }
}
