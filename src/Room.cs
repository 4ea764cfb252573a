/*
 * Collects landmarks from the direct children of its transform, in hierarchy order, and holds the
 * room's movement sound; deeper descendants are not searched.
 */
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour {
	
	public AudioSource movement_sound;
	public Color color;

	public List<Landmark> GetLandmarks() {
		List<Landmark> landmarks = new List<Landmark>();
		for(int i = 0; i < transform.childCount; i++) {
			Landmark landmark = transform.GetChild(i).GetComponent<Landmark>();
			if(landmark)
				landmarks.Add(landmark);
		}
		return landmarks;
	}

	/// <summary>
	/// Returns null when no child has a Landmark; Player treats that as a missing starting
	/// landmark.
	/// </summary>
	public Landmark GetFirstLandmark() {
		for(int i = 0; i < transform.childCount; i++) {
			Landmark landmark = transform.GetChild(i).GetComponent<Landmark>();
			if(landmark)
				return landmark;
		}
		return null;
	}

}
