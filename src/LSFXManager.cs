/*
 * Loads audio clips and reverb prefabs from Resources by file name under fixed folders, and caches
 * clips by their full resource path.
 */
using System.Collections.Generic;
using UnityEngine;

public class LSFXManager : MonoBehaviour
{
    public const string sfx_resources_path = "Elixir/Sounds/";
    public const string sfx_assets_path = "Assets/Resources/Elixir/Sounds/";

    public const string reverb_resources_path = "Elixir/Reverb/";

    private const string unused_folder_name = "Unused";

    private const string unused_assets_path = sfx_assets_path + unused_folder_name;

    public bool find_unused = true;
    public bool collect_unused = true;

    private Dictionary<string, AudioClip> sfx_dictionary = new Dictionary<string, AudioClip>();

    public AudioClip GetSFX(string filename)
    {
        AudioClip clip;

        string path = sfx_resources_path + filename;
        // Only successful loads are cached, so a missing clip runs Resources.Load again on every
        // call and returns null each time.
        if (sfx_dictionary.TryGetValue(path, out clip))
            return clip;

        // if not found, try to load the sound effect
        clip = Resources.Load<AudioClip>(path);
        if (clip)
        {
            sfx_dictionary[path] = clip;
        }
        return clip;
    }

    /// <summary>
    /// Reverb prefabs are not cached; each call goes through Resources.Load.
    /// </summary>
    public LReverb GetReverbPrefab(string filename)
    {
        return Resources.Load<LReverb>(reverb_resources_path + filename);
    }
}
