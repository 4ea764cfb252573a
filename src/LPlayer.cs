using System.Collections.Generic;
using UnityEngine;

public class LPlayer : MonoBehaviour
{
    public string initial_room;
    public float default_node_transition_duration_s;
    public bool no_wait_for_speaker;

    public LWorld world;
    public LSpeaker speaker;

    public LRoom room; // current room
    public LNode node; // current node (inside the current room)
    public LNode held; // currently held node

    public LRoom prev_room; // room before this one
    public Stack<LNode> parent_node_stack = new Stack<LNode>();

    AudioSource audio_source;
    AudioSource last_oneshot;

    public AudioClip interupt_sfx;

    bool wait_for_speaker;

    bool prev_input_left;
    bool prev_input_right;
    bool prev_input_up;
    bool prev_input_down;
    bool prev_input_grab;

    float spacebar_down_time_s;

    public void Awake()
    {
        world = FindObjectOfType<LWorld>();
        speaker = FindObjectOfType<LSpeaker>();
        audio_source = GetComponent<AudioSource>();
    }

    public void OnWorldInitialized()
    {
        LRoom init_room = world.FindRoom(initial_room);
        if (!init_room)
        {
            Debug.LogWarning("Missing initial room " + initial_room);
            return;
        }

        EnterRoom(init_room);
    }

    public void OnWorldUpdated(int update_id)
    {
        if (update_id == 1) // if player memory was cleared
        {
            // player forgets its location
            room = null;
            node = null;

            // return to initial room
            EnterRoom(world.FindRoom(initial_room));

            world.AudioTransition(null);
        }
    }

    public bool IsInRoom(LRoom room, bool exact = false)
    {
        return room && this.room && (room == this.room || (!exact && world.IsChildRoom(this.room, room)));
    }

    public bool CameFromRoom(LRoom room)
    {
        return room && prev_room && room == prev_room;
    }

    public bool IsAtNode(LNode node, bool exact = false) // true if "node" is this node, or a nested child of this node
    {
        return node && this.node && (node == this.node || (!exact && parent_node_stack.Contains(node)));
    }

    public bool IsHolding(string node)
    {
        return held && held.name == node;
    }

