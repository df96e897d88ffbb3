using System;
using UnityEngine;

/// <summary>
/// Shared fields of incidents and events. JsonUtility fills them through the [Serializable]
/// subclasses, which needs this base class to be [Serializable] as well.
/// </summary>
[Serializable]
public abstract class EventCard 
{
    public string id;
    public string title;
    public string description;
    public bool perpetual;

    public IncidentPrereq[] prereqs;
    /// <summary>
    /// Runtime-only flag kept out of the JSON, so every freshly loaded card starts as valid.
    /// </summary>
    [NonSerialized]
    internal bool valid = true;
}
