/*
 * Event card that adds stat effects and an email id.
 */
using UnityEngine;
using System;

[Serializable]
public class Event : EventCard
{
    public StatEffect[] effects;
    public string emailId;
}
