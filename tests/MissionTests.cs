// Missions: the MissionSystem, the giver, count and waypoint missions, their reward and save, and the cat.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MissionTests : Game
{
    /// <summary>
    /// Mission names used with Find and also as PlayerPrefs keys. Setting a key to 1 before Start
    /// marks that mission as already finished.
    /// </summary>
    const string Nest = "Get out of the nest", Acorn = "Bring the acorn", Cats = "Sad cats";

    static MissionGiver Giver => Object.FindObjectOfType<MissionGiver>();
    /// <summary>
    /// Searches inactive children too, so missions that are hidden after being finished can still
    /// be found.
    /// </summary>
    static Mission Find(string name) => Manager.MissionSystem.GetComponentsInChildren<Mission>(true).First(m => m.Name == name);

    static GameObject Child(Component parent, string name) => parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    static Interactible Nut => GameObject.Find("Acorn").GetComponent<Interactible>();

    /// <summary>Takes the bird to the giver and talks to it.</summary>
    static void TalkToTheGiver()
    {
        // Moves the bird to the giver's spot before pressing Interact. Every mission in these
        // tests is taken this way.
        Move(Player, 0, -2.4f);
        Press("Interact");
    }

    [Fact]
    public void CountMissionFromTheGiverPaysItsRewardAndIsSaved()
    {
        Start();
        Mission nest = Find(Nest);
        int money = Player.CurrentMoney;
        Assert.False(Node("GunShop").activeSelf);

        TalkToTheGiver();
        Assert.Same(nest, Manager.MissionSystem.CurrentMission);
        Assert.True(Giver.Animator.GetBool("Interact"));
        Assert.Equal(ActivationType.NONE, Giver.ActivationType);

        Interactible[] apples = Object.FindObjectsOfType<Interactible>().Where(i => i.Info.SubCategory == "Apple").ToArray();
        Assert.All(apples, a => Assert.True(a.Highlighted));
        // Moves two apples onto the bird, with 0.3 s after each so it can eat them.
        for (int i = 0; i < 2; i++)
        {
            apples[i].transform.position = Player.Position;
            Run(0.3f);
        }
        // Sends a notification again for an apple that was already eaten. The objective must still
        // read 2/3, so a duplicate does not count.
        UnibusEvent.Unibus.Dispatch<Interactible>("MissionNotification", apples[1]);
        Assert.Equal("Eat apples 2/3", nest.GetObjective(0));
        apples[2].transform.position = Player.Position;
        Run(0.3f);

        Assert.Equal(Mission.Status.SUCCEEDED, nest.CurrentStatus);
        Assert.Equal(money + 10, Player.CurrentMoney);
        Assert.True(Manager.SavingManager.LoadMission(Nest));
        // Once the mission is done, apples after the first three lose their highlight.
        Assert.All(apples.Skip(3), a => Assert.False(a.Highlighted));
        Assert.All(new[] { "GunShop", "AppleShop" }, shop => Assert.True(Node(shop).activeSelf
            && Manager.SavingManager.Load(Node(shop).GetComponent<PurchasableItem>())));
        // After the mission ends the giver goes back to ON_INPUT, where talking to it works again.
        Assert.Equal(ActivationType.ON_INPUT, Giver.ActivationType);
        Assert.True(Giver.Animator.GetBool("MissionEnd"));
        Assert.True(Manager.SavingManager.LoadFinishMissions());
        Assert.Empty(Errors);
    }

    [Fact]
    public void TimedCountMissionFailsWhenItsTimeRunsOutAndShowsItsPlainLines()
    {
        Start();
        var timer = new List<float>();
        UnibusEvent.Unibus.Subscribe<float>("StartTimer", timer.Add);
        // Three objectives with an offset of 2 means only the third line gets the count suffix,
        // while lines before the offset are shown plain.
        Mission nest = Find(Nest).Set("m_hasTimeLimit", true).Set("m_timeLimit", 5f).Set("m_objectiveOffset", 2)
            .Set("m_objectives", new[] { "Leave the nest", "Find the tree", "Eat apples" });

        TalkToTheGiver();
        // Taking the mission sends StartTimer once, with the 5 s limit.
        Assert.Equal(new[] { 5f }, timer);
        Assert.Equal("Find the tree", nest.GetObjective(1));
        Assert.Equal("Eat apples 0/3", nest.GetObjective(2));
        Run(5.2f);
        Assert.Equal(Mission.Status.FAILED, nest.CurrentStatus);
        // When the time runs out the mission fails and the giver can be talked to again.
        Assert.True(Giver.IsAllowed);
        Assert.Empty(Errors);
    }

    [Fact]
    public void WaypointMissionFailsWhenItsTimerRunsOutAndIsOfferedAgain()
    {
        PlayerPrefs.SetInt(Nest, 1);
        var timer = new List<string>();
        // Naming a joystick before Start makes the level show the joystick bubble.
        Input.SetJoystickNames("Pad");
        Start();
        Assert.True(Node("BubbleJoystick").activeSelf);
        UnibusEvent.Unibus.Subscribe<float>("StartTimer", t => timer.Add("start " + t));
        UnibusEvent.Unibus.Subscribe("StopTimer", () => timer.Add("stop"));
        var acorn = (MissionWaypoint)Find(Acorn);
        Assert.False(Node("Field").activeSelf);

        TalkToTheGiver();
        Assert.Same(acorn, Manager.MissionSystem.CurrentMission);
        // Validating before the bird reaches the field changes nothing: the field stays shown and
        // the nest stays hidden.
        acorn.CurrentWaypoint.ValidateWaypoint(false);
        Assert.True(Node("Field").activeSelf);
        Assert.False(Node("Nest").activeSelf);
        Run(21f);
        // 21 s pass while the mission is still STARTED, so its 20 s timer has not begun before the
        // first waypoint.
        Assert.Equal(Mission.Status.STARTED, acorn.CurrentStatus);

        Move(Player, -6, 0);
        // Reaching the field starts the 20 s timer and moves the marker from the field to the
        // nest.
        Assert.Equal(new[] { "start 20" }, timer);
        Assert.False(Node("Field").activeSelf);
        Assert.True(Node("Nest").activeSelf);
        Assert.Equal("Reach the field 1/2", acorn.GetObjective(0));
        Run(10f);
        acorn.CurrentWaypoint.ValidateWaypoint(false);
        acorn.CurrentWaypoint.ValidateWaypoint(true);
        // Neither call to validate the nest waypoint by hand moves the timer on.
        Assert.Equal(new[] { "start 20" }, timer);

        Run(10.2f);
        Assert.Equal(Mission.Status.FAILED, acorn.CurrentStatus);
        // Ten seconds plus 10.2 goes past the 20 s limit, so the mission fails, the timer is
        // stopped and the nest marker is hidden.
        Assert.Equal(new[] { "start 20", "stop" }, timer);
        Assert.False(Node("Nest").activeSelf);
        Assert.True(Node("BubbleJoystick").activeSelf);

        TalkToTheGiver();
        // Talking to the giver again restarts the same mission with the field marker back.
        Assert.Equal(Mission.Status.STARTED, acorn.CurrentStatus);
        Assert.True(Node("Field").activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AbandonedTimedMissionTakenAgainWaitsForItsFirstWaypoint()
    {
        PlayerPrefs.SetInt(Nest, 1);
        Start();
        TalkToTheGiver();
        Move(Player, -6, 0);
        Run(2f);
        Manager.MissionSystem.AbandonCurrentMission();
        Assert.Equal(Mission.Status.FAILED, Find(Acorn).CurrentStatus);

        TalkToTheGiver();
        Run(19f);
        // Once taken again, the mission holds its timer until the field is reached, so 19 s later
        // it is still running.
        Assert.Equal(Mission.Status.STARTED, Find(Acorn).CurrentStatus);
        Assert.True(Node("Field").activeSelf);
    }

    [Fact]
    public void SucceedAndAbandonLeaveAnEndedMissionAlone()
    {
        Start();
        TalkToTheGiver();
        Manager.MissionSystem.SucceedCurrentMission();
        int money = Player.CurrentMoney;
        Manager.MissionSystem.SucceedCurrentMission();
        Manager.MissionSystem.AbandonCurrentMission();
        // A second succeed and an abandon after the end pay nothing and leave the mission
        // SUCCEEDED.
        Assert.Equal(money, Player.CurrentMoney);
        Assert.Equal(Mission.Status.SUCCEEDED, Find(Nest).CurrentStatus);
        TalkToTheGiver();
        Assert.Same(Find(Acorn), Manager.MissionSystem.CurrentMission);
        Manager.MissionSystem.SucceedCurrentMission();
        Manager.MissionSystem.StartNextMission();
        Manager.MissionSystem.SucceedCurrentMission();
        // After both missions are succeeded, StartNextMission leaves no current mission.
        Assert.Null(Manager.MissionSystem.CurrentMission);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AGiverOfASingleMissionEndsIt()
    {
        Start();
        Giver.Set("m_missionName", new[] { Nest });
        TalkToTheGiver();
        Manager.MissionSystem.SucceedCurrentMission();
        Assert.Equal(Mission.Status.SUCCEEDED, Find(Nest).CurrentStatus);
        Assert.True(Giver.Animator.GetBool("MissionEnd"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void NewStartResumesAfterTheSavedMissionAndTheGiverTakesTheDelivery()
    {
        Start();
        TalkToTheGiver();
        Manager.MissionSystem.SucceedCurrentMission();
        // After a restart the finished first mission stays hidden and its bubble is not shown, so
        // the giver offers the acorn next.
        Restart();

        Assert.False(Find(Nest).gameObject.activeSelf);
        Assert.False(Node("Bubble").activeSelf);
        TalkToTheGiver();
        var acorn = (MissionWaypoint)Find(Acorn);
        Assert.Same(acorn, Manager.MissionSystem.CurrentMission);

        Move(Player, -6, 0);
        // Bringing the nut to this spot completes the acorn mission and saves it.
        Move(Nut, 3, -6);
        Assert.Equal(Mission.Status.SUCCEEDED, acorn.CurrentStatus);
        Assert.True(Manager.SavingManager.LoadMission(Acorn));

        Run(1.2f);
        // About a second after delivery the nut is parented to the farmer's hand and the giver can
        // be talked to again.
        Assert.Same(Node("FarmerHand").transform, Nut.transform.parent);
        Assert.True(Giver.IsAllowed);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheCheatSucceedsTheAcornMissionBeforeTheFieldAndTheGiverOffersTheCats()
    {
        PlayerPrefs.SetInt(Nest, 1);
        Start();
        TalkToTheGiver();
        Manager.MissionSystem.SucceedCurrentMission();
        Run(1.2f);
        // A mission succeeded by the cheat saves as done even though the nut was never delivered.
        // The nut is left without a parent.
        Assert.Null(Nut.transform.parent);
        Assert.True(Manager.SavingManager.LoadMission(Acorn));
        TalkToTheGiver();
        Assert.Same(Find(Cats), Manager.MissionSystem.CurrentMission);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CatTurnsInteractibleTalksAndIsSolvedByItsWaypoint()
    {
        PlayerPrefs.SetInt(Nest, 1);
        PlayerPrefs.SetInt(Acorn, 1);
        Start();
        NPCCat[] cats = Object.FindObjectsOfType<NPCCat>();
        Assert.All(cats, cat => Assert.False(cat.IsAllowed));

        TalkToTheGiver();
        Assert.Same(Find(Cats), Manager.MissionSystem.CurrentMission);
        // Visits the cats in name order, so each run goes through them in the same order.
        foreach (NPCCat cat in cats.OrderBy(c => c.name))
        {
            Assert.True(cat.IsAllowed);
            Assert.True(Child(cat, "QuestionMark").GetComponent<SpriteRenderer>().enabled);
            float x = cat.transform.position.x;
            Move(Player, x, -3);
            Press("Interact");
            Assert.False(cat.IsAllowed);
            // Talking to a cat turns off its interaction and shows its dialog and ball spot.
            Assert.True(Child(cat, "Dialog").activeSelf && Child(cat, "BallSpot").activeSelf);

            // Each cat has its own acorn, found by the cat's name plus "Acorn". Bringing it to the
            // cat hides the spot and shows the happy sprite.
            Move(GameObject.Find(cat.name + "Acorn").GetComponent<Interactible>(), x, -7);
            Assert.False(Child(cat, "BallSpot").activeSelf);
            Assert.True(Child(cat, "Happy").GetComponent<SpriteRenderer>().enabled);
        }
        Assert.Equal(Mission.Status.SUCCEEDED, Find(Cats).CurrentStatus);
        Assert.False(Giver.IsAllowed);

        Restart();
        // After a restart the giver stays unavailable, so the finished state is read back from the
        // save.
        Assert.False(Giver.IsAllowed);
        Assert.Empty(Errors);
    }
}
