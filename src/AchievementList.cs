/*
 * JSON-shaped containers for the achievement list; each entry holds icon names, title,
 * description, ID and unlock state.
 */
using UnityEngine;

[System.Serializable]
public class AchievementList
{
    public AchievementsArray[] achievementsList;
}

[System.Serializable]
public class AchievementsArray
{
    public string icon;
    public string hiddenIcon;
    public string displayTitle;
    public string description;
    public string ID;
    public bool unlocked;
}
