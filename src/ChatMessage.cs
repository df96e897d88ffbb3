/*
 * Serializable data for one chat message; fields default to "null" strings, and MessageId is left
 * out of serialized data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;


[Serializable]
public class ChatMessage
{
    public string Sender = "null";
    public string Content = "null";
    public List<string> AddsFilter = new List<string>();
    public List<string> Filter = new List<string>();
    public bool IsAnswer = false;
    public string revealStorySolution = null;
    [NonSerialized]
    public int MessageId = 0;
    public int numberFilter;
}
