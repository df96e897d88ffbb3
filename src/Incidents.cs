/*
 * Root JSON container holding the incident and event card arrays.
 */
using UnityEngine;
using System;

[Serializable]
public class Incidents
{
    public Incident[] incidents;
    public Event[] events;
}
