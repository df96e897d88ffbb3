/*
 * Incident response option: time and money cost, score and consequence effects.
 */
using System;
using UnityEngine;

[Serializable]
public class IncidentResponse
{
    public string id;
    public string title;
    public string description;
    public float costTime;
    public int costMoney;
    public int score;
    public StatEffect[] consequences;
}
