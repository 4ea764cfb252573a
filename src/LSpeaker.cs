using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

public class LSpeaker : MonoBehaviour
{
	// user toggles
	public bool debug_text_enabled = false;
	public bool subtitles_enabled = false;
	public bool vo_enabled = true;

	// external references
	public VOManager vo_manager;
	public AudioSource audio_source;
	public Text text;
	public Text debug_text;
	LPlayer player;

	// speak queue logic
	public Queue<LQueuedSpeech> speakq = new Queue<LQueuedSpeech>();
	public float speech_spacing_s = 1.0f;
	public float last_queue_time_s = float.MinValue;
	public LQueuedSpeech speech;
	float speech_start_time_s;
	float speech_stop_time_s;
	float speech_wait_end_time_s;
	public float min_speech_s = 1.0f;
	public float interupt_delay_s = 1.0f;
	Dictionary<int, bool> spoken = new Dictionary<int, bool>(); // record of text already spoken: hash code -> true (hash codes can be negative or zero)
	bool is_display_text;
	float display_text_fade_start_time_s = -1f, display_text_fade_duration_s = -1f;

	// audio mixer
	public AudioMixerSnapshot mixer_snapshot_idle;
	public AudioMixerSnapshot mixer_snapshot_speech;


	public bool IsDoneSpeaking()
	{
		if(speakq.Count > 0) return false;
		return !audio_source.isPlaying;
	}
	public bool IsNearlyDoneSpeaking()
	{
		if(speakq.Count > 0) return false;
		if(!audio_source.isPlaying) return true;
		return audio_source.clip.length - audio_source.time < 1f;
	}

	public bool HasSpoken(string text)
	{
		bool found;
		return vo_manager && text != null && spoken.TryGetValue(vo_manager.GetHash(text), out found) && found;
	}

	public bool IsSpeakingText(string text)
	{
		return audio_source.isPlaying && speech.text == text;
	}

	public bool IsStopSpeakingQueued()
	{
		if(speakq.Count > 0)
		{
			LQueuedSpeech speak = speakq.Peek();
			if(speak.text == null && speak.interupt)
				return true;
		}
		return false;
	}

	public bool CheckSpeakReasons(string reason)
	{
		if(speech.reason == reason)
			return true;
		foreach(LQueuedSpeech speak in speakq)
		{
			if(speak.reason == reason)
				return true;
		}
		return false;
	}

	void Awake()
	{
		vo_manager = FindObjectOfType<VOManager>();
		audio_source = GetComponent<AudioSource>();
		player = FindObjectOfType<LPlayer>();
		speech = new LQueuedSpeech();
		if(!debug_text_enabled)
			debug_text.enabled = false;
	}

	void Update()
	{
		ProcessQueue();
		UpdateSubtitleEnd();
		UpdateDisplayTextFade();
		UpdateMixer();
		UpdateDebugText();
	}

