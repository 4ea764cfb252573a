/*
 * Links a room to another room, and gives that room's first landmark as the destination, or null
 * when no room is set.
 */
using UnityEngine;

public class Connection : MonoBehaviour
{
    public Room other_room;

    public AnimationCurve room_volume_curve;
    public bool transition_curve_is_normalized;

    public bool transition_duration_from_interact_sound = true;
    public float transition_duration = 1;

    public Landmark GetOtherLandmark()
    {
        if (!other_room) return null;
        return other_room.GetFirstLandmark();
    }
}
