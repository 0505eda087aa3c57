using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static (time, input, saved keys, the receiver's channels).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game anew on the example's scenes; none may log an exception.</summary>
public abstract class Game : IDisposable
{
    readonly StringWriter swLog = new StringWriter();
    readonly TextWriter twErr = Console.Error;

    protected Game()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.SetError(swLog);
        EngineHost.Reset();
        Scenes.Register();
    }

    public void Dispose()
    {
        Console.SetError(twErr);
        Assert.DoesNotContain("Exception", Log);
    }

    protected string Log => swLog.ToString();

    /// <summary>Opens a scene and runs its first frame; a flight starts past the tutorial unless asked.</summary>
    protected static void Open(int iScene, int iModel = 0, bool bFirstGame = false)
    {
        PlayerPrefs.SetInt("ActvObj", iModel);
        if (!bFirstGame) PlayerPrefs.SetInt("firstGame", 1);
        EngineHost.Load(iScene);
        EngineHost.Frame();
    }

    protected static void Menu() => Open(0);
    protected static void Fly(int iModel) => Open(1, iModel);
    protected static void Frames(int n) => EngineHost.Frames(n);

    /// <summary>A console command, as typed.</summary>
    protected static string Run(string sLine) => Shell.Run(sLine);
    protected static string Press(string sMethod, object arg = null) => Shell.Run(FormattableString.Invariant($"press {sMethod} {arg}"));

    protected static T Find<T>() => EngineHost.Live<T>(true).First();
    protected static GameObject Obj(string sName) => Shell.Named(sName);
    protected static string Text(string sName) => Obj(sName).GetComponent<Text>().text;
    protected static bool On(string sName) => Scenes.goToggled.Any(g => g && g.name == sName && g.activeSelf);
    protected static T Part<T>(string sName) where T : Component => Obj(sName).GetComponent<T>();
    protected static Rigidbody Body => Shell.Body();
    protected static float[] Channels => new[] { Receiver.fInC1, Receiver.fInC2, Receiver.fInC3, Receiver.fInC4 };
    protected static float In(string sMotor) => Part<MotorControl>(sMotor).fIn;
}
