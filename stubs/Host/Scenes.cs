// Plays the Unity player's part: builds the scenes, and the prefabs, that the Unity project's files
// held. Public, so that the tests build the very same scenes.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Scenes
{
    public static void World()
    {
        var world = new GameObject("World");
        world.AddComponent<LWorldData>();
        world.AddComponent<VOManager>();
        world.AddComponent<LSFXManager>();
        var no_event = world.AddComponent<LAct>();
        no_event.act_name = "";
        var lworld = world.AddComponent<LWorld>();
        world.AddComponent<WDCommon>();
        world.AddComponent<WDPack>();
        world.AddComponent<WDTest1>();
        lworld.next_event = no_event;
        lworld.debug_general = true;
        lworld.rooms_parent = Child(world, "Rooms");
        lworld.bg_sfx_parent = Child(world, "Background SFX");
        lworld.oneshot_sfx_parent = Child(world, "Oneshot SFX");
        lworld.reverb_parent = Child(world, "Reverbs");
        lworld.ambient_mixer_group = new AudioMixerGroup { name = "Ambient" };
        lworld.interesting_mixer_group = new AudioMixerGroup { name = "Interesting" };
        lworld.music_mixer_group = new AudioMixerGroup { name = "Music" };

        var player = new GameObject("Player");
        var lplayer = player.AddComponent<LPlayer>();
        lplayer.initial_room = "start_screen";
        lplayer.default_node_transition_duration_s = 0.5f;
        lplayer.interupt_sfx = Resources.Load<AudioClip>("Placeholders/interupt");
        player.AddComponent<AudioSource>();
        player.AddComponent<TouchGesture>();

        var speaker = new GameObject("Speaker");
        var lspeaker = speaker.AddComponent<LSpeaker>();
        lspeaker.subtitles_enabled = true;
        lspeaker.debug_text_enabled = true;
        speaker.AddComponent<AudioSource>();
        lspeaker.text = new GameObject("Subtitles").AddComponent<Text>();
        lspeaker.debug_text = new GameObject("Debug Text").AddComponent<Text>();
        lspeaker.mixer_snapshot_idle = new AudioMixerSnapshot { name = "Idle" };
        lspeaker.mixer_snapshot_speech = new AudioMixerSnapshot { name = "Speech" };

        new GameObject("Main Camera").AddComponent<Camera>();

        var stone_room = new GameObject("stone_room");
        stone_room.AddComponent<AudioReverbZone>();
        stone_room.AddComponent<LReverb>();
        Resources.Register(LSFXManager.reverb_resources_path + "stone_room", stone_room);
    }

    static Transform Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.transform;
    }
}
