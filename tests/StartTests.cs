/*
 * Checks the two ways a level comes up: loaded through the menu flow with its scenes side by side,
 * or as a single scene whose game manager spawns the player itself. Both ways must end with a
 * grounded bird and five pooled apples in the level.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : Game
{
    [Fact]
    public void LoadLevelLoadsTheScenesSpawnsTheBirdAndTellsScenesLoaded()
    {
        Start();

        var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();
        Assert.Equal(new[] { "Main_Menu", Scenes.Level, "Main_Logic_Scene", "UI_Scene" }, scenes);
        // Apart from the spawned bird, the first scene keeps only its loading screen as a root
        // object.
        Assert.Equal(new[] { "LoadingScreen" }, SceneManager.GetSceneAt(0).GetRootGameObjects().Where(r => r.name != "Bird(Clone)").Select(r => r.name));

        Bird bird = Player;
        Assert.NotNull(bird);
        Assert.True(Vector3.Distance(GameObject.Find("SpawnPoint").transform.position, bird.Position) < 0.01f);
        Assert.True(bird.IsOnGround);
        // The bird's view is an instance of its own, parented under the bird, and not the prefab's
        // view.
        Assert.NotSame(Assets.Bird.GetComponent<Bird>().View, bird.View);
        Assert.Same(bird.transform, bird.View.transform.parent);
        Assert.Same(bird, bird.InteractionHandler.GetComponentInParent<Bird>());

        // ScenesLoaded was told: the level's acorn ran OnStart.
        Assert.Same(Manager, Object.FindObjectOfType<Acorn>().Get("m_gameManager"));
        // The pools were made (five apples) and the level's spawner took its apples from them on ScenesLoaded.
        Assert.Equal(5, Object.FindObjectsOfType<Interactible>().Count(i => i.Info.SubCategory == "Apple"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void GameManagerWithSpawnPlayerOnStartStartsOneSceneByItself()
    {
        // There is no Start call here: the registered scene builds only the level and the main
        // logic, so the spawn flag alone must produce the bird and the pooled apples.
        SceneManager.RegisterScene("Solo", () =>
        {
            Scenes.BuildLevel();
            Scenes.BuildMainLogic().Set("m_spawnPlayerOnStart", true);
        });
        SceneManager.LoadScene("Solo");
        Application.RunFrames(3);

        Assert.NotNull(Player);
        Assert.True(Player.IsOnGround);
        Assert.Equal(5, Object.FindObjectsOfType<Interactible>().Count(i => i.Info.SubCategory == "Apple"));
    }
}
