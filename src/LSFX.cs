/*
 * Wraps one AudioSource and a low-pass filter whose volume, pan, spatial blend, spread, direction
 * and reverb mix move from a start set (*0) to a target set (*1). Initialize creates the source
 * and applies the targets. StartTransition captures the current values as *0 and adjusts *1.
 * UpdateTransition lerps between the two sets for t from 0 to 1. EndTransition settles on *1, or
 * destroys the object when the target volume is zero. Direction is stored as the object's position
 * on a unit circle.
 */
using UnityEngine;
using UnityEngine.Audio;

public class LSFX : MonoBehaviour
{
    public int update_id;
    public float volume0, volume1; // *0, *1 refer to transition values -- not necessarily currently playing level
    public float pan0, pan1;
    public float lowpass0, lowpass1;
    public float spatial0, spatial1;
    public float spread0, spread1;
    public float angle_deg0, angle_deg1;
    public float reverb_mix0, reverb_mix1;

    public float delay_s; // delay playing the sound by N seconds

    public AudioSource src;

    public void Initialize(string sfx_filename, bool background, AudioMixerGroup mixer_group, LWorld world)
    {
        src = gameObject.AddComponent<AudioSource>();
        var lowpass_filter = gameObject.AddComponent<AudioLowPassFilter>();

        var clip = world.sfx_manager.GetSFX(sfx_filename);
        if (clip == null)
            Debug.LogWarning(string.Format("SFX '{0}' not found.", LSFXManager.sfx_resources_path + sfx_filename));
        src.clip = clip;

        src.outputAudioMixerGroup = mixer_group;

        src.loop = background;

        // Volume starts at volume0, while every other parameter starts at its *1 value.
        src.volume = volume0;
        src.panStereo = pan1;
        src.spatialBlend = spatial1;
        src.spread = spread1;
        SetAngle(angle_deg1);

        src.reverbZoneMix = reverb_mix1;

        lowpass_filter.cutoffFrequency = lowpass1;
        // The filter stays off when the cutoff is at or above LWorld.k_max_lowpass.
        lowpass_filter.enabled = lowpass1 < LWorld.k_max_lowpass;
        
        // Only looping sources start here; one-shots wait for Play.
        if (background)
        {
            src.PlayDelayed(delay_s);
        }
    }

    public void StartTransition(int latest_update_id, float volume_mult, float max_lowpass)
    {
        var lowpass_filter = GetComponent<AudioLowPassFilter>();
        volume0 = src.volume;
        lowpass0 = lowpass_filter.cutoffFrequency;
        pan0 = src.panStereo;
        spatial0 = src.spatialBlend;
        spread0 = src.spread;
        angle_deg0 = GetAngle();
        reverb_mix0 = src.reverbZoneMix;
        // If a newer world update exists than the one that set this effect, a looping sound fades
        // to silence while keeping all its other parameters, and a one-shot that has stopped
        // playing is destroyed.
        if (latest_update_id > update_id)
        {
            if (src.loop)
            {
                volume1 = 0;
                lowpass1 = lowpass0;
                pan1 = pan0;
                spatial1 = spatial0;
                spread1 = spread0;
                angle_deg1 = angle_deg0;
                reverb_mix1 = reverb_mix0;
            }
            else if (!src.isPlaying)
            {
                Destroy(gameObject);
            }
        }
        // The multiplier and the lowpass cap apply on every transition; for example, volume1 0.8
        // with volume_mult 0.5 becomes 0.4.
        volume1 *= volume_mult;
        lowpass1 = Mathf.Min(lowpass1, max_lowpass);
        UpdateTransition(0);
    }

    public void UpdateTransition(float t)
    {
        var lowpass_filter = GetComponent<AudioLowPassFilter>();
        src.volume = Mathf.Lerp(volume0, volume1, t);
        src.panStereo = Mathf.Lerp(pan0, pan1, t);
        src.spatialBlend = Mathf.Lerp(spatial0, spatial1, t);
        src.spread = Mathf.Lerp(spread0, spread1, t);
        src.reverbZoneMix = Mathf.Lerp(reverb_mix0, reverb_mix1, t);

        float angle_deg = Mathf.Lerp(angle_deg0, angle_deg1, t);
        SetAngle(angle_deg);

        float freq = Mathf.Lerp(lowpass0, lowpass1, t);
        lowpass_filter.cutoffFrequency = freq;
        lowpass_filter.enabled = freq >= 0 && freq < LWorld.k_max_lowpass;
    }

    public void EndTransition()
    {
        if (volume1 <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            UpdateTransition(1);
        }
    }

    public void Play()
    {
        src.PlayDelayed(delay_s);
    }

    void SetAngle(float angle_deg) // angle_deg == 0 points up, == 90 points left
    {
        // Adding 90 degrees maps angle 0 to (0,1,0) and angle 90 to (-1,0,0).
        float angle_rad = (angle_deg + 90) * Mathf.Deg2Rad;
        Vector3 dir = new Vector3(Mathf.Cos(angle_rad), Mathf.Sin(angle_rad), 0);
        float radius = 1.0f;
        transform.position = dir * radius;
    }

    float GetAngle()
    {
        return Vector3.SignedAngle(Vector3.up, transform.position, Vector3.forward);
    }
}
