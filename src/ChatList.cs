using System.Collections.Generic;
using UnityEngine;

using System;

/// <summary>
/// Root of the chat index, grouped by story node.
/// </summary>
[Serializable]
public class ChatList
{
    public StoryNodeChat[] ChatsPerNode;
}

[Serializable]
public class StoryNodeChat
{
    public string activeStoryNode;
    public ChatData[] activeChats;
}

[Serializable]
public class ChatData
{
    // Info on chat itself
    public string ContactName;
    public string ChatJSONPath;
    public string prereqSolution;

    /// <summary>
    /// Not serialized, so it is always false after loading.
    /// </summary>
    [NonSerialized]
    public bool unread = false;
}

/// <summary>
/// A conversation. Only Messages comes from JSON, and the progress fields start fresh on every
/// load.
/// </summary>
[Serializable]
public class Chat
{
    // Stats meta information
    [NonSerialized]
    public int currentMessageId = 0; // Wie weit ist der Chat umgebrochen
    [NonSerialized]
    public List<string> currentFilter = new List<string>(); // Which answeroptions are available
    [NonSerialized]
    public ChatMessage currentMessage = new ChatMessage();
    [NonSerialized]
    public List<ChatMessage> AlreadySent = new List<ChatMessage>(); // Halt Save Array

    // In the actual messages
    public List<ChatMessage> Messages = new List<ChatMessage>();
}
