/*
 * Runs the Landmarks scene under the simulated player loop and checks how the player moves through
 * rooms, what is voiced and heard, and what the map draws. Each test calls Start, which builds the
 * scene through Play and can first edit the prefab registered as Rooms/Rooms. It then drives the
 * scene with play.Key and play.Wait and asserts on the player's landmark and description index,
 * the rooms' AudioSource volumes, the speaker's texts and the clip names gathered in play.sounds.
 * Start reassigns play, player and speaker, so a test may call it twice and check a fresh scene
 * each time.
 */
using System;
using UnityEngine;
using Xunit;

public class LandmarksTests
{
    Play play;
    Player player;
    Speaker speaker;

    // The start's scene, with the rooms prefab changed first where a test needs it.
    void Start(Action<GameObject> change_prefab = null)
    {
        // Resources.Load finds a registered GameObject before it looks for a file, so
        // change_prefab gets the prefab object itself rather than a copy. Scenes.Landmarks must
        // run first, because each new scene clears the registered prefabs.
        play = new Play(() => {
            Scenes.Landmarks();
            if (change_prefab != null)
                change_prefab(Resources.Load<GameObject>("Rooms/Rooms"));
        });
        // Looked up again on every Start, because each call builds a new scene.
        player = GameObject.FindObjectOfType<Player>();
        speaker = GameObject.FindObjectOfType<Speaker>();
    }

    static Landmark Find(GameObject rooms, string room, string name)
    {
        // Transform.Find matches direct children by name, so room and name must be exact. A
        // missing room or landmark fails with a NullReferenceException rather than an assertion.
        return rooms.transform.Find(room).Find(name).GetComponent<Landmark>();
    }

    Landmark Find(string room, string name)
    {
        // The map drawer sits on the rooms root, which L1 shows is named Rooms.
        return Find(GameObject.FindObjectOfType<EditorMapDrawer>().gameObject, room, name);
    }

    AudioSource Ambience(string room)
    {
        // The Porch is reached through its landmark "Front door" and every other room through
        // "Gate". The room's own AudioSource is used as its ambience.
        return Find(room, room == "Porch" ? "Front door" : "Gate").GetRoom().GetComponent<AudioSource>();
    }

    /// <summary>
    /// The default 2.5 s wait gives a step's sounds and voice time to play before the next
    /// assertion.
    /// </summary>
    void Do(KeyCode key, float then_s = 2.5f)
    {
        play.Key(key);
        play.Wait(then_s);
    }

    [Fact]
    public void L1_StartsSilentButTheFirstRoomAtItsOriginVoiced()
    {
        Start();
        play.Wait(0.5f);

        Assert.Equal("Rooms", GameObject.FindObjectOfType<EditorMapDrawer>().name);
        Assert.Equal(Find("Porch", "Front door"), player.player_landmark);
        Assert.Equal(1, Ambience("Porch").volume);
        Assert.Equal(0, Ambience("Garden").volume);
        Assert.True(Ambience("Garden").isPlaying);
        Assert.Equal(0, Find("Garden", "Gate").GetRoom().movement_sound.volume);
        Assert.Equal("The front door of the house.", speaker.text.text);
        Assert.Contains(player.player_landmark.text_vo.name, play.sounds);
    }

    [Fact]
    public void L2_StepsThroughTheDeckWithFocusAndReturnSoundsButNoMovementSound()
    {
        Start();
        play.Wait(2.5f);
        // Clearing here means the later asserts see only sounds caused by the steps that follow.
        play.sounds.Clear();
        Do(KeyCode.RightArrow);
        Assert.Equal(Find("Porch", "Bench"), player.player_landmark);
        Assert.Contains("tap_glass", play.sounds);

        // The Porch deck holds Front door, Bench and Steps. Three rights go 0 → 1 → 2 → 0, and
        // wrapping back to the start is what plays confirm_blip.
        Do(KeyCode.RightArrow);
        Do(KeyCode.RightArrow);
        Assert.Equal(Find("Porch", "Front door"), player.player_landmark);
        Assert.Contains("confirm_blip", play.sounds);
        Do(KeyCode.LeftArrow);
        Assert.Equal(Find("Porch", "Steps"), player.player_landmark);
        Assert.DoesNotContain("cloth9", play.sounds);
    }

