/*
 * Incident card adding reaction time, possible responses and a pending flag.
 */
using UnityEngine;
using System;

[Serializable]
public class Incident : EventCard
{
    public float reactionTime;
    public IncidentResponse[] responses;
    public bool noNewUsersWhilePending;
}
