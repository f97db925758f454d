using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One test's fresh server stand-in, persistent folder and scene, driven through the host's
/// command runner.
/// </summary>
public sealed class Session : IDisposable
{
    public const string Home = "Canvas/homePanel/", Game = "Canvas/gamePanel(Clone)/", Levels = "Canvas/levelPanel(Clone)/";
    public const string Items = Levels + "middle/Grid/ViewPort/Content/";
    static readonly HttpClient http = new HttpClient();
    readonly StringWriter log = new StringWriter();
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    public readonly GameServer Server;
    public CommandRunner Runner;

    public Session()
    {
        // A fresh program: the level table is static and would outlive the last test's scene.
        LevelConfig.levelDic.Clear();
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = new GameServer(port);
        Launch();
    }

    public string Folder => folder;

    public void Launch()
    {
        Runner = new CommandRunner(Server.Address, folder, log);
        Run("wait 0.2");
    }

    /// <summary>Runs the commands and returns what they logged.</summary>
    public string Run(params string[] commands)
    {
        int from = log.GetStringBuilder().Length;
        foreach (var command in commands) Runner.Run(command);
        return log.ToString().Substring(from);
    }

    /// <summary>Drags from the first cell through the others and releases.</summary>
    public string Drag(params int[] cells)
    {
        var commands = new string[cells.Length + 2];
        commands[0] = "down " + Game + "middle/Grid/" + cells[0];
        for (int i = 1; i < cells.Length; i++) commands[i] = "enter " + Game + "middle/Grid/" + cells[i];
        commands[cells.Length] = "up";
        commands[cells.Length + 1] = "wait 0.2";
        return Run(commands);
    }

    /// <summary>Closes the lucky cards, passes the first start's level-1 guide and opens the level
    /// select, the server first told of the levels passed.</summary>
    public void OpenLevels(int passed = 0)
    {
        if (passed > 0)
        {
            Call("game/curr_level?level=" + passed);
            Launch();
        }
        Run("click Canvas/luckyCardPanel/close", "click " + Home + "middle/start", "click " + Game + "bottom/home", "wait 0.2",
            "click " + Home + "middle/start", "wait 0.2");
    }

    /// <summary>Plays level 3 from the level select, whose first clear (s=3) opens the red packet.</summary>
    public void ClearLevelThree()
    {
        OpenLevels(2);
        Run("click " + Items + "2", "wait 0.2");
        Drag(0, 1, 2, 3, 4, 5);
    }

    public static string Text(string path) => CommandRunner.Find(path).GetComponent<Text>().text;

    public static UIItem Cell(int index) => CommandRunner.Find(Game + "middle/Grid/" + index).GetComponent<UIItem>();

    public static bool Shown(string path)
    {
        var go = CommandRunner.Find(path);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>A call to the server stand-in for this player; its data.</summary>
    public JSONNode Call(string call) =>
        JSON.Parse(http.GetStringAsync(Server.Address + call + (call.Contains('?') ? "&" : "?") + "uid=" + PlayerPrefs.GetString("UID")).Result)["data"];

    public int Figure(string name) => Call("game/main_info")["map_info"][name];

    public void Dispose()
    {
        string logged = log.ToString();
        PlayerLoop.LoadScene();
        Server.Dispose();
        Directory.Delete(folder, true);
        Xunit.Assert.DoesNotContain("[Exception]", logged);
    }
}