    public void Update()
    {
        if (!room || !node) // if player doesn't have a room or node, bail
            return;

        // timer updates every frame, no matter what
        if (Input.GetKeyDown(KeyCode.Space))
            spacebar_down_time_s = Time.time;

        // get input
        TouchGesture gesture = GetComponent<TouchGesture>();

        bool input_left = gesture.SwipeRight(true) || Input.GetKeyDown(KeyCode.LeftArrow);
        bool input_right = gesture.SwipeLeft(true) || Input.GetKeyDown(KeyCode.RightArrow);
        bool input_up = gesture.SwipeUp(true) || Input.GetKeyDown(KeyCode.UpArrow);
        bool input_down = gesture.SwipeDown(true) || Input.GetKeyDown(KeyCode.DownArrow);
        bool input_grab = gesture.LongTap() || Input.GetKey(KeyCode.Return) || (Input.GetKey(KeyCode.Space) && Time.time - spacebar_down_time_s >= 0.5f); // longpress spacebar does the same as longtap
        bool input_describe = gesture.Tap() || (Input.GetKeyUp(KeyCode.Space) && Time.time - spacebar_down_time_s < 0.5f); // quick tap spacebar does the same as tap

        int input_dir = 0;
        if (input_left && !prev_input_left) input_dir = -1;
        else if (input_right && !prev_input_right) input_dir = 1;

        if (wait_for_speaker && !no_wait_for_speaker) // if waiting for a vocal description to finish
        {
            if (speaker.IsNearlyDoneSpeaking()) // only unpause AFTER the queued-up speaker vocalization is done (or nearly done)
                wait_for_speaker = false;
            else if (world.next_event.act_name != "" && !world.next_event.event_wait_for_speaker) // but if the player triggers an event early, interupt the interaction they just did
            {
                if (!world.IsAudioTransitioning() || world.next_event.event_interupt_audio_transition) // also make sure the audio isn't transitioning
                    DoNextEvent();
            }
        } 
        else if (world.next_event.act_name != "") // events get triggered as soon as the speaker is ready
        {
            if (!world.IsAudioTransitioning() || world.next_event.event_interupt_audio_transition) // also make sure the audio isn't transitioning
                DoNextEvent();
        }
        else if (input_dir != 0) // look left / right
        {
            Look(input_dir);
        }
        else if (input_up && !prev_input_up) // interact up (only on press, not hold)
        {
            if (room && room.act_up)
                Interact(room.act_up, node);
            else if (node && node.act)
                Interact(node.act, node);
            else if (held && held.act)
                Interact(held.act, held);
        }
        else if (input_down && !prev_input_down) // interact down (only on press, not hold)
        {
            Interact(room ? room.act_down : null, node);
        }
        else if (input_grab && !prev_input_grab) // grab / drop (only the initial grab press, not hold)
        {
            if (node && node.grab_act)
                Interact(node.grab_act, node);
            else if (held && held.grab_act)
                Interact(held.grab_act, held);
        }
        else if (node.present_type == LPresentType.StartScreen)
        {
            if (input_describe && speaker.IsDoneSpeaking()) // prevent double trigger
                Describe();
        }
        else if (input_describe && !world.IsAudioTransitioning()) // describe (only the initial press, not hold)
        {
            Describe();
        }
        
        prev_input_left = input_left;
        prev_input_right = input_right;
        prev_input_up = input_up;
        prev_input_down = input_down;
        prev_input_grab = input_grab;
    }

    // ====================
    //   Player Functions
    // ====================

    public void FocusNode(LNode node, bool no_sfx = false, bool no_desc = false)
    {
        if (this.node == node)
            return;

        // destroy player's placeholder node
        if (this.node && this.node.pending_destroy)
            Destroy(this.node.gameObject);

        // sfx
        if (!no_sfx && node.focus_sfx)
        {
            node.focus_sfx.Play();
            last_oneshot = node.focus_sfx.src;
        }

        // description
        if (!no_desc && node.desc != null)
        {
            if (node.present_type == LPresentType.Always || node.present_type == LPresentType.StartScreen // play if present type is 'always' or 'start screen'
                || ((node.present_type == LPresentType.FirstTime && (!speaker.HasSpoken(node.desc) || !speaker.vo_enabled)) // play if this description hasn't been seen yet
                || !speaker.vo_enabled)) // always play if voice overs are disabled
            {
                bool clear_queue = Time.time > speaker.last_queue_time_s;
                speaker.Speak(node.desc, null, clear_queue, node.desc_delay_s, last_oneshot, world.IsAudioTransitioning);
                wait_for_speaker = node.present_type != LPresentType.StartScreen;
            }
        }

        speaker.Display(node.display_txt);

        this.node = node;
    }

    public void EnterRoom(LRoom room, LNode node = null, bool no_desc = false)
    {
        // if stepping down a level, store the node from the parent room that lead us here
        // if we leave without stepping down -- store nothing and clear out whatever was stored
        if (world.IsChildRoom(room, this.room))
            parent_node_stack.Push(this.node);
        else
            parent_node_stack.Clear();

        prev_room = this.room;
        this.room = room;

        FocusNode(node ? node : room.GetFirstNode(), true, no_desc);
    }

    public void ExitSubRoom() // go up a level in the room graph
    {
        LRoom parent_room = room.GetParentRoom();
        
        if (!parent_room)
            return;

        LNode parent_node = parent_node_stack.Count > 0 ? parent_node_stack.Pop() : null; // go back to the node we came from (usually a door type node)

        EnterRoom(parent_room, parent_node, speaker.vo_enabled); // voice over descriptions get skipped when stepping outside
    }

