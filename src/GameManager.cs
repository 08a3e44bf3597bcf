/*
 * Central singleton that holds references to the game's managers, camera, player and toggle
 * options, and exposes them through read-only properties. Init spawns the player and looks up the
 * scene's mission system and cutscene manager. It then initialises the camera, post-processing,
 * pooler and achievements in that order. Start runs Init by itself only when spawnPlayerOnStart is
 * set. Debug text goes out as DebugText events. Options are found by normalised name in a list
 * edited in the inspector.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    [SerializeField]
    private bool m_spawnPlayerOnStart;

    [Header("Managers"), SerializeField]
    private LayerManager m_layerManager;

    [SerializeField]
    private PoolerManager m_poolerManager;
    [SerializeField]
    private InputManager m_inputManager;
    [SerializeField]
    private SoundManager m_soundManager;
    [SerializeField]
    private VFXManager m_vfxManager;
    [SerializeField]
    private SavingManager m_savingManager;
    [SerializeField]
    private AchievementManager m_achievementManager;
    /// <summary>
    /// Filled at runtime by Init, not assigned in the inspector.
    /// </summary>
    [SerializeField, ReadOnly] private MissionSystem m_missionSystem;
    [SerializeField, ReadOnly] private CutSceneManager m_cutSceneManager;
	
    [Header("Camera"), SerializeField] private CameraController m_cameraController;
    [SerializeField] private PostProcessingManager m_postProcessManager;
	
    // PLAYER
    [Header("Player"), SerializeField] private Bird m_birdPrefab;
    private Bird m_player;
	
    // Options
    [Header("Options")]
    [SerializeField] private List<Option> m_options = new List<Option>();

    public LayerManager LayerManager { get => m_layerManager; }
    public PoolerManager PoolerManager { get => m_poolerManager; }
    public InputManager InputManager { get => m_inputManager; }
    public SoundManager SoundManager { get => m_soundManager; }
    public VFXManager VFXManager { get => m_vfxManager; }
    public SavingManager SavingManager { get => m_savingManager; }
    public AchievementManager AchievementManager { get => m_achievementManager; }
    public MissionSystem MissionSystem { get => m_missionSystem; }
    public CutSceneManager CutSceneManager { get => m_cutSceneManager; }
    public CameraController CameraController { get => m_cameraController; }
    public PostProcessingManager PostProcessManager { get => m_postProcessManager; }
    public Bird Player { get => m_player; }
    public List<Option> Options { get => m_options; }

    private void Start()
    {
        // With the flag set, the scene initialises itself and dispatches ScenesLoaded without
        // waiting for another caller to run Init. The log says the flag must be cleared before a
        // build.
        if (m_spawnPlayerOnStart)
        {
            Debug.Log("Before Build : Deactivate spawnPlayerOnStart on the game Manager", gameObject);
            Init();
            UnibusEvent.Unibus.Dispatch("ScenesLoaded");
        }
    }
  
    // Appeler après l'ajout de toutes les scènes additives à la scène principale
    public void Init()
    {
        // The player is spawned first, so Player already returns the new bird while the managers
        // below initialise.
        SpawnPlayer();
        GetMissionAndCutSceneManager();

        m_cameraController.Init();
        m_postProcessManager.Init();
        m_poolerManager.Init();
	    
        m_achievementManager.Init();
    }

    private void GetMissionAndCutSceneManager()
    {
        m_missionSystem = MissionSystem.Instance;
        // Without a mission system the cutscene manager is not looked up either, so
        // CutSceneManager stays null.
        if (m_missionSystem == null)
        {
            Debug.Log("No Mission system in this scene");
            return;
        }
        m_missionSystem.Init(this);
	    
        m_cutSceneManager = FindObjectOfType<CutSceneManager>();
        if(m_cutSceneManager == null)
        {
            return;
        }
        m_cutSceneManager.GameManager = this;
    }

    //Instantiation du player, a effectuer a l'entre de la scène de jeu
    private void SpawnPlayer()
    {
        // The bird is created 100 units above the origin and receives this manager. It is then
        // moved to the transform of the scene object named SpawnPoint.
        m_player = Instantiate(m_birdPrefab, Vector3.up * 100, Quaternion.identity);
        m_player.Init(this);
        m_player.Teleport(GameObject.Find("SpawnPoint").GetComponent<Transform>());
    }
    public void QuitGame()
    {
        Application.Quit();
    }

    public void ReloadGame()
    {
        LoadingManager.Instance.ReloadGame();
    }

    public void Log(string text)
    {
        DebugTextData data = new DebugTextData(text, Color.white, 2f);
        UnibusEvent.Unibus.Dispatch("DebugText", data);
    }

    public void Log(string text, Color color, float displayTime = 2f)
    {
        DebugTextData data = new DebugTextData(text, color, displayTime);
        UnibusEvent.Unibus.Dispatch("DebugText", data);
    }

    public bool GetOption(string optionName)
    {
        // The name goes through Utils.UpperCaseFirst, then an exact ordinal compare against each
        // option name; the first match wins.
        optionName = Utils.UpperCaseFirst(optionName);
        for(int i = 0; i < m_options.Count; i++)
        {
            if(m_options[i].Name == optionName)
            {
                return m_options[i].State;
            }
        }
        // A missing option logs an error and reads as false instead of throwing.
        Debug.LogError("The option: " + optionName + " is not in the option list");
        return false;
    }

    public void SetOption(string optionName, bool newState)
    {
        optionName = Utils.UpperCaseFirst(optionName);
        for (int i = 0; i < m_options.Count; i++)
        {
            if (m_options[i].Name == optionName)
            {
                // Option is a class, so setting State through the list element changes the stored
                // option itself.
                m_options[i].State = newState;
                return;
            }
        }
        // An unknown name logs an error and leaves every option unchanged.
        Debug.LogError("The option: " + optionName + " is not in the option list");
    }
}

/// <summary>
/// Immutable payload for DebugText events, carrying the message, colour and display time.
/// </summary>
public struct DebugTextData
{
    private string m_text;
    private Color m_color;
    private float m_displayTime;

    public string Text { get => m_text; }
    public Color Color { get => m_color; }
    public float DisplayTime { get => m_displayTime; }

    public DebugTextData(string text, Color color, float displayTime)
    {
        m_text = text;
        m_color = color;
        m_displayTime = displayTime;
    }
}

/// <summary>
/// Named boolean setting edited in the inspector. The name is read-only at runtime, while the state
/// can be changed.
/// </summary>
[System.Serializable]
public class Option
{
    [SerializeField] private string m_name;
    [SerializeField] private bool m_state;

    public string Name { get => m_name; }
    public bool State { get => m_state; set => m_state = value; }
}
