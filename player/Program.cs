/*
 * Drives the desktop scene from standard input. Main loads it, runs one frame so the Starts
 * happen, then hands each non-empty trimmed line to Run until end of input or "quit". Run resolves
 * its target through DesktopScene.Find, acts on the target's components directly instead of
 * through pointer events, and then advances one frame.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SimpleWebBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the desktop scene, runs frames and reads commands in place of the mouse
/// and the web pages.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds of game time that each frame adds to Time.time; wait counts in these steps.
    /// </summary>
    public const float FrameTime = 0.02f;

    public static void Main()
    {
        // The persistent data folder exists before the scene loads.
        Directory.CreateDirectory(Application.persistentDataPath);
        DesktopScene.Load();
        // One frame right after loading, so every active behaviour has started before the first
        // command.
        Engine.Frame(FrameTime);
        Console.WriteLine("Befehle: click|hover|leave|show <Pfad>, set <Pfad> <Wert>, query <Pfad> <JSON>, wait <Sekunden>, quit");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() != "") Run(line.Trim());
        }
    }

    /// <summary>Runs one command, then one frame.</summary>
    public static void Run(string command)
    {
        // Only the first space separates the command, so the argument may contain spaces.
        string[] words = command.Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Runs frames until the seconds are used up. For example, "wait 0.05" runs
                    // frames with 0.05, 0.03 and 0.01 left, so three. It returns without Run's
                    // closing frame.
                    for (float t = float.Parse(argument, CultureInfo.InvariantCulture); t > 0; t -= FrameTime) Engine.Frame(FrameTime);
                    return;
                case "show":
                    // An empty argument prints every root; show returns without advancing a frame.
                    foreach (GameObject root in argument == "" ? Engine.Roots.ToArray() : new[] { Target(argument) }) Show(root, "");
                    return;
                case "click":
                    Button button = Target(argument).GetComponent<Button>();
                    // Refuses missing, inactive or non-interactable buttons; otherwise invokes
                    // onClick directly, persistent wiring first.
                    if (button == null || !button.interactable || !button.gameObject.activeInHierarchy) Console.WriteLine("Nicht anklickbar: " + argument);
                    else button.onClick.Invoke();
                    break;
                case "hover":
                    // Moves the pointer one unit right on every hover, so the mouse position
                    // changes between hovers. Then calls the enter handlers on the target itself;
                    // children are not reached.
                    Input.mousePosition = new Vector3(Input.mousePosition.x + 1, 0, 0);
                    foreach (IPointerEnterHandler handler in Target(argument).GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(new PointerEventData());
                    break;
                case "leave":
                    foreach (IPointerExitHandler handler in Target(argument).GetComponents<IPointerExitHandler>()) handler.OnPointerExit(new PointerEventData());
                    break;
                case "set":
                    // The last space splits path from value, so the path may contain spaces. A
                    // Toggle wins over a Slider on the same object.
                    int split = argument.LastIndexOf(' ');
                    GameObject control = Target(argument.Substring(0, split));
                    string value = argument.Substring(split + 1);
                    if (control.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
                    else control.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "query":
                    // The JSON starts at the first " {", so the path must not contain that
                    // sequence.
                    int jsonStart = argument.IndexOf(" {");
                    string reply = Target(argument.Substring(0, jsonStart)).GetComponent<WebBrowser>().Query(argument.Substring(jsonStart + 1));
                    Console.WriteLine("Antwort: " + (reply ?? "(keine)"));
                    break;
                default:
                    Console.WriteLine("Unbekannter Befehl: " + words[0]);
                    return;
            }
        }
        catch (Exception e)
        {
            // Any failure, including an unknown path from Target, is logged and the closing frame
            // still runs.
            Debug.LogException(e);
        }
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// Turns a missing path into an exception that Run logs.
    /// </summary>
    static GameObject Target(string path) => DesktopScene.Find(path) ?? throw new ArgumentException("Kein Objekt " + path);

    /// <summary>Prints the active objects on screen below the given one, with their texts and states.</summary>
    static void Show(GameObject gameObject, string indent)
    {
        // Skips inactive objects and those with a negative y position, together with their whole
        // subtree.
        if (!gameObject.activeInHierarchy || gameObject.transform.position.y < 0) return;
        string line = indent + gameObject.name;
        if (gameObject.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text && text.text != "") line += ": " + text.text.Replace("\n", " | ");
        if (gameObject.GetComponent<Button>() is Button button) line += button.interactable ? " [Knopf]" : " [Knopf, gesperrt]";
        if (gameObject.GetComponent<Toggle>() is Toggle toggle) line += " [" + (toggle.isOn ? "an" : "aus") + "]";
        if (gameObject.GetComponent<Slider>() is Slider slider) line += " [Regler " + slider.value.ToString(CultureInfo.InvariantCulture) + "]";
        // Only the file name of the page URL is printed.
        if (gameObject.GetComponent<WebBrowser>() is WebBrowser page) line += " <" + Path.GetFileName(page.url) + ">";
        Console.WriteLine(line);
        foreach (Transform child in gameObject.transform) Show(child.gameObject, indent + "  ");
    }
}