	void ProcessQueue()
	{
		// Keep track of stop time or set stop time to now when audio_source is playing.
		// This assumes Update() is called somewhat at least twice per speach duration (always) but maybe that's okay.
		if(audio_source.isPlaying)
			speech_stop_time_s = Time.time;

		if(speakq.Count > 0)
		{
			LQueuedSpeech speak = speakq.Peek();

			// wait conditions:
			bool proceed = true;
			if(vo_enabled)
			{
				// already speaking
				if(audio_source.isPlaying)
				{
					// speak can interrupt the source
					if(speak.interupt)
					{
						// but give the current speech a minimum duration of min_speech_s
						float interupt_time_s = Mathf.Max(speech_start_time_s + min_speech_s, speak.queued_time_s + interupt_delay_s);
						if(Time.time < interupt_time_s)
							proceed = false;
						else
							audio_source.Stop();
					}
					// leave current speech playing
					else
						proceed = false;
				}

				// wait for sound effect or condition
				if(speak.text != null) // don't wait for end of speaking when just stopping speaking
				{
					if(speak.wait_sfx && speak.wait_sfx.isPlaying)
					{
						proceed = false;
						speech_wait_end_time_s = Time.time;
					}
					else if(speak.wait_func != null && speak.wait_func())
					{
						proceed = false;
						speech_wait_end_time_s = Time.time;
					}

					// respect spacing between speach, unless no longer waiting to speak
					else if(!audio_source.isPlaying)
					{
						float halt_end_time_s = Mathf.Max(speech_stop_time_s + speech_spacing_s, speech_wait_end_time_s, speak.queued_time_s) + speak.delay_s;
						if(Time.time < halt_end_time_s)
							proceed = false;
					}
				}
			}

			// respect minimum spacing between non-interrupting speaks
			else if(!speak.interupt && Time.time - speech_start_time_s < 1f) // 1 second gap for all text
				proceed = false;

			if(proceed)
			{
				// play sound
				if(vo_enabled)
				{
					audio_source.clip = speak.clip;
					if(audio_source.clip)
					{
						audio_source.volume = 1f; // restore volume from last play
						audio_source.Play();
					}
				}

				// control text as appropriate
				speech_start_time_s = Time.time;
				speech = speakq.Dequeue();
				if(subtitles_enabled || !vo_enabled)
				{
					if(!is_display_text)
						text.text = speech.text;
				}
			}
		}
	}

	void UpdateSubtitleEnd()
	{
		if(subtitles_enabled && vo_enabled && text.text != "" && !audio_source.isPlaying && !is_display_text)
			text.text = "";
	}

	void UpdateDisplayTextFade()
	{
		if(display_text_fade_start_time_s >= 0f)
		{
			float p = Mathf.Min(1f, (display_text_fade_duration_s > 0f)?(Time.time - display_text_fade_start_time_s) / display_text_fade_duration_s : 1f);
			text.color = Color.Lerp(Color.white, Color.clear, p);
			if(p >= 1)
			{
				display_text_fade_start_time_s = -1f;
				text.text = "";
				text.color = Color.white;
				is_display_text = false;
			}
		}
	}

	void UpdateMixer()
	{
		// transition to the matching mixer snapshot
		if(audio_source.isPlaying)
			mixer_snapshot_speech.TransitionTo(.05f);
		else
			mixer_snapshot_idle.TransitionTo(.20f);
	}

	///
	/// Interface
	///
	/// Most methods like Speak don't take effect until the following Update(), but are immediate from the caller's perspective.
	///

	// Speak(text): controls subtitles, subtitle/voice accompaniment
	// Speak(): stops the current subtitle and voice if any
	// Speak(... , reason, ...)  Attach an arbitrary reason to the Speak command, which can be queried by CheckSpeakReasons(). LSpeaker itself does not examine the reason, only facilitates reason attachment and querying on queued speech.
	// Speak(... , interupt=false)  If interupt=false, and speaking is ongoing, the command is queued, else the queue is cleared and the current speech is interrupted.
	// Speak(... , delay=1)  Wait the specified delay in addition to the other voicing spacing delays.
	// Speak(...n, wait_sfx) or Speak(...n, wait_func)  Wait until wait_sfx is no longer playing and wait_func() returns false before speaking this clip.  This is not exactly scheduled and may deviate by seconds, usually to the later end.
	//
	// Good practice is to make all speaking come from this call.  Avoid other callers of audio_source and text.

	// Show large text in place of subtitles until it is cleared with empty text or faded out.
	public void Display(string text)
	{
		// ignore until fade is complete
		if(display_text_fade_start_time_s >= 0f)
			return;

		// always null empty text
		if(text != null && text.Trim().Length == 0)
			text = null;

		// run or skip
		bool want_display_text = text != null;
		if(want_display_text || is_display_text)
			this.text.text = text;

		// record for next call
		is_display_text = want_display_text;
	}

	// Fade out for display text
	public void FadeDisplayText(float duration_s)
	{
		display_text_fade_start_time_s = Time.time;
		display_text_fade_duration_s = duration_s;
	}

