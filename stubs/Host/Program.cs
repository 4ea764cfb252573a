// Plays the Unity player's part: starts a scene, runs its frames, turns typed commands into key
// presses and touches, and prints what the player would see and hear.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for the Unity player's input loop: after building the scene named by the first
/// argument (any other name exits with code 2), it reads one command per line until input ends.
/// Key, swipe and touch commands each end by running one more simulated second, and what happens is
/// printed through the listener methods. A swipe moves one finger 400 pixels from the screen centre
/// over five frames, and a bare touch lasts 0.1 s.
/// </summary>
public class Program : ISimulationListener
{
    static readonly Vector2 screen_center = new Vector2(540, 960);

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "";
        Action build = scene == "world" ? Scenes.World : scene == "landmarks" ? Scenes.Landmarks : (Action)null;
        if (build == null)
        {
            Console.Error.WriteLine("usage: Host world|landmarks");
            return 2;
        }
        Console.WriteLine("Commands: key NAME [SECONDS], swipe left|right|up|down, touch [SECONDS], wait SECONDS, sounds, gizmos");
        Simulation.StartScene(build, new Program());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        return 0;
    }

    static void Run(string[] words)
    {
        int seconds_at = words[0] == "key" ? 2 : 1;
        float seconds = words.Length > seconds_at && words[0] != "swipe" ? float.Parse(words[seconds_at], CultureInfo.InvariantCulture) : -1;
        switch (words[0])
        {
            case "key":
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
                Simulation.PressKey(key);
                Simulation.Run(seconds >= 0 ? seconds : Simulation.frame_step_s);
                Simulation.ReleaseKey(key);
                Simulation.Run(1);
                break;
            case "swipe":
                Vector2 direction = words[1] == "left" ? new Vector2(-1, 0) : words[1] == "right" ? new Vector2(1, 0) : words[1] == "up" ? new Vector2(0, 1) : words[1] == "down" ? new Vector2(0, -1) : throw new ArgumentException("swipe left, right, up or down");
                int finger = Simulation.TouchDown(screen_center);
                for (int i = 1; i <= 5; i++)
                {
                    Simulation.Step();
                    Simulation.TouchMove(finger, new Vector2(screen_center.x + direction.x * 80 * i, screen_center.y + direction.y * 80 * i));
                }
                Simulation.Step();
                Simulation.TouchUp(finger);
                Simulation.Run(1);
                break;
            case "touch":
                int still = Simulation.TouchDown(screen_center);
                Simulation.Run(seconds >= 0 ? seconds : 0.1f);
                Simulation.TouchUp(still);
                Simulation.Run(1);
                break;
            case "wait":
                Simulation.Run(seconds);
                break;
            case "sounds":
                foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                {
                    if (!source.isPlaying)
                        continue;
                    var lowpass = source.GetComponent<AudioLowPassFilter>();
                    Console.WriteLine("  {0}: {1} volume {2:F2} pan {3:F2}{4}", source.name, source.clip.name, source.volume, source.panStereo,
                        lowpass && lowpass.enabled ? string.Format(" low-pass {0:F0} Hz", lowpass.cutoffFrequency) : "");
                }
                foreach (var zone in UnityEngine.Object.FindObjectsOfType<AudioReverbZone>())
                    Console.WriteLine("  reverb zone {0}: height {1:F2}", zone.name, zone.transform.position.y);
                if (Simulation.snapshot)
                    Console.WriteLine("  mixer snapshot: " + Simulation.snapshot.name);
                break;
            case "gizmos":
                foreach (var gizmo in Simulation.DrawGizmos())
                    Console.WriteLine("  " + gizmo);
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
    }

    static void Print(string what)
    {
        Console.WriteLine("{0,7:F2}s  {1}", Time.time, what);
    }

    public void TextChanged(Text text)
    {
        Print(string.Format("{0}: \"{1}\"", text.name, text.text.Replace("\n", " | ")));
    }

    public void SoundStarted(AudioSource source, AudioClip clip, float volume)
    {
        Print(string.Format("sound {0} from {1}, volume {2:F2}", clip.name, source.name, volume));
    }

    public void Logged(string line)
    {
        Print(line);
    }
}
