/*
 * Voiced point of interest in a room: Start resolves a voice clip for its text and for each
 * description line, and arriving plays focus sounds, the occasional one only when
 * focus_room_visit_number differs from the player's current room visit.
 */
using UnityEngine;

public class Landmark : MonoBehaviour {
	public AudioSource focus_sound;
	public AudioSource interact_sound;
	public AudioSource occasional_focus_sound;
	public string text;
	public string[] desc = new string[0];
	public bool ephemeral;
	public bool present_desc_on_first_visit;
	public bool shuffle;
	public bool right_only;
	public float vo_delay;
	public bool prevent_action_during_first_vo;

	public AudioClip text_vo;
	public AudioClip[] desc_vo;
	/// <summary>
	/// Zero until the first focus; OnFocus stores the room visit so a repeat focus within one visit
	/// is detected.
	/// </summary>
	public int focus_room_visit_number;

	public void Start() {
		VOManager vo = FindObjectOfType<VOManager>();
		text_vo = vo.GetClip(text);
		desc_vo = new AudioClip[desc.Length];
		for(int i = 0; i < desc.Length; i++)
			desc_vo[i] = vo.GetClip(desc[i]);
	}

	public Room GetRoom() {
		if(!transform.parent)
			return null;
		return transform.parent.GetComponent<Room>();
	}

	public void PlayFocusSound(Player player) {
		if(focus_sound)
			focus_sound.Play();

		if(occasional_focus_sound && player.room_visit_number != focus_room_visit_number)
			occasional_focus_sound.Play();
	}

	public void OnFocus(Player player) {
		focus_room_visit_number = player.room_visit_number;
	}
}
