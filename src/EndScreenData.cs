/*
 * Title and text for the phase-one end popup, parsed from JSON.
 */
using System;
using UnityEngine;

[Serializable]
class EndScreenData
{
    public string title;

    public string text;
}
