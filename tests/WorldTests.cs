/*
 * Plays the World scene end to end through a Play recorder and checks rooms, focused nodes,
 * subtitles, sounds, ambients and reverb. Start builds the scene, optionally adds LabDef with the
 * data it reads, and waits for the start screen. Do and Settle press keys and wait for speech and
 * audio transitions to end, so each assertion sees a resting world. Tests that need the tutorial
 * go through Tutorial, which long-presses past the start screen.
 */
using UnityEngine;
using Xunit;

// A definition as an author would write one, to try the definitions' API.
public class LabDef : LWorld.LWorldDef
{
    /// <summary>
    /// Static and read when the ring act fires, so a test must set it before Start.
    /// </summary>
    public static bool bell_waits;

    /// <summary>
    /// Lab nodes are ordered always, first, never, shelf; both Tag calls land on shelf, the last
    /// node made, as W13 reads label from shelf and CheckTag("lab.shelf", "full") depends on it.
    /// </summary>
    public override void InitWorld()
    {
        MakeRoom("lab", () => {
            MakeNode("always");
            MakeNode("first");
            MakeNode("never");
            MakeNode("shelf");
            Tag("full");
            Tag("label", "jars");
        });
    }

    public override void Logic()
    {
        Room("lab", () => {
            Node("shelf");
            // While shelf is tagged full its act is empty, which clears the tag and moves shelf to
            // pack; otherwise its act is wrong.
            Condition(CheckTag("full"),
                () => Act("empty", true, false, (LNode n) => { n.state["full"] = false; world.MoveNode(n, world.FindRoom("pack")); }),
                () => Act("wrong", true));
            Node("never");
            Act("ring", true, false, (LNode n) => { FireEvent("bell", null, bell_waits); });
            Node("first");
            // The remove act is named on first even while its condition fails (W13 reads it);
            // running it removes first without leaving a placeholder.
            Act("remove", CheckName("first") && CheckTag("lab.shelf", "full"), false, (LNode n) => { world.RemoveNode(n); });
        });
    }

    public override void Writing()
    {
        Room("lab", () => {
            Node("always");
            Desc("Always.", true, LPresentType.Always);
            Node("first");
            Desc("First.", true, LPresentType.FirstTime);
            Node("never");
            Desc("Never.", true, LPresentType.Never);
            DescAct("ring", "Your pack.", true, LPresentType.Always);
            DescEvent("bell", "The door.", true, LPresentType.Always);
        });
    }

    /// <summary>
    /// Woods plays at 0.8 in the whole room. On always it is scaled to 0.4 with a 1000 Hz low pass.
    /// On first it is 0.2, not 0.1, so the 0.25 is not stacked on always's 0.5, and the cutoff
    /// drops to 500. On never it is back to 0.8 with the filter off.
    /// </summary>
    public override void Audio()
    {
        Room("lab", () => {
            SFXAmbient("woods", 0.8f);
            Node("always");
            SFXModifyAmbients(0.5f, 1000);
            Node("first");
            SFXPrecedingAmbients(0.25f, 500);
            Node("shelf");
            // W13 expects this focus sound to play coin at volume 0.5, the values Start(true)
            // writes into LWorldData.
            SFX(SFX0, Float0);
            Node("never");
            SFXEvent("bell", "coin");
        });
    }
}

public class WorldTests
{
    /// <summary>
    /// Set by each Start; every test begins with a fresh scene.
    /// </summary>
    Play play;
    LWorld world;
    LPlayer player;
    LSpeaker speaker;

    void Start(bool lab = false)
    {
        play = new Play(() => {
            Scenes.World();
            if (lab)
            {
                // Written inside the scene action, so the data and LabDef exist as the scene
                // starts.
                Object.FindObjectOfType<LWorldData>().sfx = new[] { "coin" };
                Object.FindObjectOfType<LWorldData>().floats = new[] { 0.5f };
                Object.FindObjectOfType<LWorld>().gameObject.AddComponent<LabDef>();
            }
        });
        world = Object.FindObjectOfType<LWorld>();
        player = Object.FindObjectOfType<LPlayer>();
        speaker = Object.FindObjectOfType<LSpeaker>();
        // Four seconds lets the start screen finish appearing before any test acts.
        play.Wait(4);
    }

    // Acts, then lets the speaker and the sound's transition finish.
    void Do(KeyCode key)
    {
        play.Key(key);
        play.Wait(0.5f);
        Settle();
    }

