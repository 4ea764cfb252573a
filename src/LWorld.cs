/*
 * Runs a text-and-sound world built from rooms and nodes. Rooms and nodes are GameObjects holding
 * LRoom and LNode components under rooms_parent, and LWorldDef scripts on the same GameObject fill
 * that world through scoped helper calls. Awake collects the defs and hands each a world
 * reference. Start runs InitWorld, preloads sound files in a pass with loading_sfx set, then does
 * the first UpdateWorld. Each UpdateWorld bumps update_id and runs the Logic, Writing and Audio
 * passes in that order, clearing each def's room and node context first. Audio calls create or
 * refresh LSFX and LReverb objects stamped with update_id, and AudioTransition then eases them
 * toward their new settings frame by frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LWorld : MonoBehaviour
{
    /// <summary>
    /// Base class for scripts that describe the world. Because it is nested inside LWorld, it can
    /// read LWorld's private fields such as update_id, aquiring_vo, loading_sfx and the ambient
    /// settings.
    /// </summary>
    public class LWorldDef : MonoBehaviour
    {
        /// <summary>
        /// Set by Initailize during LWorld.Awake. Every helper below reads through it, so calling a
        /// helper before then throws.
        /// </summary>
        protected LWorld world;

        /// <summary>
        /// The current context. Where both are set, the node wins in Tag, Act, CheckTag and
        /// CheckName, and the room is used only when node is null. ClearContext nulls both, so each
        /// pass starts at the global level.
        /// </summary>
        protected LRoom room;
        protected LNode node;

        /// <summary>
        /// These index straight into world_data.sfx and floats, so they fail with an out-of-range
        /// exception if the data holds fewer entries.
        /// </summary>
        public string SFX0 { get { return world.world_data.sfx[0]; } }
        public string SFX1 { get { return world.world_data.sfx[1]; } }
        public string SFX2 { get { return world.world_data.sfx[2]; } }
        public string SFX3 { get { return world.world_data.sfx[3]; } }
        public string SFX4 { get { return world.world_data.sfx[4]; } }
        public string SFX5 { get { return world.world_data.sfx[5]; } }

        public float Float0 { get { return world.world_data.floats[0]; } }
        public float Float1 { get { return world.world_data.floats[1]; } }
        public float Float2 { get { return world.world_data.floats[2]; } }

        /// <summary>
        /// LWorld skips a disabled def in every pass it drives: InitWorld, the SFX preload, Logic,
        /// Writing, Audio and the per-frame Update. Initailize still runs for it.
        /// </summary>
        public bool wd_enabled = true;

        public void Initailize(LWorld world)
        {
            this.world = world;
        }

        /// <summary>
        /// InitWorld runs once from LWorld.Start. InitNode runs from MakeNode right after each node
        /// is created, with node already set to the new node.
        /// </summary>
        public virtual void InitWorld() { }
        public virtual void InitNode() {}

        /// <summary>
        /// LWorld calls Logic, Writing and Audio once per UpdateWorld in that order, and calls
        /// Update every frame from UpdateWorldDefs. ClearContext runs before each call.
        /// </summary>
        public virtual void Logic() { }
        public virtual void Writing() { }
        public virtual void Audio() { }
        public virtual void Update() { }

        public void ClearContext()
        {
            room = null;
            node = null;
        }

        /// <summary>
        /// Creates a room named name under the current room, or under rooms_parent at the top
        /// level. It makes that room the context while action runs, then restores the previous room
        /// and node, so MakeRoom calls can nest. If the name is already taken, it only warns and
        /// action never runs. An empty name warns but still goes ahead.
        /// </summary>
        protected void MakeRoom(string name, System.Action action)
        {
            if (name == null || name.Length == 0)
            {
                Debug.LogWarning(string.Format("Must specify a name."));
            }

            // FindRoom searches every descendant, including the current room itself, so a
            // same-named room at any depth below blocks creation.
            var existing_room = world.FindRoom(name, room);

            // LRoom already exists.
            if (existing_room)
            {
                if (room)
                {
                    Debug.LogWarning(string.Format("Room '{0}' already exists in room '{1}'.", name, room.transform.name));
                }
                else
                {
                    Debug.LogWarning(string.Format("Room '{0}' already exists in world.", name));
                }

                return;
            }

            var old_room = room;
            var old_node = node;

            // The node is cleared so that node-level helpers inside action don't attach to a node
            // from the outer scope.
            node = null;

            Transform parent_transform = null;
            GameObject room_obj = null;

            if (room)
            {
                // If there's a Node with the same name under this Room. Convert it into a Room.
                var other_node = world.FindNode(name, room);

                if (other_node)
                {
                    // The node's GameObject keeps its place in the hierarchy and gains an LRoom
                    // next to its LNode.
                    room_obj = other_node.gameObject;
                }
                else
                {
                    parent_transform = room.transform;
                }
            }
            else
            {
                parent_transform = world.rooms_parent;
            }

            // A new room GameObject is created only when no node was converted.
            if (!room_obj)
            {
                // Create new room.
                room_obj = new GameObject(name);

                // Move room.
                room_obj.transform.SetParent(parent_transform);
            }

            // Set as focused room
            room = room_obj.AddComponent<LRoom>();

            // Do logic;
            action.Invoke();

            // Restore room Focus
            room = old_room;
            node = old_node;
        }

        /// <summary>
        /// Requires a current room. It adds a child GameObject with an LNode, leaves node set to it
        /// with no restore (so later Desc or Act calls in the same scope target it), and then calls
        /// InitNode. With singular true, a same-named node anywhere under the room, or a held node
        /// with that name, makes it warn and return.
        /// </summary>
        protected void MakeNode(string name, bool singular = true)
        {
            if (name == null || name.Length == 0)
            {
                Debug.LogWarning(string.Format("Must specify a name."));
            }

            // The duplicate check comes before the no-room check. Without a room this condition is
            // false and the next block reports the missing room.
            if (room && world.FindNode(name, room) && singular)
            {
                Debug.LogWarning(string.Format("Node '{0}' already exists in room '{1}'.", name, room.transform.name));
                return;
            }

            if (!room)
            {
                Debug.LogWarning(string.Format("Called Node '{0}' before specifying room.", name));
                return;
            }

            var node_obj = new GameObject(name);

            node_obj.transform.SetParent(room.transform);

            node = node_obj.AddComponent<LNode>();

            InitNode();
        }

        /// <summary>
        /// Passes singular false so that several nodes may share one name in the same room.
        /// </summary>
        protected void MakeNodes(string name)
        {
            MakeNode(name, false);
        }

        /// <summary>
        /// Replaces the single pending event. A fresh LAct is added to the GameObject of the
        /// current next_event, so next_event must already reference a component. DescEvent and
        /// SFXEvent later match it by act_name.
        /// </summary>
        protected void FireEvent(string name, Action<LNode> action, bool wait_for_speaker = false, bool interupt_audio_transition = false)
        {
            var obj = world.next_event.gameObject;

            // There can be only one
            GameObject.Destroy(world.next_event);

            world.next_event = obj.AddComponent<LAct>();
            world.next_event.act_name = name;
            world.next_event.action = action;
            world.next_event.event_wait_for_speaker = wait_for_speaker;
            world.next_event.event_interupt_audio_transition = interupt_audio_transition;
        }

        /// <summary>
        /// Runs action with room set to the named room found anywhere under the current room, then
        /// restores the context. If no such room exists, room becomes null, and lookups inside
        /// action then search from rooms_parent.
        /// </summary>
        protected void Room(string name, System.Action action)
        {
            // While clips or sounds are being gathered, action runs once in the current context
            // without any lookup, so the Desc and SFX calls nested inside are reached whether or
            // not the room exists.
            if (world.aquiring_vo || world.loading_sfx)
            {
                action();
                return;
            }

            var old_room = room;
            var old_node = node;

            node = null;
            room = world.FindRoom(name, room);

            action();

            room = old_room;
            node = old_node;
        }

        /// <summary>
        /// Runs action once per matching descendant room, with node cleared each time. With no
        /// match, action doesn't run at all outside loading mode, where it runs exactly once.
        /// </summary>
        protected void Rooms(string name, System.Action action)
        {
            if (world.aquiring_vo || world.loading_sfx)
            {
                action();
                return;
            }

            var old_room = room;
            var old_node = node;

            var rooms = world.FindRooms(name, room);

            foreach(var a_room in rooms)
            {
                room = a_room;
                node = null;

                action();
            }

            room = old_room;
            node = old_node;
        }

        /// <summary>
        /// Same as Rooms, but it selects rooms whose state maps tag to true. Rooms with the tag
        /// absent or set to false are skipped.
        /// </summary>
        protected void TaggedRooms(string tag, System.Action action)
        {
            if (world.aquiring_vo || world.loading_sfx)
            {
                action();
                return;
            }

            var old_room = room;
            var old_node = node;

            var rooms = world.FindTaggedRooms(tag, room);

            foreach (var a_room in rooms)
            {
                room = a_room;
                node = null;

                action();
            }

            room = old_room;
            node = old_node;
        }

        /// <summary>
        /// Sets the node context with no save or restore. If the lookup fails, node is null: Tag,
        /// Act and CheckTag then fall back to the room, while Desc, Display and the SFX helpers act
        /// on the room or do nothing.
        /// </summary>
        protected void Node(string name)
        {
            node = world.FindNode(name, room);
        }

        /// <summary>
        /// Keeps the room and runs action once per node with that name, including a held node with
        /// that name. In loading mode it runs action once in the current context.
        /// </summary>
        protected void Nodes(string name, System.Action action)
        {
            if (world.aquiring_vo || world.loading_sfx)
            {
                action();
                return;
            }

            var old_room = room;
            var old_node = node;

            // With a null room, FindNodes searches under the LWorld's own transform rather than
            // rooms_parent.
            var nodes = world.FindNodes(name, room);

            foreach (var a_node in nodes)
            {
                node = a_node;

                action();
            }

            room = old_room;
            node = old_node;
        }

        /// <summary>
        /// Runs action for each node under the current room whose state maps tag to true, plus the
        /// held node if it has the tag.
        /// </summary>
        protected void TaggedNodes(string tag, System.Action action)
        {
            if (world.aquiring_vo || world.loading_sfx)
            {
                action();
                return;
            }

            var old_room = room;
            var old_node = node;

            var nodes = world.FindTaggedNodes(tag, room);

            foreach (var a_node in nodes)
            {
                node = a_node;

                action();
            }

            room = old_room;
            node = old_node;
        }

        /// <summary>
        /// Writes to the node's state if there is a node, else to the room's. With no context,
        /// nothing is written.
        /// </summary>
        protected void Tag(string tag, bool value = true)
        {
            if (node)
            {
                node.state[tag] = value;
            }
            else if (room)
            {
                room.state[tag] = value;
            }
        }

        /// <summary>
        /// String tags exist only on nodes, so at room level this does nothing.
        /// </summary>
        protected void Tag(string tag, string value)
        {
            if (node)
            {
                node.string_state[tag] = value;
            }
        }

        /// <summary>
        /// Takes a dotted path resolved by FindNode(string) and ignores the current context
        /// entirely. Nothing happens if the path doesn't resolve.
        /// </summary>
        protected void TagF(string node_full_name, string tag, bool value = true)
        {
            var taggable = world.FindNode(node_full_name);

            if (taggable)
            {
                taggable.state[tag] = value;
            }
        }

        /// <summary>
        /// A false condition leaves the slot untouched, so an act made in an earlier update stays
        /// in place. Otherwise the old act in the slot is destroyed and a new LAct is added to
        /// obj's GameObject and written back through the ref.
        /// </summary>
        private void ActInternal(ref LAct act, MonoBehaviour obj, string name, bool condition, Action<LNode> action)
        {
            if (!condition)
            {
                return;
            }

            if (act)
            {
                GameObject.Destroy(act);
            }

            act = obj.gameObject.AddComponent<LAct>();
            act.act_name = name;
            act.action = action;
        }

        /// <summary>
        /// At node level only an upward act is possible, and calls with down_input true are
        /// dropped. At room level down_input picks act_down or act_up. With neither a node nor a
        /// room set, nothing happens.
        /// </summary>
        protected void Act(string name, bool condition = true, bool down_input = false, Action<LNode> action = null)
        {
            if (node)
            {
                if (!down_input)
                {
                    ActInternal(ref node.act, node, name, condition, action);
                }
                else
                {
                    // When down_input is true for a given node, it's ignored.
                }
            }
            else if (room)
            {
                if (down_input)
                {
                    ActInternal(ref room.act_down, room, name, condition, action);
                }
                else
                {
                    ActInternal(ref room.act_up, room, name, condition, action);
                }
            }
        }

        /// <summary>
        /// Grab acts exist only on nodes and go into a separate grab_act slot, so a node can hold
        /// both an act and a grab act.
        /// </summary>
        protected void ActGrab(string name, bool condition = true, Action<LNode> action = null)
        {
            if (!node)
            {
                Debug.LogWarning(string.Format("Called Act '{0}' before specifying node.", name));
                return;
            }

            ActInternal(ref node.grab_act, node, name, condition, action);
        }

        /// <summary>
        /// The room parameter hides the field. The closure captures the name and resolves it with a
        /// global FindRoom from rooms_parent only when the act fires.
        /// </summary>
        protected void ActTravel(string name, string room, bool condition = true, bool down_input = false)
        {
            Act(name, condition, down_input, (n)=> {
                world.player.EnterRoom(world.FindRoom(room), null);
            });
        }

        protected void ActExitSubRoom(string name, bool condition = true, bool down_input = false)
        {
            Act(name, condition, down_input, (n) => {
                world.player.ExitSubRoom();
            });
        }

        /// <summary>
        /// In VO acquisition mode this only asks vo_manager for the clip of desc, whatever the
        /// condition or context. Otherwise it sets the text, delay and present type on the current
        /// node, and does nothing at room level.
        /// </summary>
        protected void Desc(string desc, bool condition = true, LPresentType present_type = LPresentType.FirstTime, float delay_s = 0.0f)
        {
            if (world.aquiring_vo)
            {
                world.vo_manager.GetClip(desc);
                return;
            }

            if (!condition)
            {
                return;
            }

            if (node)
            {
                node.desc = desc;
                node.desc_delay_s = delay_s;
                node.present_type = present_type;
            }
        }

        /// <summary>
        /// The act must already exist. UpdateWorld runs Logic before Writing, so an Act call made
        /// in Logic can be found here by name.
        /// </summary>
        protected void DescAct(string act_name, string desc, bool condition = true, LPresentType present_type = LPresentType.FirstTime)
        {
            if (world.aquiring_vo)
            {
                world.vo_manager.GetClip(desc);
                return;
            }

            if (!condition)
            {
                return;
            }

            LAct act = null;

            if (node)
            {
                act = world.FindAct(act_name, node);
            }
            else if (room)
            {
                act = world.FindAct(act_name, room);
            }

            if (act)
            {
                act.desc = desc;
                act.present_type = present_type;
            }
        }

        /// <summary>
        /// Applies only when the pending event's name matches, so FireEvent must come first within
        /// the same update.
        /// </summary>
        protected void DescEvent(string event_name, string desc, bool condition = true, LPresentType present_type = LPresentType.FirstTime)
        {
            if (world.aquiring_vo)
            {
                world.vo_manager.GetClip(desc);
                return;
            }

            if (!condition)
            {
                return;
            }

            if (world.next_event && world.next_event.act_name == event_name)
            {
                world.next_event.desc = desc;
                world.next_event.present_type = present_type;
            }
        }
        

        /// <summary>
        /// In VO mode this returns before doing anything, because display text has no voice clip to
        /// gather. Only nodes take display text.
        /// </summary>
        protected void Display(string text, bool condition = true)
        {
            if (world.aquiring_vo)
            {
                return;
            }

            if (!condition)
            {
                return;
            }

            if (node)
            {
                node.display_txt = text;
            }
        }

        /// <summary>
        /// Returns the sound to use after updating its target settings. Ambient and music sounds
        /// are reused by name from bg_sfx_parent. A one-shot is reused only if the previous one
        /// passed in has the same name, so changing the filename gives a new object. The stamp of
        /// world.update_id lets SFXPrecedingAmbients pick out sounds requested in the current
        /// update.
        /// </summary>
        private LSFX SFXInternal(string filename, LSFX old_oneshot, float volume, float pan, float spatial, float angle_deg, float spread, float lowpass, 
                                 float reverb_mix, float delay_s, bool ambient, bool music)
        {
            bool background = ambient || music;

            LSFX the_sfx = null;

            if (background)
            {
                the_sfx = world.FindBackgroundSFX(filename);
            }
            else
            {
                if (old_oneshot && old_oneshot.name == filename)
                {
                    the_sfx = old_oneshot;
                }
            }

            // Can't find it. Create one.
            if (!the_sfx)
            {
                // The GameObject is named after the file, and that name is how FindBackgroundSFX
                // and the one-shot reuse check find it later.
                var go = new GameObject(filename);

                the_sfx = go.AddComponent<LSFX>();
                the_sfx.volume1 = volume;
                the_sfx.pan1 = pan;

                // Lowpass.
                the_sfx.lowpass1 = lowpass;
                
                // Spatial audio settings
                the_sfx.spatial1 = spatial;
                the_sfx.spread1 = spread;
                the_sfx.angle_deg1 = angle_deg;

                // Reverb
                the_sfx.reverb_mix1 = reverb_mix;

                // Delay
                the_sfx.delay_s = delay_s;
                
                // Ambient and music both live under bg_sfx_parent and differ only in the mixer
                // group. One-shots go under oneshot_sfx_parent and pass false as Initialize's
                // second argument.
                if (ambient)
                {
                    go.transform.SetParent(world.bg_sfx_parent);

                    the_sfx.Initialize(filename, true, world.ambient_mixer_group, world);
                }
                else if (music)
                {
                    go.transform.SetParent(world.bg_sfx_parent);

                    the_sfx.Initialize(filename, true, world.music_mixer_group, world);
                }
                else
                {
                    go.transform.SetParent(world.oneshot_sfx_parent);

                    the_sfx.Initialize(filename, false, world.interesting_mixer_group, world);
                }
            }
            else
            {
                // Reuse only overwrites the target ("1") values. AudioTransition and
                // UpdateAudioTransition then move the sound toward them.
                the_sfx.volume1 = volume;
                the_sfx.pan1 = pan;

                // Lowpass.
                the_sfx.lowpass1 = lowpass;

                // Spatial audio settings
                the_sfx.spatial1 = spatial;
                the_sfx.spread1 = spread;
                the_sfx.angle_deg1 = angle_deg;

                // Reverb
                the_sfx.reverb_mix1 = reverb_mix;

                // Delay
                the_sfx.delay_s = delay_s;
            }

            the_sfx.update_id = world.update_id;

            return the_sfx;
        }

        /// <summary>
        /// In loading mode this only asks sfx_manager for the file. Otherwise it sets or reuses the
        /// current node's focus sound, and it does nothing at room level.
        /// </summary>
        protected void SFX(string filename, float volume = 1.0f, float pan = 0.0f, float spatial = 0.0f, float angle_deg = 0.0f, float spread = 0.0f, float lowpass = k_max_lowpass,
                           float reverb_mix = 0.0f, float delay_s = 0.0f, bool condition = true)
        {
            if (world.loading_sfx)
            {
                world.sfx_manager.GetSFX(filename);
                return;
            }

            if (!condition)
            {
                return;
            }

            if (!node)
            {
                return;
            }

            node.focus_sfx = SFXInternal(filename, node.focus_sfx, volume, pan, spatial, angle_deg, spread, lowpass, reverb_mix, delay_s, false, false);
        }

        /// <summary>
        /// Attaches a one-shot to an existing act found by name. The act must have been made by Act
        /// or ActGrab earlier, for example in Logic. The sound is skipped unless the player is at
        /// the node or holding it, or, at room level, is in the room.
        /// </summary>
        protected void SFXAct(string act_name, string filename, LTransition transition = null, float volume = 1.0f, float pan = 0.0f, float spatial = 0.0f, float angle_deg = 0.0f,
                              float spread = 0.0f, float lowpass = k_max_lowpass, float reverb_mix = 0.0f, float delay_s = 0.0f, bool condition = true)
        {
            if (world.loading_sfx)
            {
                world.sfx_manager.GetSFX(filename);
                return;
            }

            if (!condition)
            {
                return;
            }

            // Act is located under a node
            if (node)
            {
                // Node cannot be focused and isn't being held so culled
                if (!world.player.IsAtNode(node, true) && (node != world.player.held))
                {
                    return;
                }
            }

            // Act is located under a room.
            if (!node)
            {
                // Room cannot be focused so culled
                if (!world.player.IsInRoom(room, false))
                {
                    return;
                }
            }

            LAct act = null;

            if (node)
            {
                act = world.FindAct(act_name, node);
            }
            else if (room)
            {
                act = world.FindAct(act_name, room);
            }

            if (!act)
            {
                return;
            }

            act.sfx = SFXInternal(filename, act.sfx, volume, pan, spatial, angle_deg, spread, lowpass, reverb_mix, delay_s, false, false);
            act.transition = transition;
        }

        /// <summary>
        /// Like SFXAct but for the pending event. With no node and no room there is no culling, so
        /// a global event gets its sound whenever the name matches.
        /// </summary>
        protected void SFXEvent(string event_name, string filename, LTransition transition = null, float volume = 1.0f, 
                                float pan = 0.0f, float spatial = 0.0f, float angle_deg = 0.0f, float spread = 0.0f, float lowpass = k_max_lowpass, 
                                float reverb_mix = 0.0f, float delay_s = 0.0f, bool condition = true)
        {
            if (world.loading_sfx)
            {
                world.sfx_manager.GetSFX(filename);
                return;
            }

            if (!condition)
            {
                return;
            }

            // Act is located under a node
            if (node)
            {
                // Node cannot be focused so culled
                if (!world.player.IsAtNode(node, false))
                {
                    return;
                }
            }

            // Act is located under a room.
            if (!node && room)
            {
                // Room cannot be focused so culled
                if (!world.player.IsInRoom(room, false))
                {
                    return;
                }
            }

            if (world.next_event && world.next_event.act_name == event_name)
            {
                world.next_event.sfx = SFXInternal(filename, world.next_event.sfx, volume, pan, spatial, angle_deg, spread, lowpass, reverb_mix, delay_s, false, false);
                world.next_event.transition = transition;
            }
        }

        /// <summary>
        /// Passes no previous sound, so reuse happens only by name under bg_sfx_parent. The result
        /// isn't stored: the object stays under bg_sfx_parent, and its fresh update_id marks it as
        /// requested in this update.
        /// </summary>
        protected void SFXAmbient(string filename, float volume = 1.0f, float pan = 0.0f, float spatial = 0.0f, float angle_deg = 0.0f, float spread = 0.0f, 
                                  float lowpass = k_max_lowpass, float reverb_mix = 0.0f, float delay_s = 0.0f,  bool condition = true)
        {
            if (world.loading_sfx)
            {
                world.sfx_manager.GetSFX(filename);
                return;
            }

            if (!condition)
            {
                return;
            }

            // Ambient is located on a node
            if (node)
            {
                // Node cannot be focused so culled
                if (!world.player.IsAtNode(node, false))
                {
                    return;
                }
            }

            // Ambient is located on a room
            if (!node && room)
            {
                // Room cannot be focused so culled
                if (!world.player.IsInRoom(room, false))
                {
                    return;
                }
            }

            SFXInternal(filename, null, volume, pan, spatial, angle_deg, spread, lowpass, reverb_mix, delay_s, true, false);
        }

        /// <summary>
        /// Same as SFXAmbient, but the sound goes to the music mixer group.
        /// </summary>
        protected void SFXMusic(string filename, float volume = 1.0f, float pan = 0.0f, float spatial = 0.0f, float angle_deg = 0.0f, float spread = 0.0f,
                        float lowpass = k_max_lowpass, float reverb_mix = 0.0f, float delay_s = 0.0f, bool condition = true)
        {
            if (world.loading_sfx)
            {
                world.sfx_manager.GetSFX(filename);
                return;
            }

            if (!condition)
            {
                return;
            }

            // Music is located on a node
            if (node)
            {
                // Node cannot be focused so culled
                if (!world.player.IsAtNode(node, false))
                {
                    return;
                }
            }

            // Music is located on a room
            if (!node && room)
            {
                // Room cannot be focused so culled
                if (!world.player.IsInRoom(room, false))
                {
                    return;
                }
            }

            SFXInternal(filename, null, volume, pan, spatial, angle_deg, spread, lowpass, reverb_mix, delay_s, false, true);
        }

        /// <summary>
        /// Scales only background sounds, music included, whose SFX calls already ran in this
        /// update, since it matches on the current update_id. Sounds requested later in the pass
        /// are unaffected. Example: a volume of 0.8 with volume_mult 0.5 gives 0.4, and a lowpass
        /// of 22000 with max_lowpass 5000 gives 5000.
        /// </summary>
        protected void SFXPrecedingAmbients(float volume_mult = 1.0f, float max_lowpass = k_max_lowpass)
        {
            if ((node && world.player.IsAtNode(node, false)) || (!node && world.player.IsInRoom(room, false)))
            {
                var sfxs = world.bg_sfx_parent.GetComponentsInChildren<LSFX>();

                foreach (var sfx in sfxs)
                {
                    if (sfx.update_id == world.update_id)
                    {
                        sfx.volume1 *= volume_mult;
                        sfx.lowpass1 = Mathf.Min(sfx.lowpass1, max_lowpass);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to world-wide values that UpdateWorld resets each update and AudioTransition hands
        /// to every background sound. Calls stack: two calls at 0.5 give 0.25, and the lowest
        /// lowpass wins.
        /// </summary>
        protected void SFXModifyAmbients(float volume_mult = 1.0f, float max_lowpass = k_max_lowpass)
        {
            if ((node && world.player.IsAtNode(node, false)) || (!node && world.player.IsInRoom(room, false)))
            {
                world.ambient_volume_mult *= volume_mult;
                world.ambient_max_lowpass = Mathf.Min(world.ambient_max_lowpass, max_lowpass);
            }
        }

        /// <summary>
        /// Uses the room context even when a node is set. It reuses a reverb by name under
        /// reverb_parent or instantiates the prefab from sfx_manager, then sets its target level to
        /// 1 and stamps the current update.
        /// </summary>
        protected void SFXReverb(string prefab_name)
        {
            // MUST be in a room
            if (!room || !world.player.IsInRoom(room, true))
                return;

            var reverb = world.FindReverb(prefab_name);

            if (!reverb)
            {
                var reverb_prefab = world.sfx_manager.GetReverbPrefab(prefab_name);

                if (!reverb_prefab)
                {
                    return;
                }

                reverb = Instantiate(reverb_prefab, world.reverb_parent);
                // Instantiate appends "(Clone)" to the name, so without this rename FindReverb
                // would not find the instance next time.
                reverb.name = prefab_name;
                reverb.Initialize();
            }

            reverb.level1 = 1.0f;
            reverb.update_id = world.update_id;
        }

        protected void Condition(bool condition, System.Action act_if, System.Action act_else = null)
        {
            if (condition)
                act_if();
            else if (act_else != null)
                act_else();
        }

        /// <summary>
        /// The node's tag is checked first, then the room's. With no context the result is false.
        /// </summary>
        protected bool CheckTag(string tag)
        {
            if (node)
            {
                return node.GetTag(tag);
            }

            return room && room.GetTag(tag);
        }

        protected bool CheckTag(string node_full_name, string tag)
        {
            // This local hides the node field and is looked up from a dotted path, so the current
            // context plays no part.
            var node = world.FindNode(node_full_name);

            return node && node.GetTag(tag);
        }

        /// <summary>
        /// Compares the GameObject name of the node if one is set, else of the room, and returns
        /// false with no context.
        /// </summary>
        protected bool CheckName(string name)
        {
            if (node)
            {
                return node.name == name;
            }

            return room && room.name == name;
        }
    }

    public bool debug_general = false;
    public bool debug_transitions = false;

    /// <summary>
    /// Sounds and reverbs are found by GameObject name with Transform.Find, which looks only at the
    /// direct children of these parents.
    /// </summary>
    public Transform bg_sfx_parent;
    public Transform oneshot_sfx_parent;
    public Transform reverb_parent;

    public UnityEngine.Audio.AudioMixerGroup ambient_mixer_group;
    public UnityEngine.Audio.AudioMixerGroup interesting_mixer_group;
    public UnityEngine.Audio.AudioMixerGroup music_mixer_group;

    /// <summary>
    /// transition stays non-null from AudioTransition until UpdateAudioTransition ends it. The
    /// start time is realtime in seconds and may lie in the future by the transition's start_s.
    /// </summary>
    float transition_start_time_s = 0.0f;
    LTransition transition = null;

    /// <summary>
    /// The default lowpass for every SFX helper and the value the ambient ceiling resets to.
    /// </summary>
    public const float k_max_lowpass = 22000.0f;

    public LWorldData world_data = null;
    public VOManager vo_manager = null;
    public LSFXManager sfx_manager = null;
    public LPlayer player = null;
    public Transform rooms_parent = null;

    /// <summary>
    /// Filled in Awake from the components on this GameObject. Their order there sets the run order
    /// within each pass.
    /// </summary>
    LWorldDef[] world_defs;

    /// <summary>
    /// Incremented once per UpdateWorld and stamped onto each sound and reverb requested in that
    /// update.
    /// </summary>
    int update_id = 0;

    /// <summary>
    /// Mode flags read by the def helpers. loading_sfx is true only during the preload pass in
    /// Start.
    /// </summary>
    bool aquiring_vo = false;
    bool loading_sfx = false;

    // Ambient Settings.
    float ambient_volume_mult = 1.0f;
    /// <summary>
    /// Reset by UpdateWorld, built up by SFXModifyAmbients during Audio, and read by
    /// AudioTransition.
    /// </summary>
    float ambient_max_lowpass = k_max_lowpass;

    /// <summary>
    /// The single pending event. FireEvent replaces it, and DescEvent and SFXEvent fill it in by
    /// name.
    /// </summary>
    public LAct next_event;

    public LRoom FindRoom(string name, LRoom parent = null)
    {
        // GetComponentsInChildren includes the parent itself and, with this overload, skips
        // inactive objects. The first match in hierarchy order wins, whatever its depth.
        var rooms = (parent? parent.transform : rooms_parent).GetComponentsInChildren<LRoom>();

        foreach (var room in rooms)
        {
            if (room.transform.name == name)
            {
                return room;
            }
        }

        return null;
    }

    // Potentially slow.
    public List<LRoom> FindRooms(string name, LRoom parent = null)
    {
        // Same search as FindRoom but collects every match. The list is empty when none is found.
        var rooms = (parent ? parent.transform : rooms_parent).GetComponentsInChildren<LRoom>();

        var ret = new List<LRoom>();

        foreach (var room in rooms)
        {
            if (room.transform.name == name)
            {
                ret.Add(room);
            }
        }

        return ret;
    }

    public List<LRoom> FindTaggedRooms(string tag, LRoom parent = null)
    {
        // A room qualifies only if its state holds the tag with the value true.
        var rooms = (parent ? parent.transform : rooms_parent).GetComponentsInChildren<LRoom>();

        var ret = new List<LRoom>();

        foreach (var room in rooms)
        {
            bool result;
            if (room.state.TryGetValue(tag, out result) && result)
            {
                ret.Add(room);
            }
        }

        return ret;
    }

    /// <summary>
    /// The walk starts at room's parent, so a room is never its own child. Any depth counts, and a
    /// null parent gives false.
    /// </summary>
    public bool IsChildRoom(LRoom room, LRoom parent)
    {
        if (!parent)
        {
            return false;
        }

        var trans = room.transform.parent;

        while (trans)
        {
            if (trans.GetComponent<LRoom>() == parent)
            {
                return true;
            }

            trans = trans.parent;
        }

        return false;
    }

    /// <summary>
    /// Resolves a dotted path. For "A.B.C", room A is searched under rooms_parent, B under A and
    /// node C under B. A single segment "C" searches the whole world. A missing room on the path
    /// gives null.
    /// </summary>
    public LNode FindNode(string fullname)
    {
        if (fullname == null)
        {
            return null;
        }
           
        // The Global Room
        LRoom room = null;

        var node_names = fullname.Split('.');

        for (int i = 0; i < node_names.Length; i++)
        {
            // Terminate with Node.
            if (i == node_names.Length - 1)
            {
                return FindNode(node_names[i], room);
            }

            // Otherwise recursively scan for rooms.
            room = FindRoom(node_names[i], room);

            if (!room)
            {
                return null;
            }
        }

        // Not reached in practice, since Split always returns at least one element and the loop
        // returns on the last one.
        return null;
    }

    public LNode FindNode(string name, LRoom room)
    {
        // Check if the node is being held.
        if (player.held && player.held.transform.name == name)
        {
            return player.held;
        }

        var nodes = (room ? room.transform : rooms_parent).GetComponentsInChildren<LNode>();

        foreach (var node in nodes)
        {
            if (node.transform.name == name)
            {
                return node;
            }
        }

        return null;
    }

    public List<LNode> FindNodes(string name, LRoom room)
    {
        // Falls back to the LWorld's own transform, not rooms_parent, when no room is given.
        var nodes = (room ? room.transform : transform).GetComponentsInChildren<LNode>();

        var ret = new List<LNode>();

        foreach (var node in nodes)
        {
            if (node.transform.name == name)
            {
                ret.Add(node);
            }
        }

        // If the player is holding the node, it should be explictly added because they won't be found through traversehood.
        if (player.held && player.held.transform.name == name)
        {
            // The held node is appended after the hierarchy matches.
            ret.Add(player.held);
        }

        return ret;
    }

    public List<LNode> FindTaggedNodes(string tag, LRoom room)
    {
        // The held node is checked separately after the hierarchy scan, with the same true-only
        // rule.
        var nodes = (room ? room.transform : rooms_parent).GetComponentsInChildren<LNode>();

        var ret = new List<LNode>();

        bool result;

        foreach (var node in nodes)
        {
            if (node.state.TryGetValue(tag, out result) && result)
            {
                ret.Add(node);
            }
        }

        if (player.held)
        {
            if (player.held.state.TryGetValue(tag, out result) && result)
            {
                ret.Add(player.held);
            }
        }

        return ret;
    }

    public LAct FindAct(string name, LRoom room)
    {
        if (room)
        {
            // act_down is checked before act_up, so if both share a name act_down is returned.
            if (room.act_down && room.act_down.act_name == name)
            {
                return room.act_down;
            }

            if (room.act_up && room.act_up.act_name == name)
            {
                return room.act_up;
            }
        }

        return null;
    }

    public LAct FindAct(string name, LNode node)
    {
        // The regular act is checked before the grab act, with the same precedence rule.
        if (node && node.act && node.act.act_name == name)
        {
            return node.act;
        }
        if (node && node.grab_act && node.grab_act.act_name == name)
        {
            return node.grab_act;
        }

        return null;
    }

    public LSFX FindBackgroundSFX(string name)
    {
        // Null when no direct child has this name or the child has no LSFX.
        var trans = bg_sfx_parent.Find(name);

        if (!trans)
        {
            return null;
        }

        return trans.GetComponent<LSFX>();
    }

    public LSFX FindOneshotSFX(string name)
    {
        var trans = oneshot_sfx_parent.Find(name);

        if (!trans)
        {
            return null;
        }

        return trans.GetComponent<LSFX>();
    }

    public LReverb FindReverb(string name)
    {
        var trans = reverb_parent.Find(name);

        if (!trans)
        {
            return null;
        }

        return trans.GetComponent<LReverb>();
    }

    public void MoveRoom(LRoom room, LRoom destination)
    {
        // A null room or destination makes this a no-op. The room moves with all its children.
        if (room && destination)
        {
            room.transform.SetParent(destination.transform);
        }
    }

    public void MoveNode(LNode node, LRoom destination)
    {
        if (node && destination)
        { 

            // When the focused node moves, a placeholder takes its old room and sibling index and
            // receives the focus, so the player's position in the room stays the same. This relies
            // on GetRoom returning the node's room.
            if (node == player.node)
            {
                // Leave a placeholder in place of the focused node.
                var placeholder = LNode.Placeholder();

                placeholder.transform.SetParent(node.GetRoom().transform);
                placeholder.transform.SetSiblingIndex(node.transform.GetSiblingIndex());

                player.FocusNode(placeholder, false, false);
            }

            node.transform.SetParent(destination.transform);
        }
    }

    public void RemoveNode(LNode node)
    {
        if (node)
        {
            // Same placeholder step as MoveNode. Destroy is deferred to the end of the frame.
            if (node == player.node)
            {
                // Leave a placeholder in place of the focused node.
                var placeholder = LNode.Placeholder();

                placeholder.transform.SetParent(node.GetRoom().transform);
                placeholder.transform.SetSiblingIndex(node.transform.GetSiblingIndex());

                player.FocusNode(placeholder, false, false);
            }

            Destroy(node.gameObject);
        }
    }

    /// <summary>
    /// The pass order matters. Acts made in Logic are found by DescAct in Writing and SFXAct in
    /// Audio, and the ambient settings are reset before Audio builds them up again. No audio
    /// transition starts here, and the new settings take effect only when AudioTransition is
    /// called.
    /// </summary>
    public void UpdateWorld()
    {
        update_id ++;

        // Reset Ambient Settings
        ambient_volume_mult = 1.0f;
        ambient_max_lowpass = k_max_lowpass;

        // Run Game Logic
        foreach (var def in world_defs)
        {
            if (def.wd_enabled)
            {
                def.ClearContext();
                def.Logic();
            }
        }

        // Update Texts
        foreach (var def in world_defs)
        {
            if (def.wd_enabled)
            {
                def.ClearContext();
                def.Writing();
            }
        }

        // Update SFX
        foreach (var def in world_defs)
        {
            if (def.wd_enabled)
            {
                def.ClearContext();
                def.Audio();
            }
        }

        // Notify Player for Post WorldUpdateProcessing.
        player.OnWorldUpdated(update_id);
    }

    /// <summary>
    /// With no definition, an instant transition is used. Background sounds start toward their
    /// targets with the current ambient multipliers. One-shots are started and ended at once, so
    /// they never follow the eased ramp. Reverbs start as well. The final call applies the first
    /// step right away unless start_s delays it.
    /// </summary>
    public void AudioTransition(LTransition def = null)
    {
        if (def == null)
        {
            def = LTransition.Instant();
        }

        transition = def;
        transition_start_time_s = Time.realtimeSinceStartup + def.start_s;

        // Kick off all the transitions.

        // Ambients
        var ambients = bg_sfx_parent.GetComponentsInChildren<LSFX>();

        foreach (var ambient in ambients)
        {
            ambient.StartTransition(update_id, ambient_volume_mult, ambient_max_lowpass);
        }

        // Ones Shots
        var oneshots = oneshot_sfx_parent.GetComponentsInChildren<LSFX>();

        foreach (var oneshot in oneshots)
        {
            oneshot.StartTransition(update_id, 1.0f, k_max_lowpass);
            oneshot.EndTransition(); // One shots are one time only
        }

        // Reverbs
        var reverbs = reverb_parent.GetComponentsInChildren<LReverb>();

        foreach (var reverb in reverbs)
        {
            reverb.StartTransition(update_id);
        }

        if (debug_transitions)
        {
            Camera.main.backgroundColor = Color.green;
        }

        // Update transition.
        UpdateAudioTransition();
    }

    public float GetAudioTransitionTimeLeft()
    {
        if (transition == null)
        {
            return 0.0f;
        }

        // A pending start delay counts as time left. With start_s 1 and Duration 2, asking right
        // away gives 2 − (−1) = 3. The result never goes below zero.
        return Mathf.Max(0.0f, transition.Duration - (Time.realtimeSinceStartup - transition_start_time_s));
    }

    public bool IsAudioTransitioning()
    {
        // Stays true during any start delay and until UpdateAudioTransition reaches the end.
        return transition != null;
    }

    /// <summary>
    /// FindObjectOfType takes the first object of each type it finds. VO clips are loaded before
    /// any def runs, and every def gets its world reference here, so the helpers work by the time
    /// Start runs.
    /// </summary>
    void Awake()
    {
        player = FindObjectOfType<LPlayer>();

        world_data = FindObjectOfType<LWorldData>();

        vo_manager = GameObject.FindObjectOfType<VOManager>();
       
        sfx_manager = GameObject.FindObjectOfType<LSFXManager>();

        // Load VO clips.
        if (vo_manager)
        {
            vo_manager.LoadClips();
        }

        world_defs = this.GetComponents<LWorldDef>();
       
        foreach (var def in world_defs)
        {
            def.Initailize(this);
        }
    }

    void Start()
    {
        // Initialize World
        foreach (var def in world_defs)
        {
            if (def.wd_enabled)
            {
                def.InitWorld();
            }
        }

        // Notify player for post init work.
        player.OnWorldInitialized();

        // During this pass the SFX helpers only ask sfx_manager for files, and the scope helpers
        // run their actions once without lookups, so every sound named in Audio is requested. The
        // context is not cleared first.
        loading_sfx = true;

        // Preload SFX
        foreach (var def in world_defs)
        {
            if (def.wd_enabled)
            {
                def.Audio();
            }
        }

        loading_sfx = false;

        // First Tick.
        UpdateWorld();
    }

    /// <summary>
    /// Each frame: the per-frame def hooks, the debug key, then the easing step.
    /// </summary>
    void Update()
    {
        UpdateWorldDefs();

        UpdateDebug();

        // Update Sound Transitions
        UpdateAudioTransition();
    }

    void UpdateWorldDefs()
    {
        foreach (var def in world_defs)
        {
            if (def.wd_enabled)
            {
                def.ClearContext();
                def.Update();
            }
        }
    }

    void UpdateDebug()
    {
        // With debug_general on, F5 reruns a full world update followed by an instant transition.
        if (debug_general && Input.GetKeyDown(KeyCode.F5))
        {
            UpdateWorld();
            AudioTransition();
        }
    }

    void UpdateAudioTransition()
    {
        if (transition == null)
        {
            return;
        }

        float t = Time.realtimeSinceStartup - transition_start_time_s;

        // While t is negative, the start delay is still pending and nothing changes.
        if (t >= 0.0f)
        {
            var ambients = bg_sfx_parent.GetComponentsInChildren<LSFX>();
            var reverbs = reverb_parent.GetComponentsInChildren<LReverb>();

            // A Duration of zero skips straight to the end branch, so there is no division by
            // zero.
            if (t < transition.Duration)
            {
                float n = t / transition.Duration;

                // n runs from 0 to 1. With an exponent of 2 and n = 0.5, ease-in gives 0.25 and
                // ease-out gives 0.75. Any other ease type stays linear.
                if (transition.ease == LEaseType.EaseIn)
                {
                    n = Mathf.Pow(n, transition.ease_exponent);
                }
                else if (transition.ease == LEaseType.EaseOut)
                {
                    n = 1.0f - Mathf.Pow(1.0f - n, transition.ease_exponent);
                }

                foreach (var ambient in ambients)
                {
                    ambient.UpdateTransition(n);
                }

                foreach (var reverb in reverbs)
                {
                    reverb.UpdateTransition(n);
                }

                if (debug_transitions)
                {
                    Camera.main.backgroundColor = Color.Lerp(Color.green, Color.black, n);
                }
            }
            else
            {
                // Background sounds and reverbs are gathered again every frame, then finished, and
                // clearing transition stops further updates.
                foreach (var ambient in ambients)
                {
                    ambient.EndTransition();
                }

                foreach (var reverb in reverbs)
                {
                    reverb.EndTransition();
                }

                transition = null;

                if (debug_transitions)
                {
                    Camera.main.backgroundColor = Color.black;
                }
            }
        }
    }
}
