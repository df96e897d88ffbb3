/*
 * Card prerequisite; JsonUtility fills typeString, while serialization skips type and fired.
 */
using System;
using UnityEngine;

[Serializable]
public class IncidentPrereq
{
    public string trigger_id;
    public string typeString;
    [NonSerialized]
    public PrereqType type;
    public float seconds;
    public float probability;

    [NonSerialized]
    internal bool fired = false;
}