    void Settle()
    {
        // Steps until speech ends and no audio transition runs, capped at 2000 frames so a stuck
        // state cannot hang the test.
        for (int i = 0; i < 2000 && (!speaker.IsDoneSpeaking() || world.IsAudioTransitioning()); i++)
            Simulation.Step();
        play.Wait(0.1f);
    }

    // Travels as ActTravel does, and lets the room's description end.
    void Enter(string room, LTransition transition = null)
    {
        // Entering with no node focuses the room's first node, as the lab tests find always
        // focused.
        player.EnterRoom(world.FindRoom(room));
        world.UpdateWorld();
        world.AudioTransition(transition);
    }

    LSFX Ambient(string name)
    {
        return world.FindBackgroundSFX(name);
    }

    string Desc(string node)
    {
        return world.FindNode(node).desc;
    }

    [Fact]
    public void W1_StartScreenShowsAndSpeaksItsTextAndPlaysItsMusic()
    {
        Start();

        // The start screen's subtitles are the first text recorded after scene start.
        Assert.Equal("Subtitles: Don headphones\nClose your eyes\nLong tap to begin", play.texts[0]);
        // The voice clip is named by the hash of the description, so its name is looked up rather
        // than written out.
        Assert.Contains(world.vo_manager.GetHash(Desc("start_screen.origin")).ToString(), play.sounds);
        Assert.True(Ambient("magic space").src.isPlaying);
        Assert.Equal(1, Ambient("magic space").src.volume);
    }

    [Fact]
    public void W2_LongPressBeginsThroughTheBlankRoomIntoTheTutorial()
    {
        Start();
        // Holding Return for 0.6 s is the long press that begins play.
        play.Key(KeyCode.Return, 0.6f);

        Assert.Contains("522699__sounduser01__magic-explosion", play.sounds);
        Assert.Equal("blank_room", player.room.name);
        Assert.Equal("", speaker.text.text);
        // The blank room holds the player for over 3 s, and 10 s more reaches the tutorial.
        play.Wait(3);
        Assert.Equal("blank_room", player.room.name);
        play.Wait(10);
        Assert.Equal("tutorial", player.room.name);
        Assert.True(play.Said(Desc("tutorial.origin")));
    }

    void Tutorial()
    {
        Start();
        play.Key(KeyCode.Return, 0.6f);
        // 0.6 s plus 14 s covers the blank room and the tutorial's opening description.
        play.Wait(14);
    }

    [Fact]
    public void W3_LookingLeftAndRightFocusesTheNodesInTurn()
    {
        Tutorial();
        Do(KeyCode.RightArrow);
        Assert.Equal("window", player.node.name);
        Assert.Contains("340511__sounduser03__window-tap-single", play.sounds);
        Assert.True(play.Said(Desc("tutorial.window")));

        Do(KeyCode.LeftArrow);
        Do(KeyCode.LeftArrow);
        Assert.Equal("chairs", player.node.name);
        Do(KeyCode.RightArrow);
        Do(KeyCode.RightArrow);
        Assert.Equal("window", player.node.name);
        // Returning to window does not speak its description again.
        Assert.Single(play.texts, "Subtitles: " + Desc("tutorial.window"));
    }

    [Fact]
    public void W4_TapDescribesAndASecondTapInterrupts()
    {
        Tutorial();
        play.Key(KeyCode.Space);
        play.Wait(0.5f);
        Assert.True(speaker.IsSpeakingText(Desc("tutorial.origin")));

        play.Key(KeyCode.Space);
        play.Wait(1.5f);
        // The clip is named interupt, as spelled here.
        Assert.Contains("interupt", play.sounds);
        Assert.False(speaker.audio_source.isPlaying);
        Assert.Equal("", speaker.text.text);
    }

    [Fact]
    public void W5_ActingUpOpensTheDoorIntoTheNextRoom()
    {
        Tutorial();
        Do(KeyCode.RightArrow);
        Do(KeyCode.RightArrow);
        play.Key(KeyCode.UpArrow);

        Assert.Equal("tutorial2", player.room.name);
        Assert.Contains("556699__sounduser07__elevator_close", play.sounds);
        // The room changes at once, while the audio transition is still running.
        Assert.True(world.IsAudioTransitioning());
        play.Wait(5);
        Assert.True(play.Said(Desc("tutorial2.origin")));
    }

