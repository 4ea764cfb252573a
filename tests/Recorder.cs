using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The scene runs on one engine at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Hears what the scene shows, plays and logs, and plays the player's part.
public class Recorder : ISimulationListener
{
    public List<string> texts = new List<string>();
    public List<string> sounds = new List<string>();
    public List<string> logs = new List<string>();

    public void TextChanged(Text text) { texts.Add(text.name + ": " + text.text); }
    public void SoundStarted(AudioSource source, AudioClip clip, float volume) { sounds.Add(clip.name); }
    public void Logged(string line) { logs.Add(line); }

    public void Clear()
    {
        texts.Clear();
        sounds.Clear();
        logs.Clear();
    }

    public static void Touch(Vector2 from, Vector2 to, float held_s)
    {
        int finger = Simulation.TouchDown(from);
        Simulation.Step();
        Simulation.TouchMove(finger, to);
        Simulation.Run(held_s);
        Simulation.TouchUp(finger);
        Simulation.Step();
    }
}
