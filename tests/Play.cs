/*
 * Drives a scene as the player and records what it does. Each Play starts the scene with itself as
 * the listener. It keeps every text change as "name: text" and every started clip's name, and it
 * fails the test on any log line. Key and Touch press, hold and release.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The scene runs on one engine at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the player's part in a scene, and hears what it shows, plays and logs.
public class Play : ISimulationListener
{
    public List<string> texts = new List<string>();
    public List<string> sounds = new List<string>();

    public Play(Action scene)
    {
        Simulation.StartScene(scene, this);
    }

    public void TextChanged(Text text) { texts.Add(text.name + ": " + text.text); }
    public void SoundStarted(AudioSource source, AudioClip clip, float volume) { sounds.Add(clip.name); }
    /// <summary>
    /// Throwing here makes any scene that logs anything fail the test that drives it.
    /// </summary>
    public void Logged(string line) { throw new Xunit.Sdk.XunitException(line); }

    /// <summary>
    /// Matches only whole texts recorded from the text object named Subtitles.
    /// </summary>
    public bool Said(string text) { return texts.Contains("Subtitles: " + text); }

    public void Key(KeyCode key, float held_s = Simulation.frame_step_s)
    {
        Simulation.PressKey(key);
        Simulation.Run(held_s);
        Simulation.ReleaseKey(key);
        // A frame is stepped after the release, so the release has been processed before Key
        // returns.
        Simulation.Step();
    }

    public void Wait(float seconds)
    {
        Simulation.Run(seconds);
    }

    /// <summary>
    /// Static, so tests without a recorder can use it without building a Play.
    /// </summary>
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
