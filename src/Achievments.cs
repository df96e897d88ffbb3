/*
 * Loads achievement definitions from a JSON resource and unlocks them when the story reaches
 * certain nodes. Start registers with the supervisor on "GlobalCode" and subscribes to story node
 * changes. The handler maps node IDs to achievement IDs; unlocking flips the flag and shows a
 * popup that a coroutine fades out and hides. FillAchivementSite builds the list view, and unlock
 * state lives only in the deserialized objects in memory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;


public class Achievments : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so other code can reach the component through it once Start has run.
    /// </summary>
    public static Achievments achievmentInstance;
    public StoryManager StoryManager;
    public GameObject achvievmentUnlockPopup;
    public GameObject achievmentObjektList;

    private ProgramSupervisor ProgramSupervisor;

    //Telling where the default path of the Icons are
    private string path = "Sprites/";

    /// <summary>
    /// Maps achievement ID to its instantiated list entry, so repeated FillAchivementSite calls
    /// reuse entries instead of creating duplicates.
    /// </summary>
    private Dictionary<string, GameObject> listAchivements = new Dictionary<string, GameObject>();

    AchievementList achievments;

    /// <summary>
    /// Resources path of the JSON TextAsset, given without file extension as Resources.Load
    /// expects.
    /// </summary>
    [SerializeField] private string achievmentsListPath = "Achievement";

    // Start is called before the first frame update
    void Start()
    {
        achievmentInstance = this;
        ProgramSupervisor = GameObject.Find("GlobalCode").GetComponent<ProgramSupervisor>();
        ProgramSupervisor.Achievments = this;
        StoryManager = ProgramSupervisor.StoryManager;


         string json = Resources.Load<TextAsset>(achievmentsListPath).ToString();
        achievments = JsonUtility.FromJson<AchievementList>(json);
        ProgramSupervisor.StoryManager.OnStoryNodeChanged += OnStoryNodeChanged;
    }

    private void OnStoryNodeChanged(string newNodeId)
    {
        // Only these two node IDs unlock achievements; every other node just logs.
        switch (newNodeId)
        {
            case "P_Hosting_Provider_Service_Model":
                AddAchievmentProgress("PIC_Hosting");
                break;
            case "P_Cloud_Hosting_Model":
                AddAchievmentProgress("PIC_Cloud");
                break;
            default:
                Debug.Log("kein Story Node");
                break;
        }
    }

    public void AddAchievmentProgress(string ID)
    {
        foreach (var obj in achievments.achievementsList)
        {
            // first match the achievment via the ID
            AchievementsArray selectedAchievment = achievments.achievementsList.FirstOrDefault(x => x.ID == ID);
            // Unlock when achievment is not unlocked yet
            if (!selectedAchievment.unlocked) { selectedAchievment.unlocked = true; ShowAchievemtNode(selectedAchievment); }
        }
    }

    /// <summary>
    /// Activates the popup, sets its picture and title from the achievement, then starts the
    /// fade-out coroutine that deactivates it.
    /// </summary>
    public void ShowAchievemtNode(AchievementsArray achievement)
    {
        

        // this should be a PopUp with a picture and a title
        achvievmentUnlockPopup.SetActive(true);
       
        // try to change the picture
        achvievmentUnlockPopup.GetComponentsInChildren<Image>()[1].sprite = Resources.Load<Sprite>(path + achievement.icon);
        // change the text
        achvievmentUnlockPopup.GetComponentInChildren<TextMeshProUGUI>().text = achievement.displayTitle;

        // Disable Pop up window after 2 secounds
        StartCoroutine(RemoveAfterSec(2));
    }


    /// <summary>
    /// Waits sec seconds, then fades: each step lowers the background alpha by 0.01 and the text
    /// and picture alpha by 0.02, waiting at least 0.01 s, until the background alpha is no longer
    /// above zero. From alpha 1 that is about 100 steps, with text and picture at zero after about
    /// 50. The original alphas are restored before deactivating, so the next activation is opaque.
    /// </summary>
    IEnumerator RemoveAfterSec(int sec)
    {
        yield return new WaitForSeconds(sec);

        // Fadinig out the popup window

        Color objColor = achvievmentUnlockPopup.GetComponent<Image>().color;
        float originalAlpha = objColor.a;

        Color objColorText = achvievmentUnlockPopup.GetComponentInChildren<TextMeshProUGUI>().color;
        float originalAlphaText = objColorText.a;

        // Index 1 skips the popup's own Image: GetComponentsInChildren returns the object's own
        // component first, so the picture is the first child Image.
        Color objColorPicture = achvievmentUnlockPopup.GetComponentsInChildren<Image>()[1].color;
        float originalAlphaPicture = objColorPicture.a;

        do
        {
            objColor.a -= 0.01f;
            objColorText.a -= 0.02f;
            objColorPicture.a -= 0.02f;

            achvievmentUnlockPopup.GetComponent<Image>().color = objColor;
            achvievmentUnlockPopup.GetComponentInChildren<TextMeshProUGUI>().color = objColorText;
            achvievmentUnlockPopup.GetComponentsInChildren<Image>()[1].color = objColorPicture;
            yield return new WaitForSeconds(0.01f); //time before next color update.
        }
        while (objColor.a > 0);

        // set the alpha back to the original value
        objColor.a = originalAlpha;
        objColorText.a = originalAlphaText;
        objColorPicture.a = originalAlphaPicture;

        achvievmentUnlockPopup.GetComponent<Image>().color = objColor;
        achvievmentUnlockPopup.GetComponentInChildren<TextMeshProUGUI>().color = objColorText;
        achvievmentUnlockPopup.GetComponentsInChildren<Image>()[1].color = objColorPicture;

        // remove the object
        achvievmentUnlockPopup.SetActive(false);

    }



    /// <summary>
    /// Creates each entry once, with hidden icon and title only. On every call, unlocked entries
    /// get a fixed tint on the first Image, the real icon, and the description in the second
    /// TextMeshProUGUI, so calling again after more unlocks updates entries in place.
    /// </summary>
    public void FillAchivementSite(Transform parent)
    {
        foreach (var obj in achievments.achievementsList)
        {
            if (!listAchivements.ContainsKey(obj.ID))
            {


                GameObject tmp = Instantiate(achievmentObjektList, parent);
                tmp.SetActive(true);
                listAchivements.Add(obj.ID, tmp);
                tmp.GetComponentsInChildren<Image>()[1].sprite = Resources.Load<Sprite>(path + obj.hiddenIcon);
                tmp.GetComponentsInChildren<TextMeshProUGUI>()[0].text = obj.displayTitle;
            }
            if (obj.unlocked && listAchivements.ContainsKey(obj.ID))
            {
                listAchivements[obj.ID].GetComponentsInChildren<Image>()[0].color = new Color(0.98f, 0.824f, 0.894f);
                listAchivements[obj.ID].GetComponentsInChildren<Image>()[1].sprite = Resources.Load<Sprite>(path + obj.icon);
                listAchivements[obj.ID].GetComponentsInChildren<TextMeshProUGUI>()[1].text = obj.description;
            }
        }
    }

}
