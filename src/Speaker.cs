/*
 * Plays the voice-over and subtitles that follow the Player's current landmark and description
 * index. Each frame it polls the Player, and any change picks a target clip and a start time. The
 * clip starts once the audio source is idle or faded out and the start time has come. Player sets
 * fadeout to cut speech short.
 */
using UnityEngine;
using UnityEngine.UI;



public class Speaker : MonoBehaviour {
	
	public bool show_debug_text;
	public bool show_subtitles;
	public AudioSource audio_source;
	public Text text;
	public Text debug_text;
	Player player;
	Landmark landmark;
	public int desc_index = -1;
	int desc_repeat_id;


	float target_vo_start_time;
	AudioClip target_vo_clip;
	string target_vo_text;
	public Landmark target_landmark;

	public bool fadeout;
	
	void Awake() {
		player = FindObjectOfType<Player>();
		audio_source = GetComponent<AudioSource>();
	}
	
	void Update() {
		
		if(landmark != player.player_landmark || desc_index != player.desc_index) {
			bool new_landmark = landmark != player.player_landmark;
			landmark = player.player_landmark;
			desc_index = player.desc_index;
			
			// -1 selects the landmark's own text and 0 and up select a description line; other
			// values such as -2 leave the previous target unchanged.
			if(desc_index == -1) {
				
				if(landmark.text != "") {
					target_vo_clip = landmark.text_vo;
					target_vo_text = landmark.text;
					// Starts after a 0.1 s lead, plus vo_delay only when the landmark itself
					// changed; for example a vo_delay of 0.5 starts the clip 0.6 s later.
					target_vo_start_time = Time.time + 0.1f + (new_landmark ? landmark.vo_delay : 0f);
					target_landmark = landmark;
				}
			} else if(desc_index >= 0 && desc_index < landmark.desc_vo.Length) {
				target_vo_clip = landmark.desc_vo[desc_index];
				target_vo_text = landmark.desc[desc_index];
				target_vo_start_time = Time.time + 0.1f + (new_landmark ? landmark.vo_delay : 0f);
				target_landmark = landmark;
			}
		}
		
		if(fadeout) {
			// At 20 volume units per second, a clip at full volume fades out in about 0.05 s.
			audio_source.volume -= Time.deltaTime * 20;
			if(audio_source.volume <= 0) {
				audio_source.Stop();
				fadeout = false;
			}

		}
		
		
		if(landmark) {
			//if description index changed reset audio source
			if(audio_source.clip != target_vo_clip || desc_repeat_id != player.desc_repeat_id) {
				if(!audio_source.isPlaying || audio_source.volume <= 0) {
					
					if(Time.time >= target_vo_start_time) {
						audio_source.clip = target_vo_clip;
						audio_source.volume = 1;
						audio_source.Play();
						desc_repeat_id = player.desc_repeat_id;
						if(show_subtitles)
							text.text = target_vo_text;
					}
				}
			}
			
			if(show_subtitles && !audio_source.isPlaying && text.text != "") {
				text.text = "";
			}
			
			if(show_debug_text)
				debug_text.text = landmark.GetRoom().name + ", " + landmark.name;
			
		}
		
	}
	
	void DebugTouchInput() {
		TouchGesture gesture = FindObjectOfType<TouchGesture>();
		if(gesture) {
			Vector2 dir1 = gesture.end_position - gesture.start_position;
			float angle1 = Mathf.Atan2(dir1.y, dir1.x) * Mathf.Rad2Deg;
			
			Vector2 dir2 = Vector2.right;
			float angle2 = Mathf.Atan2(dir2.y, dir2.x) * Mathf.Rad2Deg;
			
			float angle = Mathf.DeltaAngle(angle1, angle2);
			
			text.text = "sp: " + gesture.start_position +
				"\nep: " + gesture.end_position +
				"\net: " + gesture.end_time +
				"\nd: " + dir1.magnitude +
				"\nsa: " + angle1 +
				"\nta: " + angle2 +
				"\na: " + angle +
				"\nright: " + gesture.SwipeRight(false);
		}
	}
	
}
