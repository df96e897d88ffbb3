using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Chat program. Which chats are shown depends on the story node and on solutions already in the
/// event history.
/// </summary>
public class ChatProgram : MonoBehaviour
{
    private ProgramSupervisor ProgramSupervisor;

    // Lists of channels in this chat
    public Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

    // Link to other Gameobjects
    public GameObject ButtonPrefab;
    public GameObject AnswerIndicator;
    public GameObject MessagePrefab;
    public GameObject ChatHeader;
    public GameObject ContactList;
    public GameObject Content;
    public ScrollRect ScrollRectInstance;
    public GameObject AnswerButton;
    public GameObject AnswerIndicatorArea;
    public GameObject AnswerIndicatorPrefab;
    public GameObject NextAnswer;
    public GameObject PreviousAnswer;
    public GameObject Box;
    public GameObject Text;
    public Sprite Textleft;
    public Sprite PictureAndi;
    public Sprite PictureNiklas;
    public Sprite PictureMartin;

    public Button lastClickd;

    // Links to other instances
    [SerializeField] private string chatListPath = "Chat/_chats";
    private Dictionary<string, Chat> activeChats = new Dictionary<string, Chat>();

    // Current situation
    private string currentContact = "";
    private Chat currentChat = new Chat();
    private int answerId;
    private List<ChatMessage> answerOptions = new List<ChatMessage>();
    private List<GameObject> answerIndicators;
    /// <summary>
    /// Non-zero numberFilter values already shown. Options carrying one of them are hidden.
    /// </summary>
    private HashSet<int> shownNumberFilters = new HashSet<int>();

    private int numUnreadChats = 0;
    [NonSerialized]
    public MessageIndicatorController UnreadMessagesController;

    private ChatList chatList;
    private StoryManager storyManager;

