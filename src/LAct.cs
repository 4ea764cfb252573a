/*
 * Holds the data for one act: how its description is presented, its sound, its audio transition,
 * and the callback that changes the world.
 */
using System;
using UnityEngine;

public class LAct : MonoBehaviour
{
    public LPresentType present_type;
    public string act_name;
    public string desc;

    public LSFX sfx;
    public LTransition transition;
    
    public bool event_wait_for_speaker;
    public bool event_interupt_audio_transition;

    public Action<LNode> action;
}
