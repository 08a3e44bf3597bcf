// Missions: the MissionSystem, the giver, count and waypoint missions, their reward and save, and the cat.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MissionTests : Game
{
    const string Nest = "Get out of the nest", Acorn = "Bring the acorn", Cats = "Sad cats";

    public MissionTests()
    {
        SceneManager.RegisterScene(Scenes.Level, () => { Scenes.BuildLevel(); BuildNpcs(); });
        SceneManager.RegisterScene("Main_Logic_Scene", () => { Scenes.BuildMainLogic(); BuildMissions(); });
    }

    static Waypoint MakeWaypoint(string name, Transform parent, Vector3 position, bool disableOnStart, params ObjectInfo[] expected)
    {
        GameObject node = Scenes.Node(name, parent, position, "Interaction");
        Scenes.Box<BoxCollider>(node, Vector3.one * 2f, true);
        return node.AddComponent<Waypoint>().Set("m_disableOnStart", disableOnStart).Set("m_expectObjects", expected.Length > 0)
            .Set("m_expectedObjectInfo", expected);
    }

    static void BuildMissions()
    {
        Transform system = SceneManager.GetSceneByName("Main_Logic_Scene").GetRootGameObjects().First(r => r.name == "MissionSystem").transform;
        GameObject shop = Scenes.Node("Shop");
        shop.SetActive(false);
        shop.AddComponent<PurchasableItem>().Set("m_prefab", Assets.Gun.GetComponent<Gun>());
        Transform nest = system.GetChild(0);
        nest.GetComponent<MissionCount>().Set("m_gameObjectsToEnable", new[] { shop }).Set("m_birdCoinReward", 20);
        Scenes.Node("AppleMarks", nest).SetActive(false);

        Transform acorn = Scenes.Node(Acorn, system).transform;
        acorn.gameObject.AddComponent<MissionWaypoint>().Set("m_name", Acorn).Set("m_objectives", new[] { "Reach the field", "Bring the acorn" })
            .Set("m_hasTimeLimit", true).Set("m_timeLimit", 5f).Set("m_locaters", new GameObject[0]).Set("m_gameObjectsToEnable", new GameObject[0]);
        MakeWaypoint("Field", acorn, new Vector3(0, 0.5f, -6), false);
        MakeWaypoint("Nest", acorn, new Vector3(6, 0.5f, -6), false, Scenes.Info(Category.FOOD, "Acorn"));

        Scenes.Node(Cats, system).AddComponent<MissionCount>().Set("m_name", Cats).Set("m_objectives", new[] { "Cheer the cats" })
            .Set("m_trackedObjectsInfo", new[] { Scenes.Info(Category.ENVIRONMENT, "Cat") }).Set("m_gameObjectsToEnable", new GameObject[0]);
    }

    static void BuildNpcs()
    {
        GameObject farmer = Scenes.Node("Farmer", null, new Vector3(0, 0.25f, 1f), "Interaction");
        Scenes.Box<BoxCollider>(farmer, Vector3.one * 0.5f);
        farmer.AddComponent<MissionGiver>().Set("m_missionName", new[] { Nest, Acorn, Cats }).Set("m_info", Scenes.Info(Category.ENVIRONMENT, "Farmer"))
            .Set("m_activationType", ActivationType.ON_INPUT).Set("m_collider", farmer).Set("m_animator", farmer.AddComponent<Animator>())
            .Set("m_pickUpTransform", Scenes.Node("FarmerHand", farmer.transform, new Vector3(0.3f, 0.5f, 0)).transform)
            .Set("m_dialogBubble", Scenes.Node("Bubble", farmer.transform)).Set("m_dialogBubbleJoystick", Scenes.Node("BubbleJoystick", farmer.transform));

        GameObject cat = Scenes.Node("Cat", null, new Vector3(10, 0.25f, 0), "Interaction");
        Scenes.Box<BoxCollider>(cat, Vector3.one * 0.5f);
        GameObject dialog = Scenes.Node("Dialog", cat.transform);
        var happy = Scenes.Node("Happy", dialog.transform).AddComponent<SpriteRenderer>();
        happy.enabled = false;
        Waypoint spot = MakeWaypoint("BallSpot", cat.transform, new Vector3(0, 0.25f, -4), true, Scenes.Info(Category.FOOD, "Acorn"));
        spot.Set("m_parentInteractible", cat.AddComponent<NPCCat>().Set("m_info", Scenes.Info(Category.ENVIRONMENT, "Cat")).Set("m_isAllowed", false)
            .Set("m_activationType", ActivationType.ON_INPUT).Set("m_collider", cat).Set("m_dialogBox", dialog).Set("m_waypoint", spot.gameObject)
            .Set("m_ballSprite", Scenes.Node("Ball", dialog.transform).AddComponent<SpriteRenderer>()).Set("m_happySprite", happy)
            .Set("m_questionMarkSprite", Scenes.Node("QuestionMark", cat.transform).AddComponent<SpriteRenderer>()));
        dialog.SetActive(false);
    }

    static MissionGiver Giver => Object.FindObjectOfType<MissionGiver>();
    static Mission Find(string name) => Manager.MissionSystem.GetComponentsInChildren<Mission>(true).First(m => m.Name == name);
    static GameObject Node(string name) => Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
        .SelectMany(r => r.GetComponentsInChildren<Transform>(true)).First(t => t.name == name).gameObject;

    static void Move(Interactible target, float x, float z)
    {
        target.transform.position = target.Rigidbody.position = new Vector3(x, 0.15f, z);
        Run(0.3f);
    }

    static Interactible Nut => GameObject.Find("Acorn").GetComponent<Interactible>();

    [Fact]
    public void CountMissionFromTheGiverPaysItsRewardAndIsSaved()
    {
        Start();
        Mission nest = Find(Nest);
        int money = Player.CurrentMoney;

        Press("Interact");
        Assert.Same(nest, Manager.MissionSystem.CurrentMission);
        Assert.True(Giver.Animator.GetBool("Interact"));
        Assert.Equal(ActivationType.NONE, Giver.ActivationType);
        Assert.True(Node("AppleMarks").activeSelf);

        Interactible[] apples = Object.FindObjectsOfType<Interactible>().Where(i => i.Info.SubCategory == "Apple").ToArray();
        Assert.All(apples, a => Assert.True(a.Highlighted));
        for (int i = 0; i < 2; i++)
        {
            apples[i].transform.position = Player.Position;
            Run(0.3f);
        }
        UnibusEvent.Unibus.Dispatch<Interactible>("MissionNotification", apples[1]);
        Assert.Equal("Eat apples 2/3", nest.GetObjective(0));
        apples[2].transform.position = Player.Position;
        Run(0.3f);

        Assert.Equal(Mission.Status.SUCCEEDED, nest.CurrentStatus);
        Assert.Equal(money + 20, Player.CurrentMoney);
        Assert.True(Manager.SavingManager.LoadMission(Nest));
        Assert.False(Node("AppleMarks").activeSelf);
        Assert.All(apples.Skip(3), a => Assert.False(a.Highlighted));
        Assert.True(Node("Shop").activeSelf);
        Assert.True(Manager.SavingManager.Load(Node("Shop").GetComponent<PurchasableItem>()));
        Assert.Equal(ActivationType.ON_INPUT, Giver.ActivationType);
        Assert.True(Giver.Animator.GetBool("MissionEnd"));
        Assert.True(Manager.SavingManager.LoadFinishMissions());
        Assert.Empty(Errors);
    }

    [Fact]
    public void WaypointMissionFailsWhenItsTimerRunsOutAndIsOfferedAgain()
    {
        PlayerPrefs.SetInt(Nest, 1);
        var timer = new List<string>();
        Start();
        Input.SetJoystickNames("Pad");
        UnibusEvent.Unibus.Subscribe<float>("StartTimer", t => timer.Add("start " + t));
        UnibusEvent.Unibus.Subscribe("StopTimer", () => timer.Add("stop"));
        var acorn = (MissionWaypoint)Find(Acorn);
        Assert.False(Node("Field").activeSelf);

        Press("Interact");
        Assert.Same(acorn, Manager.MissionSystem.CurrentMission);
        Assert.True(Node("Field").activeSelf);
        Assert.False(Node("Nest").activeSelf);
        Run(6f);
        Assert.Equal(Mission.Status.STARTED, acorn.CurrentStatus);

        Move(Player, 0, -6);
        Assert.Equal(new[] { "start 5" }, timer);
        Assert.False(Node("Field").activeSelf);
        Assert.True(Node("Nest").activeSelf);
        Assert.Equal("Reach the field 1/2", acorn.GetObjective(0));

        Run(5.2f);
        Assert.Equal(Mission.Status.FAILED, acorn.CurrentStatus);
        Assert.Equal(new[] { "start 5", "stop" }, timer);
        Assert.False(Node("Nest").activeSelf);
        Assert.True(Node("BubbleJoystick").activeSelf);

        Move(Player, 0, 0);
        Press("Interact");
        Assert.Equal(Mission.Status.STARTED, acorn.CurrentStatus);
        Assert.True(Node("Field").activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AbandonedTimedMissionTakenAgainWaitsForItsFirstWaypoint()
    {
        PlayerPrefs.SetInt(Nest, 1);
        Start();
        Press("Interact");
        Move(Player, 0, -6);
        Run(2f);
        Manager.MissionSystem.AbandonCurrentMission();
        Assert.Equal(Mission.Status.FAILED, Find(Acorn).CurrentStatus);

        Move(Player, 0, 0);
        Press("Interact");
        Run(4f);
        Assert.Equal(Mission.Status.STARTED, Find(Acorn).CurrentStatus);
        Assert.True(Node("Field").activeSelf);
    }

    [Fact]
    public void SucceedAndAbandonLeaveAnEndedMissionAlone()
    {
        Start();
        Press("Interact");
        Manager.MissionSystem.SucceedCurrentMission();
        int money = Player.CurrentMoney;
        Manager.MissionSystem.SucceedCurrentMission();
        Manager.MissionSystem.AbandonCurrentMission();
        Assert.Equal(money, Player.CurrentMoney);
        Assert.Equal(Mission.Status.SUCCEEDED, Find(Nest).CurrentStatus);
        Press("Interact");
        Assert.Same(Find(Acorn), Manager.MissionSystem.CurrentMission);
        Assert.Empty(Errors);
    }

    [Fact]
    public void NewStartResumesAfterTheSavedMissionAndTheGiverTakesTheDelivery()
    {
        Start();
        Press("Interact");
        Manager.MissionSystem.SucceedCurrentMission();
        Restart();

        Assert.False(Find(Nest).gameObject.activeSelf);
        Assert.False(Node("Bubble").activeSelf);
        Press("Interact");
        var acorn = (MissionWaypoint)Find(Acorn);
        Assert.Same(acorn, Manager.MissionSystem.CurrentMission);

        Move(Player, 0, -6);
        Move(Nut, 6, -6);
        Assert.Equal(Mission.Status.SUCCEEDED, acorn.CurrentStatus);
        Assert.True(Manager.SavingManager.LoadMission(Acorn));

        Run(1.2f);
        Assert.Same(Node("FarmerHand").transform, Nut.transform.parent);
        Assert.True(Giver.IsAllowed);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CatTurnsInteractibleTalksAndIsSolvedByItsWaypoint()
    {
        PlayerPrefs.SetInt(Nest, 1);
        PlayerPrefs.SetInt(Acorn, 1);
        Start();
        NPCCat cat = Object.FindObjectOfType<NPCCat>();
        Assert.False(cat.IsAllowed);

        Press("Interact");
        Assert.Same(Find(Cats), Manager.MissionSystem.CurrentMission);
        Assert.True(cat.IsAllowed);
        Assert.True(Node("QuestionMark").GetComponent<SpriteRenderer>().enabled);

        Move(Player, 10, -1);
        Press("Interact");
        Assert.False(cat.IsAllowed);
        Assert.True(Node("Dialog").activeSelf);
        Assert.True(Node("BallSpot").activeSelf);

        Move(Nut, 10, -4);
        Assert.False(Node("BallSpot").activeSelf);
        Assert.True(Node("Happy").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(Mission.Status.SUCCEEDED, Find(Cats).CurrentStatus);
        Assert.False(Giver.IsAllowed);

        Restart();
        Assert.False(Giver.IsAllowed);
        Assert.Empty(Errors);
    }
}
