using System.IO;
using System.Linq;
using SimpleWebBrowser;
using UnityEngine;
using Xunit;
using static Desktop;

public class PhaseOneTests
{
    [Fact]
    public void StartShowsTheDesktopWithMailsChatsFavouritesAndTheFirstProblem()
    {
        Load(clickStart: false);
        Assert.True(Shown("Canvas/StartScreen"));
        Do("click Canvas/StartScreen/StartButton");

        Assert.False(Shown("Canvas/StartScreen"));
        Assert.Equal(new[] { "E-Mail_Button", "Chat_Button", "Browser_Button", "Monitoring_Button" }, Children("Canvas/Taskbar/ProgramIcons"));
        Assert.False(Shown("Canvas/Taskbar/ProgramIcons/Monitoring_Button"));
        Assert.True(Shown("Canvas/Programs/Desktop") && !Shown("Canvas/Programs/E-Mail"));
        Assert.Equal("3", Text("Canvas/Taskbar/ProgramIcons/E-Mail_Button/Indicator/Count"));
        Assert.Equal("1", Text("Canvas/Taskbar/ProgramIcons/Chat_Button/Indicator/Count"));
        Assert.Equal(new[] { "Contact" }, Children("Canvas/Programs/Chat/Contacts"));
        Assert.Contains("Meso_Button", Children("Canvas/Programs/Browser/Favourites"));
        Assert.DoesNotContain("FCorp_Button", Children("Canvas/Programs/Browser/Favourites"));
        Assert.Equal("Hosting-Provider auswählen", Text("Canvas/DashboardP1/Title"));
        Assert.Equal("Budget: 13€", Text("Canvas/DashboardP1/Money"));
        // An initially revealed solution flags the task button with a dot and no number.
        Assert.True(Shown("Canvas/Taskbar/RightSide/TaskButton/Indicator"));
        Assert.Equal("", Text("Canvas/Taskbar/RightSide/TaskButton/Indicator/Count"));
        Assert.Equal(new[] { "S_Provider_Meso_Button" }, Children("Canvas/DashboardP1/Extension/Solutions"));
        Assert.Equal(new System.DateTime(2025, 8, 18).ToShortDateString(), Text("Canvas/Taskbar/Date"));
    }

    [Fact]
    public void TaskbarOpensOneProgramAtATimeClosesBackToTheDesktopAndTogglesTheDashboard()
    {
        Load();
        foreach (string program in new[] { "E-Mail", "Chat", "Browser" })
        {
            Do($"click Canvas/Taskbar/ProgramIcons/{program}_Button");
            Assert.Equal(new[] { program }, Children("Canvas/Programs").Where(p => Shown("Canvas/Programs/" + p)));
        }
        Do("click Canvas/Programs/Browser/CloseButton");
        Assert.True(Shown("Canvas/Programs/Desktop") && !Shown("Canvas/Programs/Browser"));

        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Assert.True(Shown("Canvas/DashboardP1/Extension"));
        Assert.False(Shown("Canvas/Taskbar/RightSide/TaskButton/Indicator"));
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Assert.False(Shown("Canvas/DashboardP1/Extension"));
    }

    [Fact]
    public void ManualButtonOpensItsPageAndUnlocksTheReadMeAchievement()
    {
        Load();
        Do("click Canvas/Programs/Desktop/Anleitung");
        Assert.True(Shown("Canvas/Programs/Browser"));
        Assert.EndsWith("/Websites/Anleitung.html", Find("Canvas/Programs/Browser/Page").GetComponent<WebBrowser2D>().url);
        Assert.True(Shown("Canvas/AchievementPopup"));
        Assert.Equal("Leseratte", Text("Canvas/AchievementPopup/Title"));
        Wait(5);
        Assert.False(Shown("Canvas/AchievementPopup"));
    }

    [Fact]
    public void MailsListNewestFirstAndOpeningOneRevealsItsSolutionAndWebsite()
    {
        Load();
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        string[] headers = Find("Canvas/Programs/E-Mail/List").transform.Cast<Transform>().Select(t => t.Find("Header").GetComponent<TMPro.TextMeshProUGUI>().text).ToArray();
        Assert.Equal(new[] { "Tipp: FCorp", "Angebot von Green Hills", "Willkommen bei PictureIT" }, headers);
        Assert.Equal("18.08.2025,  10:00", Text("Canvas/Programs/E-Mail/List/EMailListEntry/Date"));

        Do("click Canvas/Programs/E-Mail/List/EMailListEntry");
        Assert.Equal("Tipp: FCorp", Text("Canvas/Programs/E-Mail/MailView/Header"));
        Assert.Equal("2", Text("Canvas/Taskbar/ProgramIcons/E-Mail_Button/Indicator/Count"));
        Assert.Contains("FCorp_Button", Children("Canvas/Programs/Browser/Favourites"));

        Do("click Canvas/Programs/E-Mail/MailView/BackButton");
        Do("click Canvas/Programs/E-Mail/List/EMailListEntry#2");
        Assert.Equal("Angebot von Green Hills", Text("Canvas/Programs/E-Mail/MailView/Header"));
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Assert.Equal(new[] { "S_Provider_Meso_Button", "S_Provider_GreenHills_Button" }, Children("Canvas/DashboardP1/Extension/Solutions"));
    }

    [Fact]
    public void SpamShowReadPreviewAndSoundOfTheMailProgram()
    {
        Load();
        // The preview of the first mail is shown, cut at a word within 130 characters.
        string preview = Text("Canvas/MessagePreview/Content");
        Assert.EndsWith(" ...", preview);
        Assert.True(preview.Length <= 134 && preview.StartsWith("Hallo und willkommen bei PictureIT!"));
        Assert.True(Find("AudioManager").GetComponents<AudioSource>()[0].isPlaying);
        Do("click Canvas/MessagePreview");
        Assert.True(Shown("Canvas/Programs/E-Mail"));

        Do("click Canvas/Programs/E-Mail/List/EMailListEntry#3");
        Do("click Canvas/Programs/E-Mail/MailView/SpamButton");
        Assert.True(Shown("Canvas/Programs/E-Mail/TooltipSpam"));
        Assert.Equal("Kein Spam", Text("Canvas/Programs/E-Mail/MailView/SpamButton/Text"));
        Do("click Canvas/Programs/E-Mail/MailView/BackButton");
        Assert.Equal(2, Children("Canvas/Programs/E-Mail/List").Length);
        Do("click Canvas/Programs/E-Mail/Folders/Spam");
        Assert.Equal("Willkommen bei PictureIT", Text("Canvas/Programs/E-Mail/List/EMailListEntry/Header"));
        Wait(4);
        Assert.False(Shown("Canvas/Programs/E-Mail/TooltipSpam"));

        Do("click Canvas/Programs/E-Mail/Folders/Inbox");
        Do("click Canvas/Programs/E-Mail/List/EMailListEntry");
        Do("click Canvas/Programs/E-Mail/MailView/BackButton");
        Do("click Canvas/Programs/E-Mail/Folders/ToggleRead");
        Assert.Equal("Angebot von Green Hills", Text("Canvas/Programs/E-Mail/List/EMailListEntry/Header"));
        Assert.Single(Children("Canvas/Programs/E-Mail/List"));
    }
}
