using UnityEngine;
using UnityEngine.UI;

// This script is for changing the picture of the checkmark to which order the player has to complete the tasks to ensure the system gets patched
public class CheckSymbolManager : MonoBehaviour
{
    public GameObject[] checkmarks;
    private int changedMarks = 0;
    public Sprite changedImage;
    public Sprite changeImageHalf;

    private StoryManager storyManager;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    // This method changes the image of the picture with the next number
    public void changeCheckmark()
    {
        // changedMarks counts fully marked entries; once it reaches the array length further calls
        // do nothing, so extra completions cannot overrun.
        if (changedMarks < checkmarks.Length)
        {
            checkmarks[changedMarks].gameObject.GetComponent<Image>().sprite = changedImage;
            this.changedMarks++;
        }
    }

    // This method changes the image of the picture with the next number to a darker image
    public void changeCheckmarkHalf()
    {
        if (changedMarks < checkmarks.Length)
        {
            // Does not advance changedMarks, so a later changeCheckmark on the same entry replaces
            // this darker image with the full one.
            checkmarks[changedMarks].gameObject.GetComponent<Image>().sprite = changeImageHalf;
        }
    }
}
