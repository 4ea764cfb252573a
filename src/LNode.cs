using System.Collections.Generic;
using UnityEngine;

public class LNode : MonoBehaviour
{
    public LPresentType present_type;
    public string display_txt;
    public string desc;
    public float desc_delay_s;
    public LSFX focus_sfx;
    public LAct act;
    public LAct grab_act;

    public Dictionary<string, bool> state = new Dictionary<string, bool>();
    public Dictionary<string, string> string_state = new Dictionary<string, string>();

    public bool pending_destroy; // if true, delete this node upon focusing something else (used by placeholder node mechanic)

    public static LNode Placeholder() // creates a node that deletes itself when focusing another node
    {
        var node = new GameObject("*placeholder*").AddComponent<LNode>();
        node.pending_destroy = true;
        return node;
    }

    public LRoom GetRoom()
    {
        if (transform.parent)
            return transform.parent.GetComponent<LRoom>();
        else
            return null;
    }

    public bool GetTag(string tag)
    {
        bool b;
        return state.TryGetValue(tag, out b) && b;
    }

    public string GetTagStr(string tag)
    {
        string str;
        return string_state.TryGetValue(tag, out str) ? str : null;
    }
}