	public void Speak(string text, string reason=null, bool interupt=true, float delay_s=0f, AudioSource wait_sfx=null, Func<bool> wait_func=null)
	{
		if(vo_manager == null)
			return;

		// blank text is converted to null, which stops speaking and clears the subtitle
		if(text != null && text.Trim().Length == 0)
			text = null;

		// clear speakq for interrupting speak
		if(interupt)
			speakq.Clear();

		// Queue speech
		LQueuedSpeech queue_speech = new LQueuedSpeech();
		queue_speech.text = text;
		queue_speech.reason = reason;
		queue_speech.interupt = interupt;
		queue_speech.wait_sfx = wait_sfx;
		queue_speech.wait_func = wait_func;
		queue_speech.clip = (vo_enabled && text != null)?(vo_manager.GetClip(text)):null;
		queue_speech.queued_time_s = Time.time;
		queue_speech.delay_s = delay_s;
		last_queue_time_s = queue_speech.queued_time_s;
		speakq.Enqueue(queue_speech);

		// record the spoken text by its hash
		if(text != null)
			spoken[vo_manager.GetHash(text)] = true;
	}

	// Provide to debug touch inputs on platforms that supply them
	void DebugTouchInput()
	{
		TouchGesture touchGesture = FindObjectOfType<TouchGesture>();
		if(touchGesture)
		{
			float a0 = Mathf.Atan2(touchGesture.end_position.y - touchGesture.start_position.y, touchGesture.end_position.x - touchGesture.start_position.x) * Mathf.Rad2Deg;
			float a1 = Mathf.Atan2(Vector2.right.y, Vector2.right.x) * Mathf.Rad2Deg;

			float da = Mathf.DeltaAngle(a0, a1);
			debug_text.text = ""
			+"\ntouchCount: "+Input.touchCount
			+"\nradius: "+(Input.touchCount > 0 ? Input.GetTouch(0).radius : -1)
			+"\nradiusVariance: "+(Input.touchCount > 0 ? Input.GetTouch(0).radiusVariance : -1)
			+"\nmaximumPossiblePressure: "+(Input.touchCount > 0 ? Input.GetTouch(0).maximumPossiblePressure : -1)
			+"\npressure: "+(Input.touchCount > 0 ? Input.GetTouch(0).pressure : -1)
			+"\naltitudeAngle: "+(Input.touchCount > 0 ? Input.GetTouch(0).altitudeAngle : -1)
			+"\nazimuthAngle: "+(Input.touchCount > 0 ? Input.GetTouch(0).azimuthAngle : -1)
			;
		}
	}

	void UpdateDebugText()
	{
		if(debug_text_enabled)
		{
			debug_text.text = ""
				+"room: "+Tools.ColorRichTxt(player.room ? player.room.name : "none", Color.cyan)
				+"\nroom act: "+Tools.ColorRichTxt((player.room && player.room.act_down) ? player.room.act_down.act_name : "none", Color.cyan)
				+"\nnode: "+Tools.ColorRichTxt(player.node ? player.node.name : "none", Color.cyan)
				+"\nnode act: "+Tools.ColorRichTxt((player.node && player.node.act) ? player.node.act.act_name : "none", Color.cyan)
				+"\nnode grab act: "+Tools.ColorRichTxt((player.node && player.node.grab_act) ? player.node.grab_act.act_name : "none", Color.cyan)
				+"\nheld: "+Tools.ColorRichTxt(player.held ? player.held.name : "none", Color.cyan)
				+"\nheld act: "+Tools.ColorRichTxt((player.held && player.held.act) ? player.held.act.act_name : "none", Color.cyan)
				+"\nheld grab act: "+Tools.ColorRichTxt((player.held && player.held.grab_act) ? player.held.grab_act.act_name : "none", Color.cyan)
				;
		}
	}
}

// A text, voice and reason of a Speak() command to be played
public class LQueuedSpeech
{
	public string text;
	public string reason;
	public bool interupt;
	public AudioClip clip;
	public AudioSource wait_sfx;
	public Func<bool> wait_func;
	public float queued_time_s;
	public float delay_s;
}
