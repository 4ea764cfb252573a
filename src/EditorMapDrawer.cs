/*
 * Draws editor gizmos for the rooms under this object. It draws a white line between each pair of
 * rooms where either room has a connection into the other, then a sphere in each room's color,
 * then a small red sphere for each landmark inside every room.
 */
using UnityEngine;

public class EditorMapDrawer : MonoBehaviour
{
    public Landmark edit_landmark;

    void OnDrawGizmos()
    {
        Room[] all_rooms = transform.GetComponentsInChildren<Room>();
        // Each unordered pair is visited once because j starts at i+1, and a connection in either
        // direction counts, so a two-way link still draws one line.
        for (int i = 0; i < all_rooms.Length; i++)
            for (int j = i+1; j < all_rooms.Length; j++)
                if (get_connection(all_rooms[i], all_rooms[j]) || get_connection(all_rooms[j], all_rooms[i]))
                    draw_connection(all_rooms[i], all_rooms[j]);

        for (int i = 0; i < all_rooms.Length; i++)
            draw_room(all_rooms[i]);

        for (int i = 0; i < all_rooms.Length; i++)
        {
            Landmark[] all_landmarks = all_rooms[i].GetComponentsInChildren<Landmark>();
            for (int j = 0; j < all_landmarks.Length; j++)
                draw_landmark(all_landmarks[j]);
        }
    }

    /// <summary>
    /// Returns the first Connection under rm1 whose other landmark belongs to rm2, or null when
    /// none does.
    /// </summary>
    Connection get_connection(Room rm1, Room rm2)
    {
        Connection[] all_connections = rm1.GetComponentsInChildren<Connection>();
        for (int i = 0; i < all_connections.Length; i++)
        {
            if (all_connections[i].GetOtherLandmark() && all_connections[i].GetOtherLandmark().GetRoom() == rm2)
            {
                return all_connections[i];
            }
        }
        return null;
    }

    void draw_room(Room room)
    {
        Gizmos.color = room.color;
        Gizmos.DrawSphere(room.transform.position, 0.6f);
    }

    void draw_landmark(Landmark landmark)
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(landmark.transform.position, 0.15f);
    }

    void draw_connection(Room rm1, Room rm2)
    {
        Gizmos.color = Color.white;
        Gizmos.DrawLine(rm1.transform.position, rm2.transform.position);
    }

    void OnGUI()
    {
    }
}