    [Fact]
    public void L3_DescribeCyclesTextDescriptionsAndSilence()
    {
        // With the Bench's text emptied, the Describe cycle on the Bench starts at its first
        // description (checked at the end).
        Start(rooms => Find(rooms, "Porch", "Bench").text = "");
        play.Wait(2.5f);
        Do(KeyCode.Space);
        Assert.Equal(0, player.desc_index);
        Assert.True(play.Said("It is painted green."));
        Do(KeyCode.Space);
        Assert.True(play.Said("The paint is peeling."));
        Do(KeyCode.Space);
        // desc_index runs 0, 1, −2, −1: two descriptions, then −2, which plays the click, then −1,
        // which is silence.
        Assert.Equal(-2, player.desc_index);
        Assert.Contains("sounduser18-click1", play.sounds);
        Do(KeyCode.Space);
        Assert.Equal(-1, player.desc_index);

        // Lateral input steps through the descriptions before it moves on.
        Do(KeyCode.Space);
        Do(KeyCode.RightArrow);
        // From −1, Space returns to 0, so this right arrow moves the index to 1 instead of
        // changing landmark.
        Assert.Equal(1, player.desc_index);
        Do(KeyCode.RightArrow);
        Assert.Equal(Find("Porch", "Bench"), player.player_landmark);

        // An empty text skips to the first description.
        Do(KeyCode.Space);
        Do(KeyCode.Space);
        Assert.Equal(-2, player.desc_index);
        Do(KeyCode.Space);
        Assert.Equal(0, player.desc_index);
    }

    [Fact]
    public void L4_UpAtAConnectionCrossfadesIntoTheOtherRoom()
    {
        Start();
        play.Wait(2.5f);
        Do(KeyCode.LeftArrow);
        play.Key(KeyCode.UpArrow);
        Assert.Contains("door_open", play.sounds);
        Assert.True(player.is_room_transitioning);
        // Assert.Equal with precision 1 rounds both values to one decimal. 0.71 becomes 0.7, so
        // any volume from 0.65 up to 0.75 passes.
        play.Wait(0.48f);
        Assert.Equal(0.71f, Ambience("Porch").volume, 1);
        Assert.Equal(0.71f, Ambience("Garden").volume, 1);
        play.Wait(1);
        Assert.Equal(Find("Garden", "Gate"), player.player_landmark);
        Assert.Equal(0, Ambience("Porch").volume);
        Assert.Equal(1, Ambience("Garden").volume);
        Assert.Equal(0, Find("Porch", "Steps").focus_sound.volume);

        // Following the connection fades the new room's movement sound in and out.
        var movement = Find("Garden", "Gate").GetRoom().movement_sound;
        Assert.True(movement.isPlaying);
        // Strictly between 0 and 1 shows the movement sound is still fading in. It reaches 1 half
        // a second later and has stopped by 2.1 s.
        Assert.True(movement.volume > 0 && movement.volume < 1);
        play.Wait(0.5f);
        Assert.Equal(1, movement.volume);
        play.Wait(1.6f);
        Assert.False(movement.isPlaying);
    }

    [Fact]
    public void L5_SpeakerVoicesAfterTheDelayWithSubtitlesAndDebugText()
    {
        Start(rooms => Find(rooms, "Porch", "Bench").vo_delay = 1);
        play.Wait(2.5f);
        play.Key(KeyCode.RightArrow);
        // With vo_delay set to 1, the clip is still silent at 1.0 s, but the debug text already
        // names the room and landmark. By 1.2 s the subtitle and the clip are set.
        play.Wait(1);
        Assert.False(speaker.audio_source.isPlaying);
        Assert.Equal("Porch, Bench", speaker.debug_text.text);
        play.Wait(0.2f);
        Assert.Equal("A wooden bench.", speaker.text.text);
        Assert.Equal(Find("Porch", "Bench").text_vo, speaker.audio_source.clip);

        // A new description waits only the 0.1 s.
        play.Wait(2);
        play.Key(KeyCode.Space);
        play.Wait(0.2f);
        Assert.Equal("Someone carved initials into it.", speaker.text.text);

        // Setting fadeout directly makes the speaker stop and clear its subtitle within 0.1 s.
        speaker.fadeout = true;
        play.Wait(0.1f);
        Assert.False(speaker.audio_source.isPlaying);
        Assert.Equal("", speaker.text.text);
    }

    [Fact]
    public void L6_MapDrawsRoomsLandmarksConnectionsAndThePlayer()
    {
        Start();
        // Assumes the first frame has already run, since DrawGizmos sends OnDrawGizmos only to
        // behaviours already registered. The expected strings follow Gizmos' format: radius with
        // two decimals, then the color.
        var gizmos = Simulation.DrawGizmos();

        Assert.Contains("sphere at (0.00, 0.10, 2.00) radius 0.20 RGBA(0.000, 1.000, 1.000, 1.000)", gizmos);
        Assert.Contains("line from (0.00, 0.00, 0.00) to (10.00, 0.00, 0.00) RGBA(1.000, 1.000, 1.000, 1.000)", gizmos);
        Assert.Contains("sphere at (10.00, 0.00, 0.00) radius 0.60 RGBA(0.000, 1.000, 0.000, 1.000)", gizmos);
        // Exactly five of the nine lines are red spheres of radius 0.15. Together with the three
        // checked above, that leaves one other line.
        Assert.Equal(5, gizmos.FindAll(g => g.Contains("radius 0.15 RGBA(1.000, 0.000, 0.000")).Count);
        Assert.Equal(9, gizmos.Count);
    }

