// Test helpers: every test starts the game from a clean engine and a fresh save, as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    /// <summary>From Main_Menu, presses start (LoadingManager.LoadLevel), runs until the scenes are loaded, then plays the intro
    /// that the first key starts, until input comes back.</summary>
    protected void Start(bool intro = true)
    {
        SceneManager.LoadScene("Main_Menu");
        Application.RunFrame();
        LoadingManager.Instance.LoadLevel(Scenes.Level);
        Application.RunFrames(10);
        if (intro)
        {
            Press("Submit");
            Run(3f);
        }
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

    /// <summary>An object of the loaded scenes by name, active or not.</summary>
    protected static GameObject Node(string name) => Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
        .SelectMany(r => r.GetComponentsInChildren<Transform>(true)).First(t => t.name == name).gameObject;

    /// <summary>Turns right on the ground with Horizontal, then walks forward with Vertical.</summary>
    protected static void Walk(float turnSeconds, float walkSeconds)
    {
        Input.SetAxis("Horizontal", 1);
        Run(turnSeconds);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 1);
        Run(walkSeconds);
        Input.SetAxis("Vertical", 0);
    }

    /// <summary>Puts an object on the ground at x, z and lets a few frames run.</summary>
    protected static void Move(Interactible target, float x, float z)
    {
        target.transform.position = target.Rigidbody.position = new Vector3(x, 0.15f, z);
        Run(0.3f);
    }

    /// <summary>A new object in the level, placed at a position.</summary>
    protected static GameObject Place(string name, Vector3 position, string layer = null) => Scenes.Node(name, null, position, layer);
}
