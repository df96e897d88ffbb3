/*
 * Timer entry holding a type, name, remaining duration, completion callback and UI data; instances
 * sort by remaining duration.
 */
using System;
using UnityEngine;

public class TimerObject : IComparable<TimerObject>
{
    public TimerObjectType type;
    public string id;
    public string name;
    public float duration;
    public Action OnCompleted;
    public GameObject uiObject;
    public Sprite icon;
    public readonly float originalDuration;
    public object data;

    public TimerObject(TimerObjectType type, string name, float duration, Sprite icon, Action completed)
    {
        this.type = type;
        this.name = name;
        // Appends a random whole number from 0 to 100 to the name, so timers with the same name
        // can end up with the same id.
        id = name + (int)(UnityEngine.Random.value * 100f);
        this.duration = duration;
        // Being readonly, originalDuration keeps the constructor value even if duration changes.
        originalDuration = duration;
        OnCompleted = completed;
        this.icon = icon;
        Debug.Log($"Created Timer {id}. duration: {this.duration}s");
    }

    public override string ToString()
    {
        return $"{name} - {duration:0}s";
    }

    // Timers are ordered by their remaining duration
    public int CompareTo(TimerObject other)
    {
        // Gives ascending order, so a timer with 3 s left sorts before one with 5 s.
        if (duration > other.duration)
        {
            return 1;
        }
        if (duration < other.duration)
        {
            return -1;
        }
        return 0;
    }
}
