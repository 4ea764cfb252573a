/*
 * A room in a nested room tree: the parent object's LRoom is its parent room, and its child
 * objects that carry an LNode are its nodes, in sibling order.
 */
using System.Collections.Generic;
using UnityEngine;

public class LRoom : MonoBehaviour
{
    public LAct act_down;
    public LAct act_up;

    public Dictionary<string, bool> state = new Dictionary<string, bool>();

    public LRoom GetParentRoom()
    {
        if (transform.parent)
            return transform.parent.GetComponent<LRoom>();
        else
            return null;
    }

    /// <summary>
    /// Skips children without an LNode; a room with no nodes gives an empty list, not null.
    /// </summary>
    public List<LNode> GetNodes()
    {
        List<LNode> nodes = new List<LNode>();

        for (int i = 0; i < transform.childCount; i++)
        {
            LNode node = transform.GetChild(i).GetComponent<LNode>();
            if (node)
                nodes.Add(node);
        }

        return nodes;
    }

    public LNode GetFirstNode()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            LNode node = transform.GetChild(i).GetComponent<LNode>();
            if (node)
                return node;
        }

        return null;
    }

    /// <summary>
    /// A tag missing from state reads as false, the same as one stored as false.
    /// </summary>
    public bool GetTag(string tag)
    {
        bool b;
        return state.TryGetValue(tag, out b) && b;
    }
}
