// Stands in for the Unity engine's audio: clips, sources, filters, reverb zones and the mixer.
// Nothing is heard: a source only keeps the time its clip plays, and tells the listener when it starts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }

        internal AudioClip()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        internal static List<AudioSource> starting = new List<AudioSource>(); // told to the listener at the end of the frame they start in

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float panStereo, spatialBlend, spread;
        public float reverbZoneMix = 1;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        float volume_level = 1;

        [NonSerialized] bool playing;
        [NonSerialized] float play_start_s; // when the clip's first sample plays

        public float volume
        {
            get { return volume_level; }
            set { volume_level = Mathf.Clamp01(value); }
        }

        // Lasts the clip's length after Play, or after PlayDelayed's delay, unless it loops.
        public bool isPlaying
        {
            get { return playing && clip && (loop || Time.time < play_start_s + clip.length); }
        }

        public float time
        {
            get
            {
                if (!playing || !clip)
                    return 0;
                float position = Mathf.Max(0, Time.time - play_start_s);
                return loop ? position % clip.length : Mathf.Min(position, clip.length);
            }
            set { play_start_s = Time.time - value; }
        }

        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float delay_s)
        {
            playing = true;
            play_start_s = Time.time + delay_s;
            starting.Remove(this);
            starting.Add(this);
        }

        public void PlayOneShot(AudioClip one_shot, float volume_scale = 1)
        {
            report(one_shot, volume * volume_scale);
        }

        public void Stop()
        {
            playing = false;
            starting.Remove(this);
        }

        internal override void awake()
        {
            if (clip && playOnAwake)
                Play();
        }

        void report(AudioClip played, float played_volume)
        {
            if (played && Simulation.listener != null)
                Simulation.listener.SoundStarted(this, played, played_volume);
        }

        internal static void report_started()
        {
            foreach (var source in starting.ToArray())
                if (Time.time >= source.play_start_s)
                {
                    starting.Remove(source);
                    if (source)
                        source.report(source.clip, source.volume);
                }
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    public class AudioReverbZone : Behaviour
    {
        public float minDistance = 10, maxDistance = 15;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float time_to_reach_s)
        {
            Simulation.snapshot = this;
        }
    }
}
