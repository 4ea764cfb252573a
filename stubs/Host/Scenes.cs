// Plays the Unity player's part: builds the scenes, and the prefabs, that the Unity project's files
// held. Public, so that the tests build the very same scenes.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Each builder creates its scene's objects directly and sets their fields by hand. World registers
/// a stone_room reverb object, and Landmarks registers a Rooms object holding Porch and Garden,
/// each with a Connection landmark leading to the other.
/// </summary>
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
        // Unity's Resources has no Register and holds only assets from the project's Resources
        // folders; this stub registers the object built above under this path at run time.
        Resources.Register(LSFXManager.reverb_resources_path + "stone_room", stone_room);
    }

    static Transform Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.transform;
    }

    public static void Landmarks()
    {
        new GameObject("VO").AddComponent<VOManager>();

        var player = new GameObject("Player");
        var landmarks_player = player.AddComponent<Player>();
        landmarks_player.rooms_path = "Rooms";
        landmarks_player.starting_room_name = "Porch";
        landmarks_player.color = Color.cyan;
        landmarks_player.origin_return_sound = Sound(player, "confirm_blip");
        landmarks_player.desc_end_sound = Sound(player, "sounduser18-click1");
        player.AddComponent<TouchGesture>();

        var speaker = new GameObject("Speaker");
        var landmarks_speaker = speaker.AddComponent<Speaker>();
        landmarks_speaker.show_subtitles = true;
        landmarks_speaker.show_debug_text = true;
        speaker.AddComponent<AudioSource>();
        landmarks_speaker.text = new GameObject("Subtitles").AddComponent<Text>();
        landmarks_speaker.debug_text = new GameObject("Debug Text").AddComponent<Text>();

        // The rooms prefab, which Player instantiates from Resources.
        var rooms = new GameObject("Rooms");
        rooms.AddComponent<EditorMapDrawer>();
        var porch = MakeRoom(rooms, "Porch", new Vector3(0, 0, 0), new Color(1, 0.8f, 0.2f), "torch_loop");
        var garden = MakeRoom(rooms, "Garden", new Vector3(10, 0, 0), Color.green, "woods");
        MakeLandmark(porch, "Front door", new Vector3(0, 0, 2), "The front door of the house.", "It is painted green.", "The paint is peeling.");
        var bench = MakeLandmark(porch, "Bench", new Vector3(2, 0, 0), "A wooden bench.", "Someone carved initials into it.");
        bench.occasional_focus_sound = Sound(bench.gameObject, "wood_creak");
        Connect(MakeLandmark(porch, "Steps", new Vector3(0, 0, -2), "Steps lead down to the garden. Swipe up to go down."), garden);
        MakeLandmark(garden, "Gate", new Vector3(0, 0, 2), "The garden gate.", "It creaks in the wind.");
        Connect(MakeLandmark(garden, "Porch steps", new Vector3(-2, 0, 0), "Steps lead up to the porch. Swipe up to go up."), porch);
        // As with stone_room, Register belongs to this stub and not to Unity's Resources.
        Resources.Register("Rooms/Rooms", rooms);
    }

    // A room: its colour on the map, its ambience and its movement sound, each governed by an AudioMod.
    static Room MakeRoom(GameObject rooms, string name, Vector3 position, Color color, string ambience)
    {
        var room_object = new GameObject(name);
        room_object.transform.SetParent(rooms.transform);
        room_object.transform.position = position;
        var room = room_object.AddComponent<Room>();
        room.color = color;
        room_object.AddComponent<AudioMod>();
        Sound(room_object, ambience, true).playOnAwake = true;

        var movement = new GameObject("Movement");
        movement.transform.SetParent(room_object.transform, false);
        room.movement_sound = Sound(movement, "cloth9", true);
        movement.AddComponent<AudioMod>();
        return room;
    }

    static Landmark MakeLandmark(Room room, string name, Vector3 offset, string text, params string[] desc)
    {
        var landmark_object = new GameObject(name);
        landmark_object.transform.SetParent(room.transform, false);
        landmark_object.transform.position = room.transform.position + offset;
        var landmark = landmark_object.AddComponent<Landmark>();
        landmark.text = text;
        landmark.desc = desc;
        landmark.focus_sound = Sound(landmark_object, "tap_glass");
        landmark.interact_sound = Sound(landmark_object, "door_open");
        return landmark;
    }

    static void Connect(Landmark landmark, Room other_room)
    {
        var connection = landmark.gameObject.AddComponent<Connection>();
        connection.other_room = other_room;
        connection.room_volume_curve = AnimationCurve.Linear(0, 0, 1, 1);
        connection.transition_curve_is_normalized = true;
    }

    static AudioSource Sound(GameObject owner, string clip, bool loop = false)
    {
        var source = owner.AddComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>(LSFXManager.sfx_resources_path + clip);
        source.loop = loop;
        source.playOnAwake = false;
        return source;
    }
}
