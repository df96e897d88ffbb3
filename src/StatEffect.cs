using System;
using UnityEngine;

/// <summary>
/// When loaded from JSON, type must be set from typeString. The constructor sets type directly.
/// </summary>
[Serializable]
public class StatEffect
{
    [NonSerialized]
    public StatEffectType type;
    public string id;
    public string typeString;
    public string[] parameters;
    //corresponds to incident response time
    //or to icon timings
    public float timeUntilActive;
    //corresponds to incident further lasting
    public float duration;

    //only needed for icons
    public string title;
    /// <summary>
    /// Leaves id and typeString null, so Title depends on the title argument.
    /// </summary>
    public StatEffect(StatEffectType type, string title, float duration, float timeUntilActive, string[] parameters) {
        this.type = type;
        this.duration = duration;
        this.timeUntilActive = timeUntilActive;
        this.parameters = parameters;
        this.title = title;
    }

    /// <summary>
    /// Falls back to typeString when no title was given.
    /// </summary>
    public string Title { 
        get
        {
            if (title != null)
            {
                return title;
            } else
            {
                return typeString;
            }
        } 
    }
}