    public void Look(int dir)
    {
        List<LNode> room_nodes = room.GetNodes();

        int node_idx = room_nodes.IndexOf(node);
        node_idx = Tools.Mod(node_idx + dir, room_nodes.Count);

        FocusNode(room_nodes[node_idx]);
        world.UpdateWorld();
        world.AudioTransition(LTransition.Basic(default_node_transition_duration_s));
    }

    public void Take(LNode node)
    {
        if (room && node) // can't take a null node
        {
            Drop(); // only holds one thing at a time

            if (node == this.node) // when taking the thing in focus, replace it in the scene tree with the placeholder node (that way if the player takes/drops on the same node they ended on, they don't end up with duplicate descriptions)
            {
                LNode ph = LNode.Placeholder();
                ph.transform.SetParent(room.transform);
                ph.transform.SetSiblingIndex(node.transform.GetSiblingIndex());
                FocusNode(ph);
            }

            node.transform.SetParent(transform);
            held = node;
        }
    }

    public void Drop()
    {
        if (held && room && node) // can't drop if not holding anything
        {
            held.transform.SetParent(room.transform);

            int sibling_index = node.transform.GetSiblingIndex();
            if (sibling_index == 0) sibling_index++;
            held.transform.SetSiblingIndex(sibling_index);

            FocusNode(held, true, speaker.vo_enabled); // no point in narrating a node that left the room
            held = null;
        }
    }

    void Interact(LAct act, LNode node_arg = null)
    {
        if (act)
        {
            // sound fx
            if (act.sfx)
            {
                act.sfx.Play();
                last_oneshot = act.sfx.src;
            }

            // description
            if (act.desc != null)
            {
                if (act.present_type == LPresentType.Always
                    || ((act.present_type == LPresentType.FirstTime && (!speaker.HasSpoken(act.desc) || !speaker.vo_enabled)) // play if this description hasn't been seen yet
                    || !speaker.vo_enabled)) // always play if voice overs are disabled
                {
                    speaker.Speak(act.desc, null, true, 0.0f, last_oneshot);
                    wait_for_speaker = true;
                }
            }

            // action that changes the state of the world
            if (act.action != null)
            {
                // perform the action
                act.action(node_arg);

                // update the world
                world.UpdateWorld();
            }

            // set up a possible transition between prior and current world state
            world.AudioTransition(act.transition);
        }
    }

    void DoNextEvent()
    {
        LAct event_act = world.next_event;

        // sound fx
        if (event_act.sfx)
        {
            event_act.sfx.Play();
            last_oneshot = event_act.sfx.src;
        }
        // description
        if (event_act.desc != null)
        {
            if (event_act.present_type == LPresentType.Always
                || ((event_act.present_type == LPresentType.FirstTime && (!speaker.HasSpoken(event_act.desc) || !speaker.vo_enabled)) // play if this description hasn't been seen yet
                || !speaker.vo_enabled)) // always play if voice overs are disabled
            {
                speaker.Speak(event_act.desc, null, true, 0.0f, last_oneshot);
                wait_for_speaker = true;
            }
        }

        // action that changes the state of the world
        if (event_act.action != null)
        {
            // perform the action
            event_act.action(null);
        }

        // update the world
        world.UpdateWorld();

        // set up a possible transition between prior and current world state
        world.AudioTransition(event_act.transition);

        world.next_event.act_name = "";
    }

    void Describe()
    {
        if (!node) return;

        if (speaker.IsSpeakingText(node.desc) && !speaker.IsStopSpeakingQueued()) // alleviate frustration when the player accidentally re-describes something (interupts by going quiet + playing a sound)
        {
            if (interupt_sfx)
                audio_source.PlayOneShot(interupt_sfx, 0.1f);
            speaker.Speak("");
        }
        else
        {
            speaker.Speak(node.desc);
        }
    }
}