    [Fact]
    public void W6_ActingDownOpensThePackOnlyOnceThePortalIsVisitedAndLeavesSubRooms()
    {
        Start();
        // Down does nothing on the start screen, and in tutorial2 until portal is focused.
        Do(KeyCode.DownArrow);
        Assert.Equal("start_screen", player.room.name);

        Enter("tutorial2");
        Settle();
        Do(KeyCode.DownArrow);
        Assert.Equal("tutorial2", player.room.name);
        Do(KeyCode.RightArrow);
        Do(KeyCode.DownArrow);
        Assert.Equal("pack", player.room.name);
        Assert.Contains("cloth9", play.sounds);
        // Going back up from a sub-room refocuses the node that opened it.
        Do(KeyCode.UpArrow);
        Assert.Equal("tutorial2", player.room.name);
        Assert.Equal("portal", player.node.name);

        Do(KeyCode.RightArrow);
        Do(KeyCode.UpArrow);
        Assert.Equal("control_panel", player.room.name);
        Do(KeyCode.DownArrow);
        Assert.Equal("tutorial2", player.room.name);
        Assert.Equal("control_panel", player.node.name);
    }

    [Fact]
    public void W7_GrabTakesAndDropsOneItemAtATimeKeepingTheRoomsOrder()
    {
        Start();
        Enter("woods");
        Settle();
        Do(KeyCode.LeftArrow);
        Do(KeyCode.LeftArrow);
        // Grabbing leaves a placeholder in the item's slot. Return on another item swaps it for
        // the held one, and Return on the placeholder drops the held item there.
        Do(KeyCode.Return);
        Assert.Equal("useless_key", player.held.name);
        Assert.Equal("*placeholder*", player.room.GetNodes()[2].name);

        Do(KeyCode.RightArrow);
        Do(KeyCode.Return);
        Assert.Equal("cabin_key", player.held.name);
        Assert.Equal("useless_key", player.node.name);
        Do(KeyCode.LeftArrow);
        Do(KeyCode.Return);
        Assert.Contains("land", play.sounds);
        Assert.Null(player.held);
        Assert.Equal(new[] { "origin", "cabin_key", "door", "useless_key" }, player.room.GetNodes().ConvertAll(n => n.name));
    }

    [Fact]
    public void W8_FiredEventsPlayOnceTheSpeakerIsReady()
    {
        Tutorial();
        Do(KeyCode.RightArrow);
        Assert.Contains("386471__sounduser04__lostinspace", play.sounds);
        // An empty act name here shows the event has played and nothing is pending.
        Assert.Equal("", world.next_event.act_name);

        Do(KeyCode.LeftArrow);
        Do(KeyCode.RightArrow);
        // Revisiting window does not fire its event again.
        Assert.Single(play.sounds, "386471__sounduser04__lostinspace");
    }

    [Fact]
    public void W9_LockedDoorTakesOnlyItsKey()
    {
        Start();
        Enter("woods");
        Settle();
        Do(KeyCode.RightArrow);
        Do(KeyCode.UpArrow);
        Assert.True(play.Said("It's locked."));

        // Grabs useless_key, then comes back to the door.
        Do(KeyCode.RightArrow);
        Do(KeyCode.Return);
        Do(KeyCode.LeftArrow);
        Do(KeyCode.UpArrow);
        Assert.True(play.Said("This key doesn't fit."));

        // Return on cabin_key swaps it for the held useless_key.
        Do(KeyCode.RightArrow);
        Do(KeyCode.Return);
        Do(KeyCode.LeftArrow);
        Do(KeyCode.UpArrow);
        Assert.True(play.Said("The key fits!"));
        Assert.False(world.FindNode("woods.door").GetTag("locked"));
        Do(KeyCode.UpArrow);
        Assert.Equal("cabin", player.room.name);
    }

    [Fact]
    public void W10_RoomsPlayTheirAmbientsMusicAndReverb()
    {
        Start();
        Enter("tutorial2");
        Settle();
        // The drip loop plays at 0.4 and pans halfway right.
        Assert.Equal(0.4f, Ambient("136692__sounduser08__water-drip-loop-mono").src.volume, 3);
        Assert.Equal(0.5f, Ambient("136692__sounduser08__water-drip-loop-mono").src.panStereo, 3);
        var reverb = world.reverb_parent.GetComponentsInChildren<LReverb>();
        Assert.Single(reverb);
        Assert.Equal(1, reverb[0].GetLevel());

        // Looking about keeps the one zone at its level.
        play.Key(KeyCode.RightArrow);
        Assert.Equal(new[] { reverb[0] }, world.reverb_parent.GetComponentsInChildren<LReverb>());
        Assert.Equal(1, reverb[0].GetLevel());

        // Leaving fades it out, then removes it.
        Settle();
        // Travel(0, 1) fades the old zone over about a second: halfway at 0.5 s, gone after 1.5 s.
        Enter("cabin", LTransition.Travel(0, 1));
        play.Wait(0.5f);
        Assert.Equal(0.5f, reverb[0].GetLevel(), 1);
        play.Wait(1);
        // A destroyed component compares false in Unity, so this checks that the zone was removed.
        Assert.False(reverb[0]);
        Assert.True(Ambient("woods").src.isPlaying);
        // Cabin keeps woods with a 1000 Hz low pass and adds temple_of_time.
        Assert.Equal(1000, Ambient("woods").GetComponent<AudioLowPassFilter>().cutoffFrequency);
        Assert.True(Ambient("temple_of_time").src.isPlaying);
    }

