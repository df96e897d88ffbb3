/*
 * Tests components that the scripted desktop run never reaches, each one built by hand. Objects
 * that need their scene lifecycle are created inside Engine.Load, and time moves forward with
 * Engine.Frame. Tests that build scene objects call Engine.Reset first. The audio test also clears
 * the static AudioManager.instance itself, so the manager it creates becomes the instance.
 */
using System.Net;
using System.Net.Sockets;
using SimpleWebBrowser;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Parts the desktop scene doesn't reach, each held as the game would hold it.</summary>
public class PartsTests
{
    /// <summary>
    /// Creates a new named GameObject and returns the added component, so a test can reach both the
    /// component and its gameObject.
    /// </summary>
    static T NewObject<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    [Fact]
    public void PasswordCheckCountsBreachesFromTheRangeServiceAndThrowsWhenItIsGone()
    {
        // Binding port 0 makes the OS pick a free loopback port; the listener is stopped at once
        // so PasswordRangeService can listen on that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using (var service = new PasswordRangeService(port))
        {
            // The URL is static and still points here after the using block ends, which the final
            // assertion relies on.
            GlobalSettings.passwordRangeServiceUrl = service.BaseUrl;
            Assert.Equal(9545824, PasswordAnalyzer.CheckHIBP("password"));
            // A phrase the service holds no entry for yields a count of zero rather than an error.
            Assert.Equal(0, PasswordAnalyzer.CheckHIBP("ein langes, nirgends geleaktes Passwort"));
        }
        // Once the service is disposed, nothing listens at that URL, so the call throws
        // WebException instead of returning a count.
        Assert.Throws<WebException>(() => PasswordAnalyzer.CheckHIBP("password"));
    }

    [Fact]
    public void SampleHandlerAnswersPageQueriesOnceStarted()
    {
        Engine.Reset();
        SampleJSQueryHandler handler = null;
        Engine.Load(() =>
        {
            handler = NewObject<SampleJSQueryHandler>("Browser");
            handler.MainBrowser = handler.gameObject.AddComponent<WebBrowser>();
        });
        // Before any frame has run, the handler has not started, so the browser answers null.
        Assert.Null(handler.MainBrowser.Query("vorher"));
        // One frame starts the handler, which then answers page queries with its fixed response.
        Engine.Frame(0.02f);
        Assert.Equal("My response: OK", handler.MainBrowser.Query("{}"));
    }

    [Fact]
    public void CheckmarksTurnHalfThenFullInOrderAndStopAtTheLast()
    {
        Engine.Reset();
        CheckSymbolManager manager = NewObject<CheckSymbolManager>("Checks");
        manager.changedImage = new Sprite { name = "voll" };
        manager.changeImageHalf = new Sprite { name = "halb" };
        manager.checkmarks = new[] { NewObject<Image>("1").gameObject, NewObject<Image>("2").gameObject };
        Sprite Mark(int i) => manager.checkmarks[i].GetComponent<Image>().sprite;

        // The first half mark lands on checkmark 0; a full mark then fills that same checkmark, so
        // the next half mark goes to checkmark 1.
        manager.changeCheckmarkHalf();
        Assert.Equal(manager.changeImageHalf, Mark(0));
        manager.changeCheckmark();
        manager.changeCheckmarkHalf();
        Assert.Equal((manager.changedImage, manager.changeImageHalf), (Mark(0), Mark(1)));
        manager.changeCheckmark();
        // The second full mark is past the last checkmark and does not throw, and the later half
        // mark leaves the full second mark unchanged.
        manager.changeCheckmark();
        manager.changeCheckmarkHalf();
        Assert.Equal((manager.changedImage, manager.changedImage), (Mark(0), Mark(1)));
    }

    [Fact]
    public void SoundsPlayByNameWaitForAnExclusiveOneAndASecondManagerRemovesItself()
    {
        Engine.Reset();
        AudioManager.instance = null;
        var log = new System.IO.StringWriter();
        // Console output is captured so the message for the unknown sound name can be checked.
        System.Console.SetOut(log);
        AudioManager manager = null;
        Engine.Load(() =>
        {
            manager = NewObject<AudioManager>("AudioManager");
            manager.sounds = new[]
            {
                new Sound { name = "Alarm", clip = new AudioClip { length = 1 }, exclusive = true },
                new Sound { name = "Ping", clip = new AudioClip { length = 1 } },
            };
        });
        manager.PlaySound("Alarm");
        // Alarm is exclusive and still playing, so Ping waits instead of starting.
        manager.PlaySound("Ping");
        manager.PlaySound("Unbekannt");
        Assert.Contains("Sound Unbekannt cant play!", log.ToString());
        Assert.True(manager.sounds[0].source.isPlaying);
        Assert.False(manager.sounds[1].source.isPlaying);
        // 60 frames of 0.02 s make 1.2 s, which is past Alarm's 1 s clip, so the waiting Ping then
        // starts.
        for (int i = 0; i < 60; i++) Engine.Frame(0.02f);
        Assert.True(manager.sounds[1].source.isPlaying && !manager.sounds[0].source.isPlaying);

        // A second manager finds an instance already set and removes its own object on the next
        // frame, which leaves the first manager as the instance.
        Engine.Load(() => NewObject<AudioManager>("Zweiter").sounds = new Sound[0]);
        Engine.Frame(0.02f);
        Assert.Null(GameObject.Find("Zweiter"));
        Assert.Same(manager, AudioManager.instance);
    }
}
