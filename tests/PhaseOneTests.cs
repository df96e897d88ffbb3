/*
 * Plays the first story phase through the static Desktop helpers. Load builds the scene; by
 * default it also clicks past the start screen. Do sends clicks, hovers, leaves and page queries
 * to objects addressed by path. Shown, Text and Children read the UI back, and a name such as
 * EMailListEntry#2 addresses a later sibling of the same name. Decide and DecideFirstProvider move
 * the story forward, so a test that needs a later problem must first reveal its solutions and then
 * decide them in order.
 */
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
        // clickStart: false keeps the start screen up so that its button can be tested.
        Load(clickStart: false);
        Assert.True(Shown("Canvas/StartScreen"));
        Do("click Canvas/StartScreen/StartButton");

        Assert.False(Shown("Canvas/StartScreen"));
        Assert.Equal(new[] { "E-Mail_Button", "Chat_Button", "Browser_Button", "Monitoring_Button" }, Children("Canvas/Taskbar/ProgramIcons"));
        // The monitoring icon exists in the taskbar but stays hidden in this phase.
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
        // Only the solution revealed at start is listed in the dashboard.
        Assert.Equal(new[] { "S_Provider_Meso_Button" }, Children("Canvas/DashboardP1/Extension/Solutions"));
        // The date is shown in the current culture's short format, so the expected value is built
        // the same way and not written out.
        Assert.Equal(new System.DateTime(2025, 8, 18).ToShortDateString(), Text("Canvas/Taskbar/Date"));
    }

    [Fact]
    public void TaskbarOpensOneProgramAtATimeClosesBackToTheDesktopAndTogglesTheDashboard()
    {
        Load();
        foreach (string program in new[] { "E-Mail", "Chat", "Browser" })
        {
            Do($"click Canvas/Taskbar/ProgramIcons/{program}_Button");
            // Opening a program hides whichever one was open before, so exactly one child of
            // Programs is visible.
            Assert.Equal(new[] { program }, Children("Canvas/Programs").Where(p => Shown("Canvas/Programs/" + p)));
        }
        Do("click Canvas/Programs/Browser/CloseButton");
        Assert.True(Shown("Canvas/Programs/Desktop") && !Shown("Canvas/Programs/Browser"));

        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Assert.True(Shown("Canvas/DashboardP1/Extension"));
        // Opening the dashboard clears the task indicator.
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
        // Only the end of the URL is compared, because the folder in front of it depends on the
        // machine.
        Assert.EndsWith("/Websites/Anleitung.html", Find("Canvas/Programs/Browser/Page").GetComponent<WebBrowser2D>().url);
        Assert.True(Shown("Canvas/AchievementPopup"));
        Assert.Equal("Leseratte", Text("Canvas/AchievementPopup/Title"));
        Wait(5);
        // After five seconds the achievement popup has hidden itself.
        Assert.False(Shown("Canvas/AchievementPopup"));

        Do("click Canvas/Taskbar/RightSide/MenuButton");
        // Lessons stay locked during phase one.
        Assert.False(Interactable("Canvas/Menu/LessonsButton"));
        Do("click Canvas/Menu/AchievementsButton");
        Assert.Equal(4, Children("Canvas/Menu/AchievementsPage/List").Length);
        Assert.Equal("Die Anleitung geöffnet.", Text("Canvas/Menu/AchievementsPage/List/AchievementRow/Description"));
        // A row for a locked achievement shows an empty description.
        Assert.Equal("", Text("Canvas/Menu/AchievementsPage/List/AchievementRow#2/Description"));
    }

    [Fact]
    public void MailsListNewestFirstAndOpeningOneRevealsItsSolutionAndWebsite()
    {
        Load();
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        string[] headers = Inbox();
        // The inbox lists the newest mail first.
        Assert.Equal(new[] { "Tipp: FCorp", "Angebot von Green Hills", "Willkommen bei PictureIT" }, headers);
        Assert.Equal("18.08.2025,  10:00", Text("Canvas/Programs/E-Mail/List/EMailListEntry/Date"));

        Do("click Canvas/Programs/E-Mail/List/EMailListEntry");
        Assert.Equal("Tipp: FCorp", Text("Canvas/Programs/E-Mail/MailView/Header"));
        // Opening one unread mail lowers the count from 3 to 2 and adds the favourite that the
        // mail reveals.
        Assert.Equal("2", Text("Canvas/Taskbar/ProgramIcons/E-Mail_Button/Indicator/Count"));
        Assert.Contains("FCorp_Button", Children("Canvas/Programs/Browser/Favourites"));

        Do("click Canvas/Programs/E-Mail/MailView/BackButton");
        Do("click Canvas/Programs/E-Mail/List/EMailListEntry#2");
        Assert.Equal("Angebot von Green Hills", Text("Canvas/Programs/E-Mail/MailView/Header"));
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        // The dashboard lists solutions in the order they were revealed: the start solution first,
        // then the one from the second mail.
        Assert.Equal(new[] { "S_Provider_Meso_Button", "S_Provider_GreenHills_Button" }, Children("Canvas/DashboardP1/Extension/Solutions"));
    }

    [Fact]
    public void SpamShowReadPreviewAndSoundOfTheMailProgram()
    {
        Load();
        // The preview of the first mail is shown, cut at a word within 130 characters.
        string preview = Text("Canvas/MessagePreview/Content");
        Assert.EndsWith(" ...", preview);
        // The limit of 134 is the 130-character cut plus the four characters of the " ..." suffix.
        Assert.True(preview.Length <= 134 && preview.StartsWith("Hallo und willkommen bei PictureIT!"));
        // At start a sound is already playing on the AudioManager's first AudioSource.
        Assert.True(Find("AudioManager").GetComponents<AudioSource>()[0].isPlaying);
        Do("click Canvas/MessagePreview");
        Assert.True(Shown("Canvas/Programs/E-Mail"));

        Do("click Canvas/Programs/E-Mail/List/EMailListEntry#3");
        Do("click Canvas/Programs/E-Mail/MailView/SpamButton");
        Assert.True(Shown("Canvas/Programs/E-Mail/TooltipSpam"));
        Assert.Equal("Kein Spam", Text("Canvas/Programs/E-Mail/MailView/SpamButton/Text"));
        Do("click Canvas/Programs/E-Mail/MailView/BackButton");
        // Marking the third mail as spam removes it from the inbox, so two entries remain, and the
        // button label switches to the undo text.
        Assert.Equal(2, Children("Canvas/Programs/E-Mail/List").Length);
        Do("click Canvas/Programs/E-Mail/Folders/Spam");
        Assert.Equal("Willkommen bei PictureIT", Text("Canvas/Programs/E-Mail/List/EMailListEntry/Header"));
        Wait(4);
        // The spam tooltip hides itself within four seconds.
        Assert.False(Shown("Canvas/Programs/E-Mail/TooltipSpam"));

        Do("click Canvas/Programs/E-Mail/Folders/Inbox");
        Do("click Canvas/Programs/E-Mail/List/EMailListEntry");
        Do("click Canvas/Programs/E-Mail/MailView/BackButton");
        Do("click Canvas/Programs/E-Mail/Folders/ToggleRead");
        Assert.Equal("Angebot von Green Hills", Text("Canvas/Programs/E-Mail/List/EMailListEntry/Header"));
        // ToggleRead hides mails already read; after the first one has been opened, only the
        // unread one is left.
        Assert.Single(Children("Canvas/Programs/E-Mail/List"));

        // A mail in Spam is not received again at the next story step.
        Do("click Canvas/Programs/E-Mail/Folders/ToggleRead");
        DecideFirstProvider();
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        Assert.DoesNotContain("Willkommen bei PictureIT", Inbox());
        Do("click Canvas/Programs/E-Mail/Folders/Spam");
        Do("click Canvas/Programs/E-Mail/List/EMailListEntry");
        Do("click Canvas/Programs/E-Mail/MailView/SpamButton");
        Assert.Equal("In den Posteingang verschoben", Text("Canvas/Programs/E-Mail/TooltipSpam/Text"));
        Do("click Canvas/Programs/E-Mail/MailView/SpamButton");
        // The spam button toggles the mail between the two folders, and the tooltip text follows
        // each move.
        Assert.Equal("In den Spam-Ordner verschoben", Text("Canvas/Programs/E-Mail/TooltipSpam/Text"));
    }

    [Fact]
    public void ChatAnswersFollowFiltersHideAskedNumbersAndRevealASolution()
    {
        Load();
        DecideFirstProvider();
        // After the first decision, exactly one chat contact is listed.
        Assert.Equal(new[] { "Contact" }, Children("Canvas/Programs/Chat/Contacts"));
        Assert.Equal("Jonas Weller", Text("Canvas/Programs/Chat/Contacts/Contact/Text"));
        Do("click Canvas/Taskbar/ProgramIcons/Chat_Button");
        Assert.True(Shown("Canvas/Programs/Chat/Contacts/Contact/UnreadIndicator"));
        Do("click Canvas/Programs/Chat/Contacts/Contact");
        Assert.False(Shown("Canvas/Taskbar/ProgramIcons/Chat_Button/Indicator"));
        Assert.Equal("Was ist Cloud Hosting?", Text("Canvas/Programs/Chat/Answer/Text"));
        // Previous and Next step through the offered answers; Next brings back the first answer
        // before it is sent.
        Do("click Canvas/Programs/Chat/Previous");
        Assert.Equal("Danke, ich weiß Bescheid.", Text("Canvas/Programs/Chat/Answer/Text"));
        Do("click Canvas/Programs/Chat/Next");
        Do("click Canvas/Programs/Chat/Answer");

        // The cloud answer shows the reply that reveals Cloud Hosting; the same question is not offered again.
        Assert.Equal("Beim Cloud Hosting mietest du Rechenleistung nach Bedarf und kannst jederzeit wachsen.", Text("Canvas/Programs/Chat/Scroll/Messages/Message#3/Text"));
        Assert.True(Global<StoryManager>().GetSolutionByID("S_Model_Cloud").solutionRevealed);
        // Once an answer has been used it is no longer offered, so only one answer indicator stays
        // shown.
        Assert.Single(Children("Canvas/Programs/Chat/AnswerIndicators").Where(a => Shown("Canvas/Programs/Chat/AnswerIndicators/" + a)).Distinct());
        Assert.Equal("Danke, ich weiß Bescheid.", Text("Canvas/Programs/Chat/Answer/Text"));
        Do("click Canvas/Programs/Chat/Answer");
        // Each exchange adds the player's message and a reply, so the second reply sits at #5, two
        // places after the first reply at #3.
        Assert.Equal("Gern geschehen!", Text("Canvas/Programs/Chat/Scroll/Messages/Message#5/Text"));
        // With no answers left, the answer button is hidden.
        Assert.False(Shown("Canvas/Programs/Chat/Answer"));
    }

    [Fact]
    public void ChatBehindAPrerequisiteAppearsOnlyAfterThatSolution()
    {
        Load();
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        Do("click Canvas/Programs/E-Mail/List/EMailListEntry#2");
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Decide("S_Provider_GreenHills");
        // Choosing the provider from the second mail meets this chat's prerequisite, so its
        // contact appears as the second one.
        Assert.Equal("Tobias Lindner", Text("Canvas/Programs/Chat/Contacts/Contact#2/Text"));
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        Assert.Contains("Ihr Vertrag mit Green Hills", Inbox());

        // The next step has no chat: the count of the two unread ones is cleared.
        Assert.Equal("2", Text("Canvas/Taskbar/ProgramIcons/Chat_Button/Indicator/Count"));
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Decide("S_Model_Service");
        // Deciding again moves to a step with no chat, and the chat indicator disappears.
        Assert.False(Shown("Canvas/Taskbar/ProgramIcons/Chat_Button/Indicator"));
    }

    [Fact]
    public void BrowserPagesRevealSolutionsOnlyForKnownIdsAndAnswerRatingWithP1()
    {
        Load();
        Do("click Canvas/Taskbar/ProgramIcons/Browser_Button");
        Do("click Canvas/Programs/Browser/Favourites/Meso_Button");
        Assert.EndsWith("/Websites/Meso.html", Find("Canvas/Programs/Browser/Page").GetComponent<WebBrowser2D>().url);

        Do("query Canvas/Programs/Browser/Page {\"queryTypeString\":\"reveal_solution\",\"queryParam\":\"S_Provider_FCorp\"}");
        // The query type is matched whatever its case; an unknown solution id only writes a log
        // line and reveals nothing.
        Do("query Canvas/Programs/Browser/Page {\"queryTypeString\":\"REVEAL_SOLUTION\",\"queryParam\":\"S_Nope\"}");
        Assert.Contains("Bad JS query! Solution ID S_Nope not found.", Log.ToString());
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Assert.Equal(new[] { "S_Provider_Meso_Button", "S_Provider_FCorp_Button" }, Children("Canvas/DashboardP1/Extension/Solutions"));

        // A GET_RATING query returns the name of the current phase.
        Assert.Equal("P1", Find("Canvas/Programs/Browser/Page").GetComponent<WebBrowser2D>().Query("{\"queryTypeString\":\"GET_RATING\"}"));
    }

    /// <summary>
    /// Opens the dashboard and takes the first provider solution, which is the shared opening move
    /// of several tests.
    /// </summary>
    static void DecideFirstProvider()
    {
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Decide("S_Provider_Meso");
    }

    [Fact]
    public void DecisionCostsMoneyAndTimeKeepsTheTraitAndMovesToTheNextDay()
    {
        Load();
        DecideFirstProvider();
        StoryManager story = Global<StoryManager>();
        // The budget shown earlier, 13, minus this solution's cost of 3 leaves 10.
        Assert.Equal((10, 15), (story.AvailableMoney, story.AvailableTime));
        Assert.Equal("Budget: 10€", Text("Canvas/DashboardP1/Money"));
        Assert.Equal(new[] { "Guenstig" }, story.AquiredTraits);
        // A decision moves the in-game date forward by one day.
        Assert.Equal(new System.DateTime(2025, 8, 19).ToShortDateString(), Text("Canvas/Taskbar/Date"));
        Assert.Equal("Hosting-Modell festlegen", Text("Canvas/DashboardP1/Title"));
        Assert.True(Shown("Canvas/DashboardP1/Extension/Solutions/S_Model_Service_Button"));
        Assert.Contains("MBI_Button", Children("Canvas/Programs/Browser/Favourites"));
        Assert.Contains("Welches Hosting-Modell?", Inbox());

        Decide("S_Model_Service");
        // The chosen solution picks the next problem and unlocks the achievement that comes with
        // it.
        Assert.Equal("P_Hosting_Provider_Service_Model", story.CurrentProblem.id);
        Assert.Equal("Klassisch betreut", Text("Canvas/AchievementPopup/Title"));
        // The cost of an unaffordable solution is shown in red.
        Assert.Contains("<color=#E21E79>Kosten: 20€</color>", Find("Canvas/DashboardP1/Extension/Solutions/S_Server_Dedicated_Button").GetComponent<TooltipUser>().TooltipText);
    }

    [Fact]
    public void SuccessorWithUnmetPrerequisiteFallsThroughToTheNextEntry()
    {
        Load();
        Do("click Canvas/Taskbar/ProgramIcons/E-Mail_Button");
        Do("click Canvas/Programs/E-Mail/List/EMailListEntry#2");
        Do("click Canvas/Taskbar/RightSide/TaskButton");
        Decide("S_Provider_GreenHills");
        Decide("S_Model_Service");
        // The first successor entry needs a solution that was not chosen in this run, so the story
        // falls through to the next entry.
        Assert.Equal("P_Cloud_Hosting_Model", Global<StoryManager>().CurrentProblem.id);
        Assert.Equal("Ab in die Wolke", Text("Canvas/AchievementPopup/Title"));
    }

    [Fact]
    public void EndOfPhaseOneWritesTheLogsShowsTheSummaryAndStartsPhaseTwo()
    {
        Load();
        DecideFirstProvider();
        Decide("S_Model_Service");
        Decide("S_Server_Shared");

        // Both logs hold one id or trait per line, in the order of the decisions.
        Assert.Equal(new[] { "S_Provider_Meso", "S_Model_Service", "S_Server_Shared" }, File.ReadAllLines(Path.Combine(Application.persistentDataPath, "SolutionsLog.txt")));
        Assert.Equal(new[] { "Guenstig" }, File.ReadAllLines(Path.Combine(Application.persistentDataPath, "TraitsLog.txt")));
        Assert.Equal("Planungsphase abgeschlossen", Text("EndScreen/Canvas/PopupFrame/Title"));
        Do("click EndScreen/Canvas/PopupFrame/ButtonGroup/summary_button");
        // The summary pairs each problem title with the name of its chosen solution, one pair per
        // line.
        Assert.Equal("Hosting-Provider auswählen: Meso\nHosting-Modell festlegen: Managed Hosting\nServertyp wählen: Shared Server", Text("Summary/List"));

        Do("click EndScreen/Canvas/PopupFrame/ButtonGroup/phase2_button");
        // Starting phase two removes the end screen, enables the phase-two story and brings up its
        // dashboard.
        Assert.Null(Find("EndScreen"));
        Assert.True(Global<StoryPhaseTwo>().enabled);
        Assert.NotNull(Find("Canvas/DashboardP2"));
    }

    [Fact]
    public void TooltipShowsAfterTheDelayWhileThePointerRestsAndHidesWhenItLeaves()
    {
        Load();
        Do("hover Canvas/Taskbar/RightSide/TaskButton");
        Wait(0.5f);
        Assert.False(Shown("Tooltip/TooltipCanvas/TooltipContainer"));
        Wait(0.5f);
        // The tooltip is still hidden after 0.5 s and shown by 1 s, so its delay falls between the
        // two.
        Assert.True(Shown("Tooltip/TooltipCanvas/TooltipContainer"));
        Assert.Equal("Aufgaben", Text("Tooltip/TooltipCanvas/TooltipContainer/Text"));
        Do("leave Canvas/Taskbar/RightSide/TaskButton");
        // Leaving the button hides the tooltip at once, with no delay.
        Assert.False(Shown("Tooltip/TooltipCanvas/TooltipContainer"));
    }
}