    [Fact]
    public void W11_SpeakerQueuesSubtitlesAndRemembersWhatWasSaid()
    {
        Start();
        Enter("blank_room");
        Settle();
        speaker.Speak("Your pack.", "pack", false);
        speaker.Speak("The door.", null, false);
        // The audio snapshot is Speech while a line plays and Idle once it ends. The queued second
        // line shows after the first has cleared.
        play.Wait(1.2f);
        Assert.Equal("Speech", Simulation.snapshot.name);
        Assert.True(speaker.CheckSpeakReasons("pack"));
        Assert.Equal("Your pack.", speaker.text.text);
        play.Wait(2);
        Assert.Equal("Idle", Simulation.snapshot.name);
        Assert.Equal("", speaker.text.text);
        play.Wait(1);
        Assert.Equal("The door.", speaker.text.text);
        Assert.True(speaker.HasSpoken("Your pack.") && !speaker.HasSpoken("Nothing said."));

        speaker.Display("Big text");
        // Fading over 1 s leaves alpha near 0.5 at the midpoint and clears the text at the end.
        speaker.FadeDisplayText(1);
        play.Wait(0.5f);
        Assert.Equal("Big text", speaker.text.text);
        Assert.Equal(0.5f, speaker.text.color.a, 1);
        play.Wait(1);
        Assert.Equal("", speaker.text.text);

        // Once faded, subtitles show again, opaque.
        speaker.Speak("Your pack.");
        play.Wait(2.5f);
        Assert.Equal("Your pack.", speaker.text.text);
        Assert.Equal(Color.white, speaker.text.color);
    }

    [Fact]
    public void W12_DebugShowsStateRefreshesAndColoursTransitions()
    {
        Start();
        // Debug lines wrap values in a cyan colour tag.
        Assert.StartsWith("room: <color=#00FFFFFF>start_screen</color>", speaker.debug_text.text);
        Assert.Contains("node grab act: <color=#00FFFFFF>start</color>", speaker.debug_text.text);

        world.debug_transitions = true;
        // With debug_transitions on, the camera background shows the 1 s transition and turns
        // black again when it ends.
        Enter("tutorial2", LTransition.Basic(1));
        play.Wait(0.5f);
        Assert.NotEqual(Color.black, Camera.main.backgroundColor);
        play.Wait(1);
        Assert.Equal(Color.black, Camera.main.backgroundColor);

        world.FindNode("tutorial2.portal").state["active"] = true;
        // F5 re-runs the logic, so the hand-set active flag gives portal its open act.
        play.Key(KeyCode.F5);
        Assert.Equal("open", world.FindNode("tutorial2.portal").act.act_name);
    }

    [Fact]
    public void W13_DefinitionsApiBuildsRoomsNodesActsAndValues()
    {
        Start(true);
        Enter("lab");
        Settle();
        // Left from always wraps to shelf, the last lab node.
        Do(KeyCode.LeftArrow);
        Assert.Equal("shelf", player.node.name);
        Assert.Equal("jars", player.node.GetTagStr("label"));
        Assert.Contains("coin", play.sounds);
        Assert.Equal(0.5f, player.node.focus_sfx.volume1);
        Assert.Equal("empty", player.node.act.act_name);
        Assert.Equal("remove", world.FindNode("lab.first").act.act_name);

        Do(KeyCode.UpArrow);
        // Emptying the shelf moved it to pack and left a placeholder in focus.
        Assert.Equal("*placeholder*", player.node.name);
        Assert.Equal("pack", world.FindNode("shelf").GetRoom().name);
        Assert.Equal("wrong", world.FindNode("shelf").act.act_name);

        Do(KeyCode.LeftArrow);
        Do(KeyCode.LeftArrow);
        Assert.Equal("first", player.node.name);
        // Refilling shelf makes first's remove act pass once the world is updated.
        world.FindNode("shelf").state["full"] = true;
        world.UpdateWorld();
        Do(KeyCode.UpArrow);
        Assert.False(world.FindNode("lab.first"));
        Assert.Equal(new[] { "always", "*placeholder*", "never" }, world.FindRoom("lab").GetNodes().ConvertAll(n => n.name));
    }