    // Start is called before the first frame update
    void Start()
    {
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Chat = this;
        storyManager = ProgramSupervisor.StoryManager;

        // Resources paths have no file extension.
        chatList = JsonUtility.FromJson<ChatList>(Resources.Load<TextAsset>(chatListPath).ToString());

        ShowActiveChats(storyManager.CurrentProblem.id);

        // Finally Setup OnClick-Events
        NextAnswer.GetComponent<Button>().onClick.AddListener(() =>
        {
            // answerId may go below zero or past the end. Every use wraps it with a double modulo.
            answerId++;
            ShowAnswers();
        });
        PreviousAnswer.GetComponent<Button>().onClick.AddListener(() =>
        {
            answerId--;
            ShowAnswers();
        });

        UnreadMessagesController.SetUnreadMessagesIndicator(numUnreadChats);

        //register story event update callback
        ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        ShowActiveChats(newNodeId);

        //notify in case new messages arrived
        shownNumberFilters.Clear();
        if (numUnreadChats > 0)
        {
            FindObjectOfType<AudioManager>().PlaySound("ChatNotification");
        }
    }
    public void ShowActiveChats(string currentStoryNodeId)
    {
        // Rebuilds everything. Chats are reloaded from JSON, so earlier progress is not kept.
        activeChats.Clear();
        numUnreadChats = 0;

        // Reset the list of available chats
        foreach (Transform child in ContactList.transform)
        {
            // Destroy takes effect at the end of the frame.
            Destroy(child.gameObject);
        }

        foreach (var storyNodeChat in chatList.ChatsPerNode)
        {
            if (storyNodeChat.activeStoryNode.Equals(currentStoryNodeId))
            {
                foreach(var chatData in storyNodeChat.activeChats)
                {
                    // A chat with a prerequisite appears only once that solution is in the event
                    // history.
                    if(chatData.prereqSolution == null || storyManager.EventHistory.Contains(chatData.prereqSolution))
                    {
                        var chat = JsonUtility.FromJson<Chat>(Resources.Load<TextAsset>(chatData.ChatJSONPath).ToString());

                        // A contact listed twice for the same node makes Add throw.
                        activeChats.Add(chatData.ContactName, chat);

                        //Initialize the contact
                        var newGameAction = Instantiate(ButtonPrefab);
                        newGameAction.GetComponentInChildren<TextMeshProUGUI>().text = chatData.ContactName;

                        newGameAction.transform.SetParent(ContactList.transform);
                        //The scale doesn't want to become 1,1,1 on its own, even after reinstantiating, so we do it here
                        //This is a known bug, which just hasn't been fixed by the devs yet
                        newGameAction.transform.localScale = Vector3.one;

                        //Settup Pictures
                        switch (chatData.ContactName)
                        {
                            case "Alex Brenner":
                                newGameAction.transform.Find("Picture").gameObject.GetComponent<Image>().sprite = PictureAndi;
                                break;
                            case "Jonas Weller":
                                newGameAction.transform.Find("Picture").gameObject.GetComponent<Image>().sprite = PictureMartin;
                                break;
                            case "Tobias Lindner":
                                newGameAction.transform.Find("Picture").gameObject.GetComponent<Image>().sprite = PictureNiklas;
                                break;
                            case "Laura Hoffmeister":
                                break;
                        }

                        newGameAction.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                        {
                            GameObject uIndicator = newGameAction.transform.Find("UnreadIndicator").gameObject;
                            // A chat whose first message is the player's own is never counted as
                            // unread.
                            if (!chat.Messages[0].Sender.ToLower().Equals("me") && uIndicator.activeInHierarchy)
                            {
                                UnreadMessagesController.SetUnreadMessagesIndicator(--numUnreadChats);
                            }
                            uIndicator.SetActive(false);
                            ShowChat(chatData.ContactName);
                            lastClickd = newGameAction.GetComponent<UnityEngine.UI.Button>();
                        });
                        if (!chatData.unread)
                        {
                            newGameAction.transform.Find("UnreadIndicator").gameObject.SetActive(true);
                            if (!chat.Messages[0].Sender.ToLower().Equals("me"))
                            {
                                UnreadMessagesController.SetUnreadMessagesIndicator(++numUnreadChats);
                            }
                        }
                    }
                }
            }
        }
        UnreadMessagesController.SetUnreadMessagesIndicator(numUnreadChats);
        ResetChat();
    }

    // Resets all chatdata
    private void ResetChat()
    {
        ResetAnswers();
        currentContact = "";
        // Children are collected first, then destroyed.
        List<GameObject> toRemove = new List<GameObject>();
        foreach (Transform child in Content.transform)
        {
            toRemove.Add(child.gameObject);
        }
        toRemove.ForEach(msg => { Destroy(msg); });
    }

    private void ShowChat(string contactName)
    {
        // Returns early so the open conversation is not rebuilt, unless a chosen answer cleared the
        // options and the conversation goes on.
        if (contactName.Equals(currentContact) && answerOptions.Count > 0)
        {
            // The chat is already open
            return;
        }
        ResetChat();
        shownNumberFilters.Clear();

        currentChat = activeChats[contactName];
        currentContact = contactName;

        // Restore previous conversation
        if (currentChat.currentMessageId != 0)
        {
            currentChat.AlreadySent.ForEach(msg =>
            {
                CreateMessage(msg);
            });
        }

        // Continue with the current conversation
        while (currentChat.currentMessageId < currentChat.Messages.Count)
        {
            currentChat.currentMessage = currentChat.Messages[currentChat.currentMessageId];
            // Check if the message in this conversation
            if (currentChat.currentFilter.Count == 0 || currentChat.currentMessage.Filter.Intersect(currentChat.currentFilter).Count() == currentChat.currentFilter.Count)
            {
                // Show all regular messages
                if (!currentChat.currentMessage.IsAnswer)
                {
                    CreateMessage(currentChat.currentMessage);
                    currentChat.currentMessageId++;
                }
                // Show the actual answer options 
                else
                {
                    CreateAnswerOptions();
                    break;
                }
            }
            else
            {
                // Move on to the next message
                currentChat.currentMessageId++;
            }
        }

        // Automatically scroll to the bottom after content changes
        StartCoroutine(scrollToEnd(0.1f));
    }

    IEnumerator scrollToEnd(float sec)
    {
        yield return new WaitForSeconds(sec);  // Wait delay!
        ScrollRectInstance.verticalNormalizedPosition = 0f;  // Code to scroll to bottom
    }

    // Show options to answer to a message
    private void CreateAnswerOptions()
    {
        ResetAnswers();
        // Works on a local index, so currentMessageId stays on the first option.
        int currentIndex = currentChat.currentMessageId; // Save actual currentindex for later use
        ChatMessage message = currentChat.currentMessage;
        // Loop all answeroptions until a new message has to be displayed or the chat ends
        while (message.IsAnswer)
        {
            // Check if the message in this conversation
            if (currentChat.currentFilter.Count == 0 || message.Filter.Intersect(currentChat.currentFilter).Count() == currentChat.currentFilter.Count)
            {
                message.MessageId = currentIndex; // Save the Id in case we want to use the message later
                                                  // Ensure no Options are displayed twice
                if (message.numberFilter == 0 || !shownNumberFilters.Contains(message.numberFilter))
                {
                    answerOptions.Add(message);
                }
            }
            // Move on to the next message
            currentIndex++;
            // Stops at the end of the chat, or at the first message that is not an answer.
            if (currentIndex >= currentChat.Messages.Count)
            {
                // Escape when chat end reached
                break;
            } else
            {
                message = currentChat.Messages[currentIndex];
            }
        }

        // All options of this set were already asked, so the conversation ends here.
        if (answerOptions.Count == 0)
        {
            return;
        }

        // Each new set of options starts at the first one.
        answerId = 0;

        answerIndicators = new List<GameObject>();
        for (int i = 0; i < answerOptions.Count; i++)
        {
            GameObject newAnswerIndicator = Instantiate(AnswerIndicatorPrefab);
            newAnswerIndicator.transform.SetParent(AnswerIndicatorArea.transform, false);
            answerIndicators.Add(newAnswerIndicator);
        }
        answerIndicators[0].GetComponent<Image>().color = new Color(0, 0.474f, 0.808f, 1);
        AnswerButton.SetActive(true);
        NextAnswer.SetActive(true);
        PreviousAnswer.SetActive(true);
        AnswerIndicatorArea.SetActive(true);
        Box.SetActive(true);
        Text.SetActive(true);

        // Defines what happens when an option is choosen
        AnswerButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Double modulo keeps a negative answerId in range. For example, -1 with 3 options
            // gives ((-1 % 3) + 3) % 3 = 2.
            ChatMessage msg = answerOptions[((answerId % answerOptions.Count) + answerOptions.Count) % answerOptions.Count];
            CreateMessage(msg);
            currentChat.currentMessageId = msg.MessageId;
            // Add new filters
            currentChat.currentFilter.AddRange(msg.AddsFilter);
            ResetAnswers();
            ShowChat(currentContact);
        });
        ShowAnswers();
    }

    // Shows all possible answers for a message
    private void ShowAnswers()
    {
        foreach (GameObject answerIndicator in answerIndicators)
        {
            answerIndicator.GetComponent<Image>().color = new Color(0.3f, 0.4f, 0.6f, 0.5f);
        }
        answerIndicators[((answerId % answerOptions.Count) + answerOptions.Count) % answerOptions.Count].GetComponent<Image>().color = new Color(0.886f, 0.118f, 0.475f, 1);
        AnswerButton.GetComponentInChildren<TextMeshProUGUI>().text = answerOptions[((answerId % answerOptions.Count) + answerOptions.Count) % answerOptions.Count].Content;
    }

    // Resets all Answer related variables
    private void ResetAnswers()
    {
        // Removes the old listeners so answer handlers don't stack up across option sets.
        AnswerButton.GetComponent<Button>().onClick.RemoveAllListeners();
        AnswerButton.SetActive(false);
        NextAnswer.SetActive(false);
        PreviousAnswer.SetActive(false);

        Box.SetActive(false);
        Text.SetActive(false);

        foreach (Transform child in AnswerIndicatorArea.transform)
        {
            Destroy(child.gameObject);
        }
        AnswerIndicatorArea.SetActive(false);
        answerOptions = new List<ChatMessage>();
    }


    //Creates a message for the currentChat in the Chatwindow
    private void CreateMessage(ChatMessage message)
    {
        var newIncomingMessage = Instantiate(MessagePrefab);

        var childTextFields = newIncomingMessage.GetComponentsInChildren<TextMeshProUGUI>();
        childTextFields[0].text = message.Content;
        childTextFields[1].text = message.Content;

        if (message.Sender == "Me")
        {
            childTextFields[0].alignment = TextAlignmentOptions.Right;
            childTextFields[1].alignment = TextAlignmentOptions.Right;
        }
        else
        {
            childTextFields[0].alignment = TextAlignmentOptions.Left;
            childTextFields[1].alignment = TextAlignmentOptions.Left;

            //Textbox anders rum machen
            newIncomingMessage.GetComponentInChildren<Image>().sprite = Textleft;
        }
        newIncomingMessage.transform.SetParent(Content.transform);
        //The scale doesn't want to become 1,1,1 on its own, even after reinstantiating, so we doi t here
        //This is a known bug, which just hasn't been fixed by the devs yet
        newIncomingMessage.transform.localScale = Vector3.one;

        // List.Contains compares by reference, so each message object is stored once.
        if (!currentChat.AlreadySent.Contains(message))
        {
            currentChat.AlreadySent.Add(message);
        }

        // trigger event for actively displaying messages in order to solve problems
        if (message.revealStorySolution != null &&
            storyManager.GetSolutionByID(message.revealStorySolution) != null &&
            !storyManager.GetSolutionByID(message.revealStorySolution).solutionRevealed)
        {
            storyManager.ProcessStoryEvent(StoryEventType.REVEAL_SOLUTION, message.revealStorySolution);
        }

        // Remember the numberfilter of the message, so options with it are hidden
        if (message.numberFilter != 0)
        {
            shownNumberFilters.Add(message.numberFilter);
        }
    }

    internal void open()
    {
        if(lastClickd != null)
        {
            lastClickd.Select();
        }
    }
}
