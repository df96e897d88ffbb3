using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleWebBrowser;
using TMPro;

using System;
using System.Linq;

/// <summary>
/// Browser program. Favorites buttons are keyed by website name.
/// </summary>
public class BrowserProgram : MonoBehaviour
{

    private ProgramSupervisor ProgramSupervisor;

    // Default page that opens
    [SerializeField] private string startpage = "startpage";

    // Links to other instances
    [SerializeField] private TextAsset WebsiteList;

    // Website buttons in favorites
    public Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();
    public GameObject favoritesArea;
    public GameObject buttonPrefab;

    // Component of web browser
    public WebBrowser2D WebBrowser;

    // List of all visitable websites
    public Dictionary<string, SerializableData.Website> websites = new Dictionary<string, SerializableData.Website>();

    public Button lastClickd;

    private int countWebsites;

    private void Start()
    {
        // Requires a scene object named "GlobalCode" that carries a ProgramSupervisor.
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Browser = this;

        SerializableData.WebsiteContainer websitesList = JsonUtility.FromJson<SerializableData.WebsiteContainer>(WebsiteList.ToString());
        foreach (var website in websitesList.websites)
        {
            // Dictionary.Add throws if two websites share a name.
            websites.Add(website.name, website);

            //no active story node means available site, otherwise (website) as many story nodes as necessary
            //"startpage" usually revealed == true anyway :)
            if (website.activeStoryNode == null || (website.activeStoryNode.Equals(ProgramSupervisor.StoryManager.CurrentProblem.id) && website.revealed))
            {
                CreateFavouriteButton(website);
            }
        }

        // The start page name must exist in the list, or the indexer throws.
        showWebsite(websites[startpage]);

        // Subscribed after the first page is shown, so queries are handled only from here on.
        WebBrowser.OnJSQuery += Game_JS_Callback_Handler;

        ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }
    
    /// <summary>
    /// Adds buttons for revealed sites of the new node. A site already listed would make
    /// buttons.Add throw.
    /// </summary>
    private void OnStoryNodeChanged(string newNodeId)
    {
        foreach(SerializableData.Website website in websites.Values)
        {
            if (website.activeStoryNode != null && website.activeStoryNode.Equals(newNodeId) && website.revealed)
            {
                CreateFavouriteButton(website);
            }
        }
    }

    /// <summary>
    /// Creates a favorites button that opens the site when clicked.
    /// </summary>
    public void CreateFavouriteButton(SerializableData.Website website)
    {
        var newGameAction = Instantiate(buttonPrefab);
        newGameAction.name = website.name + "_Button";
        newGameAction.GetComponentInChildren<TextMeshProUGUI>().text = website.name;

        newGameAction.transform.SetParent(favoritesArea.transform);
        //The scale doesn't want to become 1,1,1 on its own, even after reinstantiating, so we do it here
        //This is a known bug, which just hasn't been fixed by the devs yet
        newGameAction.transform.localScale = Vector3.one;

        //adding listener for button click
        newGameAction.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { showWebsite(website); });
        // Keyed by name, which is what RemoveFavouriteButton and showWebsite(string) look up.
        buttons.Add(website.name, newGameAction);
    }

    public void RemoveFavouriteButton(string siteName)
    {
        if (buttons.ContainsKey(siteName))
        {
            Destroy(buttons[siteName]);
            buttons.Remove(siteName);
        }
        else
        {
            Debug.Log("Trying to remove " + siteName + " from favourites, but " + siteName + " doesn't exist.");
        }
    }

    /// <summary>
    /// Loads the page from StreamingAssets and highlights its button if it has one.
    /// </summary>
    private void showWebsite(SerializableData.Website website)
    {
        //note that website name is the same as website title, we need it both with and without spaces
        WebBrowser.ChangeWebsite(Application.streamingAssetsPath + "/Websites/" + website.websiteLocation);
        if (buttons.ContainsKey(website.name))
        {
            buttons[website.name].GetComponent<UnityEngine.UI.Button>().Select();
            lastClickd = buttons[website.name].GetComponent<UnityEngine.UI.Button>();
        }
    }

    // Simmulates a user clicking on the favorites button
    public void showWebsite(string name)
    {
        // Only sites with a favorites button can be opened this way.
        if (buttons.ContainsKey(name))
        {
            buttons[name].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
    }

    private void Game_JS_Callback_Handler(string queryString)
    {
         JSResponse response = JsonUtility.FromJson<JSResponse>(queryString);
         // The match ignores case. An unknown type string makes Enum.Parse throw before the switch
         // is reached.
         response.queryType = (JSQueryType) Enum.Parse(typeof(JSQueryType), response.queryTypeString, true);

         switch(response.queryType)
         {
            case JSQueryType.REVEAL_SOLUTION:
                // reveal a solution that has been found on the user's device
                if (ProgramSupervisor.StoryManager.GetSolutionByID(response.queryParam) != null) 
                {
                    // Reveals only once. Already revealed solutions are ignored.
                    if (response.queryParam != null && !ProgramSupervisor.StoryManager.GetSolutionByID(response.queryParam).solutionRevealed)
                    {
                        ProgramSupervisor.StoryManager.ProcessStoryEvent(StoryEventType.REVEAL_SOLUTION, response.queryParam);
                    }
                }
                else 
                {
                    Debug.LogError("Bad JS query! Solution ID " + response.queryParam + " not found.");
                }

                break;
            case JSQueryType.GET_RATING:
                // get the current rating and send it to the user's browser
                if (ProgramSupervisor.StoryPhaseTwo != null)
                {
                    Ratings ratings = new Ratings{ratings = ProgramSupervisor.StoryPhaseTwo.Ratings, avg = ProgramSupervisor.StoryPhaseTwo.Rating};
                    WebBrowser.RespondToJSQuery(JsonUtility.ToJson(ratings));
                }
                else
                {
                    // "P1" tells the page that phase two has not started.
                    WebBrowser.RespondToJSQuery("P1");
                }
                
                break;
            default:
                Debug.LogError($"Bad JS query! Type {response.queryType} not found.");
                break;
         }
    }

    /// <summary>
    /// Restores the button highlight when the window is reopened.
    /// </summary>
    internal void open()
    {
        if(lastClickd != null)
        {
            lastClickd.Select();
        }
    }
}

public class JSResponse
{
    public JSQueryType queryType;
    public string queryTypeString;
    public string queryParam;
}
