using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {
	public string rooms_path = "Rooms";
	public string starting_room_name;
	public bool simplified_desc_behaviour;
	public  Color color;

	public Landmark player_landmark;
	public int desc_index = -1;
	public int desc_repeat_id;
	public float player_landmark_timestamp;

	List<Landmark> landmark_deck;

	//previous input phase, used to track whether input changed
	bool prev_input_left;
	bool prev_input_right;
	bool prev_input_interact;

	float move_start_time;
	float move_end_time;

	int prev_move_dir;
	
	

	public int room_visit_number;
	public bool player_landmark_first_visit;
	public bool player_landmark_first_visit_in_room;

	public bool player_landmark_first_vo;

	bool present_desc;
	public bool is_room_transitioning;

	bool logged_vo = false;

	VOManager vo;
	Speaker speaker;

	public AudioSource origin_return_sound;
	public AudioSource desc_end_sound;

	/// <summary>
	/// Clips are loaded here because Landmark.Start fetches them with GetClip, and every Awake runs
	/// before any Start.
	/// </summary>
	void Awake() {
		vo = FindObjectOfType<VOManager>();
		vo.LoadClips();

		speaker = FindObjectOfType<Speaker>();
	}

	void Start() {
		Room[] rooms = CreateRooms();
		if(rooms.Length == 0) {
			return;
		}

		SetStartingLandmark(rooms);
	}

	void Update() {
		if(!player_landmark)
			return;

		if(!player_landmark.GetRoom())
			return;

		int deck_index = landmark_deck.IndexOf(player_landmark);
		

		//don't allow movement if VO is playing of player was transitioning
		bool landmark_interaction_vo = player_landmark.prevent_action_during_first_vo && player_landmark_first_vo && speaker.audio_source.isPlaying;
		bool allow_interaction = !is_room_transitioning && !landmark_interaction_vo;



		//detect movement direction if player input changed from last
		//frame
		TouchGesture gesture = GetComponent<TouchGesture>();

		bool input_left = gesture.SwipeRight() || Input.GetKeyDown(KeyCode.LeftArrow);
		bool input_right = gesture.SwipeLeft() || Input.GetKeyDown(KeyCode.RightArrow);
		bool input_interact = gesture.SwipeUp() || Input.GetKeyDown(KeyCode.UpArrow);

		bool desc_input = Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.DownArrow) ||Input.GetKeyDown(KeyCode.RightShift) || gesture.Tap();

		// Only a new press counts. If left and right arrive together, left wins.
		int input_dir = input_left && !prev_input_left ? -1 : input_right && !prev_input_right ? 1 : 0;

		// On right_only landmarks any lateral or description input becomes a step to the right.
		if(player_landmark.right_only && (input_dir != 0 || desc_input)) {
			input_dir = 1;
			desc_input = false;
		}

		//LANDMARK INTERACTION LOGIC
		if(allow_interaction) {
		
			//tap input
			if(desc_input) {
				// Tapping while this landmark's VO plays fades it out. Otherwise it restarts at
				// the first description, or the text when there are none. Bumping desc_repeat_id
				// makes Speaker replay even when desc_index is unchanged.
				if(simplified_desc_behaviour) {
					if(speaker.audio_source.isPlaying && speaker.target_landmark == player_landmark && speaker.desc_index != -3)
						speaker.fadeout = true;
					else {
						speaker.audio_source.Stop();
						desc_index = player_landmark.desc.Length > 0 ? 0 : -1;
						desc_repeat_id++;
						player_landmark_first_vo = false;
					}
					present_desc = false;

				} else {
					// Cycles text (-1), each description, then silence (-2). With two descs: -2 →
					// -1 → 0 → 1 → -2. An empty text skips straight to 0.
					desc_index = desc_index == player_landmark.desc.Length-1 ? -2 : desc_index+1;
					if(desc_index == -1 && player_landmark.text == "" && player_landmark.desc.Length > 0)
						desc_index = 0;
					
					if(desc_index == -2) {
						present_desc = false;
						desc_end_sound.PlayOneShot(desc_end_sound.clip);
					}
				}
			//lateral input
			} else if(input_dir != 0 && (desc_index >= 0 || present_desc) && desc_index + 1 < player_landmark.desc.Length) {
				desc_index++;
			} else if(input_dir != 0) {
		
				//move to prev/next landmark
				//on the same side
				if(landmark_deck.Count == 1) {
				
					//follow one direction only, no swaping sides,
					//but do it from a connection 
					if(FollowConnection(player_landmark.GetComponent<Connection>())) {
						// The coroutine runs up to its first yield immediately. For a same-room
						// connection player_landmark has already changed here.
						deck_index = landmark_deck.IndexOf(player_landmark);
						prev_move_dir = 0;
					}
				
				} else {

					// Deck index 0 is the origin. With 4 landmarks, stepping right from index 3
					// wraps to 0 and plays the return sound.
					if(Tools.Mod(deck_index + input_dir, landmark_deck.Count) == 0)
						origin_return_sound.PlayOneShot(origin_return_sound.clip);
				
					deck_index = Tools.Mod(deck_index + input_dir, landmark_deck.Count);
					SetLandmark(landmark_deck[deck_index], false);
					prev_move_dir = input_dir;
				}
			
			} else if(input_interact && !prev_input_interact) {
		
				if(player_landmark.interact_sound)
					player_landmark.interact_sound.Play();
			
				//check if there's a landmark in this direction
				//that has a connection. Now technically it doesn't
				//need it. But we'll keep the limitation for now
				if(FollowConnection(player_landmark.GetComponent<Connection>())) {
					deck_index = landmark_deck.IndexOf(player_landmark);
					prev_move_dir = 0;
				}
			
			}
		}

		//mark the current input as just pressed or released
		//for next frame's comparison
		prev_input_left = input_left;
		prev_input_right = input_right;
		prev_input_interact = input_interact;
	
		UpdateMoveSound();
	
	}

	//rooms_path are relative to the "Resources" folder
	//the entire prefab should contain the landmarks as children
	//with the AudioSource and Landmark component,
	//both Connection and Room components should be there too
	Room[] CreateRooms() {

		// The last loaded object is taken as the rooms prefab. If it isn't a GameObject, no rooms
		// are created.
		UnityEngine.Object[] rooms_and_all_dependencies_list = Resources.LoadAll(rooms_path);
		GameObject rooms_prefab = rooms_and_all_dependencies_list.Length > 0 ? rooms_and_all_dependencies_list[rooms_and_all_dependencies_list.Length-1] as GameObject : null;

		if(!rooms_prefab) {
			Debug.LogWarning("Missing rooms prefab.");
			return new Room[0];
		}

		GameObject instanced_room = Instantiate(rooms_prefab);
		instanced_room.name = "Rooms";


		Room[] rooms = FindObjectsOfType<Room>();

		//turn off room sounds since they're on by default
		foreach(Room room in rooms) {
			AudioMod room_audio_mod = room.GetComponent<AudioMod>();
			// Every room starts silent. SetLandmark raises only the room being entered.
			if(room_audio_mod)
				room_audio_mod.volume = 0;
		}

		return rooms;
	}

	Room FindRoom(Room[] rooms, string name) {
		foreach(Room room in rooms) {
			if(room.name == name)
				return room;
		}
		return null;
	}

	bool SetStartingLandmark(Room[] rooms) {
		
		Room starting_room = FindRoom(rooms, starting_room_name);
		if(!starting_room) {
			Debug.LogWarning("Missing starting room.");
			return false;
		}

		Landmark starting_landmark = starting_room.GetFirstLandmark();
		if(!starting_landmark) {
			Debug.LogWarning("Starting room missing landmark.");
			return false;
		}

		SetLandmark(starting_landmark, false);
		return true;
	}




	void SetLandmark(Landmark new_landmark, bool enable_movement_sound = true, bool enable_focus_sound = true) {

		//save previous values for computations
		Room prev_room = player_landmark ? player_landmark.GetRoom() : null;
		Landmark prev_landmark = player_landmark;
	
	
		//update values
		player_landmark = new_landmark;
		player_landmark_timestamp = Time.time;
		transform.position = player_landmark.transform.position + Vector3.up*0.1f;
	
	
		//update landmark deck
		Room new_room = player_landmark.GetRoom();
		// Entering a new room bumps the visit number, so its landmarks count as first-in-room
		// again. It also rebuilds the deck and switches ambience instantly, which also finalizes a
		// crossfade.
		if(new_room != prev_room) {
		
			room_visit_number++;
		
			InitLandmarkDeck(new_room);
		
			if(prev_room) {
				AudioMod prev_room_audio_mod = prev_room.GetComponent<AudioMod>();
				if(prev_room_audio_mod)
					prev_room_audio_mod.volume = 0;
			}
			
			AudioMod new_room_audio_mod = new_room.GetComponent<AudioMod>();
			if(new_room_audio_mod)
				new_room_audio_mod.volume = 1;
			
		} else if(prev_landmark.ephemeral)
			landmark_deck.Remove(prev_landmark);
		
		// 0 means never focused, since room_visit_number is at least 1 by now. These must be read
		// before OnFocus overwrites it below.
		player_landmark_first_visit = player_landmark.focus_room_visit_number == 0;
		player_landmark_first_visit_in_room = player_landmark.focus_room_visit_number != room_visit_number;
		player_landmark_first_vo = player_landmark_first_visit;
		
		present_desc = player_landmark_first_visit && player_landmark.present_desc_on_first_visit;

		// the 'Path' check is an ugly hack.
		// I was in a rush and decided to write it like that.
		// this script could be tidier.
		bool description_first = player_landmark.name.Contains("Path");
		bool text_first = (player_landmark_first_visit && !description_first);
	
		//reset desc index
		desc_index = present_desc && player_landmark.desc.Length > 0 ? 0 : text_first ? -1 : -2;
	
		//when I add a new landmark fade out all audio
		//to avoid overlap when it plays
		if(present_desc) speaker.fadeout = true;
		
		//if we're not in a movement animation at the moment start one
		//if the current one in progress has ended
		if(enable_movement_sound) {
			// The window start resets only if the previous window ended, so quick consecutive
			// moves extend one fade instead of restarting it.
			if(Time.time > move_end_time)
				move_start_time = Time.time;
		
			move_end_time = Time.time + UnityEngine.Random.Range(2f, 2.5f);
		}
		
		//playfocus sound on focus
		if(enable_focus_sound && player_landmark.focus_sound)
			player_landmark.PlayFocusSound(this);

		player_landmark.OnFocus(this);
	
	}
	
	
	
	/// <summary>
	/// Unshuffled landmarks keep child order. Shuffled ones go to random slots, but never after the
	/// last entry, since the int Range upper bound is exclusive.
	/// </summary>
	void InitLandmarkDeck(Room room) {
		List<Landmark> room_landmarks = room.GetLandmarks();
		
		//init new deck
		landmark_deck = new List<Landmark>(room_landmarks.Count);
	
		for(int i = 0; i < room_landmarks.Count; i++) {
			if(!room_landmarks[i].shuffle)
				landmark_deck.Add(room_landmarks[i]);
		}
		
		for(int i = 0; i < room_landmarks.Count; i++) {
			if(room_landmarks[i].shuffle) {
				int insert_index = UnityEngine.Random.Range(0, landmark_deck.Count);
				landmark_deck.Insert(insert_index, room_landmarks[i]);
			}
		}
	}
	
	
	
	bool FollowConnection(Connection connection) {
		if(!connection || !connection.GetOtherLandmark())
			return false;
		
		StartCoroutine(DoConnectionTransition(connection));
		return true;
	}
	
	
	void UpdateMoveSound() {
		Room room = player_landmark.GetRoom();
		if(!room || !room.movement_sound || !room.movement_sound.clip)
			return;
		
		//begin fade playing once while in the animation
		//window. room.movement_sound.time randomizes it a little
		AudioMod mod = room.movement_sound.GetComponent<AudioMod>();
		
		//if movement animation stopped
		if(Time.time > move_end_time) {
			//stop if it's playing
			if(room.movement_sound.isPlaying) {
				room.movement_sound.Stop();
				//if sound had mod set fully to ON;
				if(mod)
					mod.volume2 = 1;
			}
		//if movement animation is playing, play a snippet and
		//update volume if applicable
		} else {
			//this causes it to fade in and out according to animation progress
			float t = (Time.time - move_start_time) / (move_end_time - move_start_time);
			
			if(mod) {
				mod.volume2 = t < 0.3f ? t / 0.3f :
					          t >= 0.7f? (t-1f) / (-0.3f) :
					          1f;
			}
				
			if(!room.movement_sound.isPlaying) {
				room.movement_sound.Play();
				room.movement_sound.time = UnityEngine.Random.Range(0.0f, room.movement_sound.clip.length);
			}
		}
	}
	
	IEnumerator DoConnectionTransition(Connection connection) {
		
		// Blocks all input in Update until the new landmark is set.
		is_room_transitioning = true;
		Room prev_room = player_landmark.GetRoom();
		Room next_room = connection.GetOtherLandmark().GetRoom();
		
		
		if(prev_room != next_room) {
			
	
			//get all room sources and sync looping clips
			AudioSource[] from_sources = prev_room.GetComponentsInChildren<AudioSource>();
			AudioSource[] to_sources = next_room.GetComponentsInChildren<AudioSource>();
			
			// Looping clips shared by both rooms continue from the same position, so they don't
			// jump during the crossfade.
			for(int i = 0; i < from_sources.Length; i++) {
				if(from_sources[i].clip && from_sources[i].isPlaying && from_sources[i].loop) {
					for(int j = 0; j < to_sources.Length; j++) {
						if(from_sources[i].clip == to_sources[j].clip)
							to_sources[j].time = from_sources[i].time;
					}
				}
			}
			
			AudioClip interact_sound = player_landmark.interact_sound ? player_landmark.interact_sound.clip : null;
			
			float dur = connection.transition_duration;
			// Falls back to 0 when the landmark has no interact sound, making the transition
			// instant.
			if(connection.transition_duration_from_interact_sound)
				dur = interact_sound ? interact_sound.length : 0;
			
			AudioMod room1_mod = prev_room.GetComponent<AudioMod>();
			AudioMod room2_mod = next_room.GetComponent<AudioMod>();
			
			//use the animation curve for mods if we can
			if(room1_mod && room2_mod && connection.room_volume_curve != null) {
				// The curve is read over 0..1 when normalized, otherwise in seconds. Sqrt gives
				// both rooms about 0.71 at the midpoint of a linear curve.
				for(float t = 0; t < dur; t += Time.deltaTime) {
					
					float normalized_time = connection.transition_curve_is_normalized ? t / dur : t;
					
					float linear_fade = connection.room_volume_curve.Evaluate(normalized_time);
					
					//skewed to sqrt since it's better suited for auditive perception
					room2_mod.volume = Mathf.Sqrt(linear_fade);
					
					room1_mod.volume = Mathf.Sqrt(1 - linear_fade);
						
					yield return null;
				}
				
				// The loop exits before t reaches dur, so final volumes are set explicitly.
				room2_mod.volume = 1;
				room1_mod.volume = 0;
			//wait
			} else
				yield return new WaitForSeconds(dur);

		}
		
		//set new landmark
		//we allow this to play a sound if they're different landmarks
		SetLandmark(connection.GetOtherLandmark(), true);
		is_room_transitioning = false;
	}


	

	void OnDrawGizmos() {
		Gizmos.color = color;
		Gizmos.DrawSphere(transform.position, 0.2f);
	}

}
