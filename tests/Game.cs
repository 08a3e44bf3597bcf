// Test helpers: every test starts the game from a clean engine and a fresh save, as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
    protected readonly List<string> Errors = new List<string>();
    readonly string m_saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Game()
    {
        Application.Reset();
        Application.persistentDataPath = m_saveFolder;
        UnityEngine.Random.InitState(1);
        Application.logMessageReceived += OnLog;
        Scenes.Register();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            Errors.Add(condition);
        }
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Application.Reset();
        if (Directory.Exists(m_saveFolder))
        {
            Directory.Delete(m_saveFolder, true);
        }
    }

    protected static Scenes.Assets Assets => Scenes.Project;
    protected static GameManager Manager => GameManager.Instance;
    protected static Bird Player => GameManager.Instance.Player;

    /// <summary>From Main_Menu, presses start (LoadingManager.LoadLevel) and runs until the scenes are loaded.</summary>
    protected void Start()
    {
        SceneManager.LoadScene("Main_Menu");
        Application.RunFrame();
        LoadingManager.Instance.LoadLevel(Scenes.Level);
        Application.RunFrames(10);
    }

    /// <summary>Ends this run and starts the game again on the same save, as a new launch would.</summary>
    protected void Restart()
    {
        Application.Reset();
        Application.persistentDataPath = m_saveFolder;
        Start();
    }

    protected static void Run(float seconds) => Application.RunFor(seconds);

    /// <summary>Holds a button for one frame, then releases it.</summary>
    protected static void Press(string button)
    {
        Input.SetButton(button, true);
        Application.RunFrame();
        Input.SetButton(button, false);
        Application.RunFrame();
    }

    /// <summary>A new object in the level, placed at a position.</summary>
    protected static GameObject Place(string name, Vector3 position, string layer = null) => Scenes.Node(name, null, position, layer);
}