    [Fact]
    public void W14_TouchesDoWhatTheKeysDo()
    {
        Start();
        var center = new Vector2(500, 500);
        // Holding a touch 0.6 s is the long press; 14 s then reach the tutorial.
        Play.Touch(center, center, 0.6f);
        Assert.Equal("blank_room", player.room.name);
        play.Wait(14);
        // A leftward drag focuses window, as RightArrow did in W3.
        Play.Touch(center, new Vector2(100, 500), 0.1f);
        Assert.Equal("window", player.node.name);
        play.Wait(3);
        Play.Touch(center, new Vector2(900, 500), 0.1f);
        Assert.Equal("origin", player.node.name);
        play.Wait(1);
        Play.Touch(center, center, 0.1f);
        play.Wait(1);
        Assert.True(speaker.IsSpeakingText(Desc("tutorial.origin")));
    }

    [Fact]
    public void PresentTypesSpeakAlwaysFirstTimeOrOnlyOnRequest()
    {
        Start(true);
        Enter("lab");
        Settle();
        for (int i = 0; i < 8; i++)
            Do(KeyCode.RightArrow);
        // Eight steps right through four nodes from always land on always twice, plus the entry:
        // three. First is spoken only on its first visit, and Never only when asked, as the final
        // Space shows.
        Assert.Equal(3, play.texts.FindAll(t => t == "Subtitles: Always.").Count);
        Assert.Single(play.texts, "Subtitles: First.");
        Assert.DoesNotContain("Subtitles: Never.", play.texts);
        Do(KeyCode.Space);
        Assert.True(play.Said("Always."));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EventCutsInOnTheSpeakerUnlessItWaits(bool waits)
    {
        LabDef.bell_waits = waits;
        Start(true);
        Enter("lab");
        Settle();
        // Two steps right from always focus never, whose ring act fires bell.
        Do(KeyCode.RightArrow);
        Do(KeyCode.RightArrow);
        play.Key(KeyCode.UpArrow);
        play.Wait(0.1f);
        // A bell that does not wait plays coin at once and cuts off "Your pack."; a waiting one
        // plays after the line, so the line is still showing at 1.5 s.
        Assert.Equal(!waits, play.sounds.Contains("coin"));
        play.Wait(1.4f);
        Assert.Equal(waits ? "Your pack." : "", speaker.text.text);
        play.Wait(3);
        Assert.True(play.Said("The door."));
    }

    [Fact]
    public void AmbientModifiersScaleVolumeAndCapLowPass()
    {
        Start(true);
        Enter("lab");
        Settle();
        var woods = Ambient("woods");
        Assert.Equal(0.4f, woods.src.volume, 3);
        Assert.Equal(1000, woods.GetComponent<AudioLowPassFilter>().cutoffFrequency);

        Do(KeyCode.RightArrow);
        Assert.Equal(0.2f, woods.src.volume, 3);
        Assert.Equal(500, woods.GetComponent<AudioLowPassFilter>().cutoffFrequency);

        Do(KeyCode.RightArrow);
        Assert.Equal(0.8f, woods.src.volume, 3);
        Assert.False(woods.GetComponent<AudioLowPassFilter>().enabled);
    }

    [Theory]
    [InlineData(LEaseType.Linear, 0.4f)]
    [InlineData(LEaseType.EaseIn, 0.2f)]
    [InlineData(LEaseType.EaseOut, 0.6f)]
    public void TransitionEasesAtItsMidpoint(LEaseType ease, float volume)
    {
        Start(true);
        // Entering at never, which has no modifiers, makes woods' target 0.8.
        player.EnterRoom(world.FindRoom("lab"), world.FindNode("lab.never"));
        world.UpdateWorld();
        world.AudioTransition(LTransition.Travel(0, 1, ease, 2));
        play.Wait(0.5f);
        // Halfway through the fade, linear gives half of 0.8 (0.4), ease-in lags at 0.2 and
        // ease-out leads at 0.6.
        Assert.Equal(volume, Ambient("woods").src.volume, 2);
    }
}
