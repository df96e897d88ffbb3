using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Lists every way the operating phase can be lost; only the ones that happened show their text.
/// </summary>
public class LessonsLearnedController : MonoBehaviour
{
    public TextMeshProUGUI List;

    // A list, since a DEFEAT without an id is registered before the card asserts reject it.
    private List<KeyValuePair<string, string>> defeatPossibilities = new List<KeyValuePair<string, string>>();
    private HashSet<string> revealedDefeats = new HashSet<string>();

    public void RegisterDefeatPossibility(string id, string text)
    {
        defeatPossibilities.Add(new KeyValuePair<string, string>(id, text));
    }

    public void RevealDefeat(string id)
    {
        revealedDefeats.Add(id);
    }

    public void Show(bool show)
    {
        string list = "";
        foreach (KeyValuePair<string, string> defeat in defeatPossibilities)
        {
            list += (revealedDefeats.Contains(defeat.Key) ? defeat.Value : "??? (noch nicht erlebt)") + "\n";
        }
        List.text = list.Trim();
        gameObject.SetActive(show);
    }
}