    [Fact]
    public void AudioModCanIgnoreTheAudioModAbove()
    {
        // Only the Garden's Movement AudioMod is changed, so its sound keeps volume 1 while the
        // Gate's focus sound stays at 0.
        Start(rooms => rooms.transform.Find("Garden").Find("Movement").GetComponent<AudioMod>().ignore_parents = true);
        play.Wait(0.1f);
        Assert.Equal(1, Find("Garden", "Gate").GetRoom().movement_sound.volume);
        Assert.Equal(0, Find("Garden", "Gate").focus_sound.volume);
    }

    [Fact]
    public void DeckNeverShufflesLastDropsEphemeralsAndStepsRightOnly()
    {
        // With the others shuffled, the origin is last: stepping right from it returns to index 0.
        Start(rooms => Find(rooms, "Porch", "Bench").shuffle = Find(rooms, "Porch", "Steps").shuffle = true);
        play.Wait(2.5f);
        Do(KeyCode.RightArrow);
        Assert.Contains("confirm_blip", play.sounds);

        // A second Start rebuilds the scene from a freshly registered prefab, so the shuffle edits
        // above no longer apply.
        Start(rooms => {
            Find(rooms, "Porch", "Bench").ephemeral = true;
            Find(rooms, "Porch", "Steps").right_only = true;
        });
        play.Wait(2.5f);
        Do(KeyCode.RightArrow);
        Do(KeyCode.RightArrow);
        Do(KeyCode.LeftArrow);
        // Right, right, left ends back on the Front door with confirm_blip. The next right reaches
        // Steps, and Space on that landmark returns the player to the Front door.
        Assert.Equal(Find("Porch", "Front door"), player.player_landmark);
        Assert.Contains("confirm_blip", play.sounds);
        Do(KeyCode.RightArrow);
        Assert.Equal(Find("Porch", "Steps"), player.player_landmark);
        Do(KeyCode.Space);
        Assert.Equal(Find("Porch", "Front door"), player.player_landmark);
    }

    [Fact]
    public void SimplifiedDescribeFadesOutOrRestartsAtTheFirstDescription()
    {
        Start(rooms => GameObject.FindObjectOfType<Player>().simplified_desc_behaviour = true);
        play.Wait(0.5f);
        play.Key(KeyCode.Space);
        play.Wait(0.1f);
        Assert.False(speaker.audio_source.isPlaying);

        play.Key(KeyCode.Space);
        play.Wait(0.2f);
        Assert.Equal(0, player.desc_index);
        Assert.Equal("It is painted green.", speaker.text.text);
    }

    [Fact]
    public void FirstVoiceOverCanHoldBackActions()
    {
        Start(rooms => Find(rooms, "Porch", "Front door").prevent_action_during_first_vo = true);
        play.Wait(0.5f);
        // A 0.1 s wait is too short for the first voice-over to end, so the held-back right arrow
        // leaves the player on the Front door.
        Do(KeyCode.RightArrow, 0.1f);
        Assert.Equal(Find("Porch", "Front door"), player.player_landmark);
        play.Wait(2);
        Do(KeyCode.RightArrow, 0.1f);
        Assert.Equal(Find("Porch", "Bench"), player.player_landmark);
    }

    [Fact]
    public void OccasionalFocusSoundPlaysOncePerRoomVisit()
    {
        Start();
        play.Wait(2.5f);
        for (int i = 0; i < 5; i++)
            Do(KeyCode.RightArrow);
        // Five rights go round the three-landmark deck more than once, yet Assert.Single requires
        // exactly one wood_creak in that visit.
        Assert.Single(play.sounds, "wood_creak");

        Do(KeyCode.UpArrow);
        Do(KeyCode.LeftArrow);
        Do(KeyCode.UpArrow);
        Do(KeyCode.RightArrow);
        Assert.Equal(Find("Porch", "Bench"), player.player_landmark);
        // Leaving through Steps and coming back counts as a new visit, so a second wood_creak is
        // expected.
        Assert.Equal(2, play.sounds.FindAll(s => s == "wood_creak").Count);
    }

    [Fact]
    public void ConnectionWithoutInteractSoundCrossesAtOnce()
    {
        // With no interact sound on Steps, Up moves to the Gate and sets both ambiences to their
        // final volumes with no wait at all.
        Start(rooms => Find(rooms, "Porch", "Steps").interact_sound = null);
        play.Wait(2.5f);
        Do(KeyCode.LeftArrow);
        play.Key(KeyCode.UpArrow);
        Assert.Equal(Find("Garden", "Gate"), player.player_landmark);
        Assert.Equal(0, Ambience("Porch").volume);
        Assert.Equal(1, Ambience("Garden").volume);
    }
}
