/*
 * Resets the engine and static state, gives persistent data a fresh temporary folder, captures
 * console output, loads the desktop scene and runs one frame, then offers helpers that send player
 * commands and read scene state by slash-separated path. Tests share this static state, so the
 * assembly disables parallel test runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the player's desktop scene afresh and drives it with the player's own commands.
/// </summary>
public static class Desktop
{
    public static StringWriter Log;

    public static void Load(bool clickStart = true)
    {
        // A culture whose short date is not German, as on many machines.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Engine.Reset();
        AudioManager.instance = null;
        SystemNotificationController.messageQueue.Clear();
        // A new temporary folder per load keeps files written in one test, such as the phase one
        // solution logs, out of the next.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Log = new StringWriter();
        Console.SetOut(Log);
        DesktopScene.Load();
        // One frame lets the scene start up before any command, including the optional start
        // click.
        Engine.Frame(Program.FrameTime);
        if (clickStart) Do("click Canvas/StartScreen/StartButton");
    }

    public static void Do(string command) => Program.Run(command);
    public static void Wait(float seconds) => Program.Run("wait " + seconds.ToString(CultureInfo.InvariantCulture));
    public static GameObject Find(string path) => DesktopScene.Find(path);
    /// <summary>
    /// A missing path counts as not shown instead of throwing.
    /// </summary>
    public static bool Shown(string path) => Find(path)?.activeInHierarchy ?? false;
    public static string Text(string path) => Find(path).GetComponent<TextMeshProUGUI>().text;
    public static string[] Children(string path) => Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray();
    public static T Global<T>() => Find("GlobalCode").GetComponent<T>();
    /// <summary>
    /// Solution buttons are named after the solution id, e.g. id "X" clicks Solutions/X_Button.
    /// </summary>
    public static void Decide(string solutionId) => Do("click Canvas/DashboardP1/Extension/Solutions/" + solutionId + "_Button");
    public static bool Interactable(string path) => Find(path).GetComponent<Button>().interactable;
    /// <summary>The headers of the mails listed in the open folder.</summary>
    public static string[] Inbox() => Find("Canvas/Programs/E-Mail/List").transform.Cast<Transform>().Select(t => t.Find("Header").GetComponent<TextMeshProUGUI>().text).ToArray();
}
