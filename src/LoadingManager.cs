/*
 * Handles the move from the menu into the game. A load request shows the loading screen and starts
 * a coroutine that additively loads the chosen stage scene, then the main logic scene, then the UI
 * scene. It then destroys the menu scene's other roots, initializes the game manager and
 * broadcasts "ScenesLoaded". A flag drops any second load request while one is running. Other
 * methods back the menu buttons: deleting saved preferences, quitting, opening a web page and
 * setting a cheat flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System.Collections;

public class LoadingManager : Singleton<LoadingManager>
{
    [SerializeField]
    CanvasGroup m_loadingScreen;

    [SerializeField]
    Image m_loadingBarFill;

    [SerializeField]
    Button m_deleteSaveButton;

    [SerializeField]
    Text m_deleteSaveText;

    [SerializeField]
    Text m_startGameText;

    bool m_levelLoading;

	void Start ()
    {
        SetButtons();
	}

    void SetButtons()
    {
        // When the saved key is absent, the delete button is hidden and the start text is
        // replaced. When the key is present, this method changes nothing, so both keep their
        // Inspector state.
        if (!PlayerPrefs.HasKey("Get out of the nest"))
        {
            m_deleteSaveButton.gameObject.SetActive(false);
            m_startGameText.text = "Start game";
        }
    }

    Scene GetScene(string sceneName)
    {
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name == sceneName)
            {
                return scene;
            }
        }
        // A default Scene is returned when no loaded scene has this name.
        return new Scene();
    }
	
	//Load the main scene of the selected stage
    public void LoadLevel(string sceneName)
    {
        if (m_levelLoading)
        {
            return;
        }
        m_levelLoading = true;

        m_loadingScreen.alpha = 1;

        StartCoroutine(LoadGame(sceneName));
        AnalyticsEvent.GameStart();        
    }

    IEnumerator LoadGame(string sceneName)
    {
        AsyncOperation level = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        // Holding activation makes progress stop at 0.9, which Unity reports once loading is
        // complete but activation is pending. Reaching that value is what releases activation
        // below.
        level.allowSceneActivation = false;

        while (!level.isDone)
        {
            m_loadingBarFill.fillAmount = level.progress;
            if (level.progress >= 0.9f)
            {
                level.allowSceneActivation = true;                
                break;
            }
            yield return null;
        }

        // The logic scene starts loading only after the stage scene has been allowed to activate.
        AsyncOperation mainLogicScene = SceneManager.LoadSceneAsync("Main_Logic_Scene", LoadSceneMode.Additive);
        mainLogicScene.allowSceneActivation = false;

        while (!mainLogicScene.isDone)
        {
            if (mainLogicScene.progress >= 0.9f)
            {
                mainLogicScene.allowSceneActivation = true;                
            }
            yield return null;
        }

        SceneManager.LoadSceneAsync("UI_Scene", LoadSceneMode.Additive);
        CleanMasterScene();
        GameManager.Instance.Init();        

        m_levelLoading = false;

        UnibusEvent.Unibus.Dispatch("ScenesLoaded");
    }

    public void ReloadGame(bool showMenu = false)
    {
        Time.timeScale = 1;

        SceneManager.LoadScene("Main_Menu");
    }

    //Cleaning up the master scene from previous stage load.
    void CleanMasterScene()
    {        
        // Any root whose name contains "Loading" is kept. Every other root of the menu scene is
        // destroyed immediately, before the game manager is initialized.
        GameObject[] masterSceneObjects = GetScene("Main_Menu").GetRootGameObjects();
        for(int i=0; i < masterSceneObjects.Length; i++)
        {
            if(masterSceneObjects[i].name.Contains("Loading"))
            {
                continue;
            }
            DestroyImmediate(masterSceneObjects[i]);
        }
    }

    public void DeleteSaveData()
    {
        PlayerPrefs.DeleteAll();
        SetButtons();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void OpenWebPage(string url)
    {
        Utils.OpenURL(url);
    }

    public void UnlockCheats()
    {
        PlayerPrefs.SetInt("Cheats", 1);
    }
}
