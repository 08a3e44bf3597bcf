/*
 * Exercises the street's spline walkers, pedestrians and cars, through spawning, looping and
 * pooled modes and through the ways the bird and bullets hurt them. Events of interest are
 * recorded in order in m_told, so several tests assert the exact sequence of tags and
 * "SubCategory:Note" notifications. StartStill stretches the spawners' Duration to 1e6 s, so
 * walkers barely move and stay where a bird, bullet or explosion is aimed at them. Rewards are
 * counted either from the player's money alone or, while coins are still flying, together with the
 * coins lying in the world.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StreetTests : Game
{
    readonly List<string> m_told = new List<string>();

    static SplineWalkersSpawner Spawner(string name) => GameObject.Find(name).GetComponent<SplineWalkersSpawner>();

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.5f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);

    void Listen(params string[] tags)
    {
        foreach (string tag in tags)
        {
            UnibusEvent.Unibus.Subscribe(tag, () => m_told.Add(tag));
        }
        // Mission notifications are recorded as "SubCategory:Note", for example "Car:Destroy" once
        // a car explodes.
        UnibusEvent.Unibus.Subscribe<Interactible>("MissionNotification", i => m_told.Add(i.Info.SubCategory + ":" + i.Info.Note));
    }

    /// <summary>Starts the level with the street's walkers standing still.</summary>
    void StartStill()
    {
        Start();
        // Duration is the time one pass along the spline takes, as the looping case shows, so 1e6
        // seconds keeps the walkers nearly still.
        Spawner("Pedestrians").Duration = Spawner("Cars").Duration = 1e6f;
    }

    [Fact]
    public void WalkersAreSpreadAlongTheSplineOneAFrameAndWalkItFacingForwardAtTheSpawnersOffset()
    {
        Start(false);
        SplineWalkersSpawner people = Spawner("Pedestrians");
        Assert.Equal(3, people.SplineWalkers.Count);
        Assert.Equal(2, Spawner("Cars").SplineWalkers.Count);

        // SpawnWalkers starts over with one walker and adds one per frame until all three are
        // back: 1 at first, 2 after one frame, 3 after three more.
        people.SpawnWalkers();
        Assert.Single(people.SplineWalkers);
        Application.RunFrame();
        Assert.Equal(2, people.SplineWalkers.Count);
        Application.RunFrames(3);
        SplineWalker[] walkers = people.SplineWalkers.ToArray();
        Assert.Equal(3, walkers.Distinct().Count());
        for (int i = 0; i < 3; i++)
        {
            // Walker i sits at the fraction i/3 of the spline (0, 1/3 and 2/3) and faces along the
            // spline's direction there.
            Near(people.Spline.GetPoint(i / 3f), walkers[i].transform.position);
            Near(people.Spline.GetDirection(i / 3f), walkers[i].transform.forward, 0.01f);
        }

        float[] before = walkers.Select(w => w.transform.position.z).ToArray();
        Run(1f);
        Assert.All(walkers.Select((w, i) => w.transform.position.z - before[i]), moved => Assert.InRange(moved, 0.3f, 3f));

        // The "Flying cars" option raises the cars by 50, not the pedestrians.
        Object.FindObjectOfType<OptionMenu>().ToggleFlyingCars(true);
        Application.RunFrame();
        // After one frame, cars ride at y = 50 while pedestrians stay at 0.
        Assert.All(Object.FindObjectsOfType<SplineWalker>(), w => Assert.Equal(w.name == "Car(Clone)" ? 50f : 0f, w.transform.position.y, 3));
        Assert.Empty(Errors);
    }

    [Fact]
    public void LoopWalkersStartOverAtTheEnd()
    {
        Start(false);
        SplineWalkersSpawner people = Spawner("Pedestrians");
        people.Duration = 2f;
        SplineWalker[] walkers = people.SplineWalkers.ToArray();

        Run(1f);

        Assert.Equal(walkers, people.SplineWalkers);
        Assert.All(walkers, w => Assert.True(w.gameObject.activeInHierarchy));
        // With a 2 s pass, one second moves each walker half the spline. Walker 0 goes from 0 to
        // 0.5; walker 2 goes from 2/3 to 7/6, which wraps to 1/6 instead of leaving the list.
        Near(people.Spline.GetPoint(0.5f), walkers[0].transform.position, 1f);
        Near(people.Spline.GetPoint(1f / 6f), walkers[2].transform.position, 1f);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PoolWalkersGoBackToTheirPoolAtTheEndAndComeBackEverySpawningRateUpToAmountY()
    {
        Start();
        SplineWalkersSpawner people = Spawner("Pedestrians");
        people.Mode = SplineWalkerMode.Pool;
        people.Duration = 1f;
        SplineWalker[] walkers = people.SplineWalkers.ToArray();

        Run(0.5f);
        // With a 1 s pass, walker 2 starting at 2/3 passes the end after 0.5 s (2/3 + 0.5 > 1) and
        // goes back to its pool, leaving the first two. By 1.1 s, walker 1 (1/3 + 1.1 > 1) and
        // walker 0 have ended too.
        Assert.Equal(walkers.Take(2), people.SplineWalkers);
        Assert.False(walkers[2].gameObject.activeSelf);

        Run(0.6f);
        Assert.Empty(people.SplineWalkers);
        Assert.All(walkers, w => Assert.False(w.gameObject.activeSelf));

        people.Duration = 1e6f;
        Run(1f);
        // After a second with no walkers, one is taken back from the same pool and placed at the
        // spline's start.
        SplineWalker next = Assert.Single(people.SplineWalkers);
        Assert.Contains(next, walkers);
        Near(people.Spline.GetPoint(0f), next.transform.position, 0.01f);

        people.Set("m_spawningRate", 0.1f);
        Run(2f);
        // At one walker per 0.1 s, two seconds would allow 20 walkers, yet the count stops at 5.
        Assert.Equal(5, people.SplineWalkers.Count);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PooOnAPedestrianDropsItsItemPaysACoinAndStopsItFor4AndAHalfSeconds()
    {
        // With no guns listed, a pedestrian takes one of its items.
        Assets.Agent.GetComponent<Agent>().Set("m_gunPrefabs", new Interactible[0]).Set("m_gunProbability", 1f);
        StartStill();
        Listen("HumanPood");
        var sounds = new List<SoundData>();
        UnibusEvent.Unibus.Subscribe<SoundData>("PlaySound", s => sounds.Add(s));
        var agent = (Agent)Spawner("Pedestrians").SplineWalkers[1].Interactible;
        Interactible gun = agent.CarriedObject;
        Assert.NotNull(gun);
        void PooOn()
        {
            Player.FoodEaten = 10f;
            Player.Rigidbody.position = agent.transform.position + new Vector3(0, 1.7f, 0);
            Input.SetAxis("Poo", 1f);
            Application.RunFrames(2);
            Input.SetAxis("Poo", 0f);
        }
        PooOn();
        Money coin = null;
        // The coin appears some frames after the hit, so up to 30 frames are run while looking for
        // it.
        for (int i = 0; i < 30 && coin == null; i++)
        {
            Application.RunFrame();
            coin = Object.FindObjectOfType<Money>();
        }
        Near(agent.transform.position, coin.transform.position, 2f);
        Run(0.5f);

        Assert.Null(agent.CarriedObject);
        Assert.Null(gun.transform.parent);
        Assert.Equal(new[] { agent.Info.SubCategory + ":Poo", "HumanPood" }, m_told);
        Assert.Contains(sounds, s => s.SoundPack == Assets.Hurt);
        Run(2f);
        // Waiting 2 s more lets the coin reach the bird and pay its 1.
        Assert.Equal(1, Player.CurrentMoney);

        // Stopped until 4.5 s after the hit, then it walks on.
        Spawner("Pedestrians").Duration = 10f;
        Vector3 stopped = agent.transform.position;
        // By now 2.5 s have passed since the hit (0.5 + 2). Another 1.5 s makes 4 s, and the
        // pedestrian is still stopped; 1 s after that makes 5 s, past 4.5, so with a 10 s pass it
        // moves more than 1 unit in z.
        Run(1.5f);
        Near(stopped, agent.transform.position, 0.001f);
        Run(1f);
        Assert.True(agent.transform.position.z > stopped.z + 1f);

        // Pood on while dancing, it is pood on again once the music has stopped.
        Spawner("Pedestrians").Duration = 1e6f;
        agent.OnBoomboxEnter();
        PooOn();
        Run(1f);
        agent.OnBoomboxExit();
        // The note is cleared so that only the second hit, made after the music has stopped, can
        // set it to "Poo".
        agent.Info.Note = "";
        PooOn();
        Run(1f);
        Assert.Equal("Poo", agent.Info.Note);
        Assert.Empty(Errors);
    }

    [Fact]
    public void APedestrianIsHitOrFallsByTheBirdsSpeedAndABulletKillsItPayingOnlyNearThePlayer()
    {
        StartStill();
        Listen("HumanKilled");
        Agent[] people = Spawner("Pedestrians").SplineWalkers.Select(w => (Agent)w.Interactible).ToArray();
        // Adds the money already paid to the value of coins still in the world, so a reward counts
        // before its coins reach the bird.
        int Paid() => Player.CurrentMoney + Object.FindObjectsOfType<Money>().Sum(m => (int)m.Get("m_value"));

        void Strike(Agent agent, float speed, int paid, float impact)
        {
            // The bird starts 1.5 to the left of and 1 above the pedestrian, flies at it along x,
            // and the result is read after 0.2 s.
            Player.Rigidbody.position = agent.transform.position + new Vector3(-1.5f, 1f, 0);
            Player.Rigidbody.velocity = new Vector3(speed, 0, 0);
            Run(0.2f);
            Assert.Equal(paid, Paid());
            Assert.Equal(impact, agent.Animator.GetFloat("ImpactDirection"), 2);
        }
        // At speed 4 nothing happens and nothing is paid. At 10 the pedestrian is hit, paying 1
        // coin with ImpactDirection 0. At 20 a second pedestrian falls, paying one more with
        // ImpactDirection 1.
        Strike(people[1], 4f, 0, 0f);
        Strike(people[1], 10f, 1, 0f);
        Strike(people[2], 20f, 2, 1f);

        // Out of the reward distance (50), a killed pedestrian pays nothing.
        Player.Rigidbody.position = new Vector3(-20, 0.2f, 30);
        // i takes the values 0 and 2, so the first and third pedestrians are shot. Each shot adds
        // two entries to m_told, so Skip(i) keeps only the current shot's pair.
        for (int i = 0; i < 3; i += 2)
        {
            var bullet = (Projectile)Manager.PoolerManager.GetItemFromPool(Assets.Bullet);
            bullet.Rigidbody.position = people[i].transform.position + new Vector3(2, 1, 0);
            bullet.Rigidbody.velocity = new Vector3(-30, 0, 0);
            Run(0.2f);
            Assert.True(people[i].Animator.GetBool("Die") && people[i].Rigidbody.isKinematic && !people[i].SplineWalker.enabled);
            Assert.Equal(new[] { people[i].Info.SubCategory + ":Shot", "HumanKilled" }, m_told.Skip(i));
        }
        Assert.Equal(12, Paid());
        Assert.Empty(Errors);
    }

    [Fact]
    public void BulletsDetachACarDamageItAndItsExplosionKillsThePedestriansAround()
    {
        StartStill();
        Listen("HumanKilled", "VehicleDestroyed");
        var effects = new List<VFXData>();
        UnibusEvent.Unibus.Subscribe<VFXData>("PlayVFX", v => effects.Add(v));
        SplineWalkersSpawner cars = Spawner("Cars");
        Vehicle car = (Vehicle)cars.SplineWalkers[1].Interactible;
        Agent[] people = Spawner("Pedestrians").SplineWalkers.Select(w => (Agent)w.Interactible).ToArray();

        for (int i = 0; i < 2; i++)
        {
            var bullet = (Projectile)Manager.PoolerManager.GetItemFromPool(Assets.Bullet);
            bullet.Rigidbody.position = car.transform.position + new Vector3(3, 0.5f, 0);
            bullet.Rigidbody.velocity = new Vector3(-30, 0, 0);
            Run(0.2f);
            Assert.False(bullet.gameObject.activeSelf);
            Assert.False(car.SplineWalker.enabled);
            Assert.False(car.Rigidbody.isKinematic);
        }
        // Detached, it drops its three coins; 25 and 25 bring it to the threshold (0.5), where a one-second countdown eats the rest.
        Assert.Equal(3, Object.FindObjectsOfType<Money>().Length);
        Assert.InRange(car.HealthRatio, 0.3f, 0.45f);
        Assert.Empty(m_told);

        Run(1.2f);
        Assert.False(car.gameObject.activeSelf);
        Assert.DoesNotContain(car.SplineWalker, cars.SplineWalkers);
        Assert.Contains(effects, e => e.VFXPack == Assets.Explosion);
        // The two pedestrians killed by the blast are told before the car's own notification and
        // before VehicleDestroyed, while people[0] is left alive.
        Assert.Equal(new[] { "HumanKilled", "HumanKilled", "Car:Destroy", "VehicleDestroyed" }, m_told);
        Assert.False(people[0].Animator.GetBool("Die"));
        Assert.All(people.Skip(1), p => Assert.True(p.Animator.GetBool("Die") && !p.Rigidbody.isKinematic && !p.SplineWalker.enabled));
        Assert.Empty(Errors);
    }

    [Fact]
    public void WalkersThrownIntoPhysicsComeBackDrivenAtRestAndACarWithoutItsSmoke()
    {
        StartStill();
        SplineWalkersSpawner cars = Spawner("Cars"), people = Spawner("Pedestrians");
        Vehicle car = (Vehicle)cars.SplineWalkers[1].Interactible;
        foreach (SplineWalker walker in people.SplineWalkers) ((Agent)walker.Interactible).OnBoomboxEnter();
        for (int i = 0; i < 2; i++)
        {
            var bullet = (Projectile)Manager.PoolerManager.GetItemFromPool(Assets.Bullet);
            bullet.Rigidbody.position = car.transform.position + new Vector3(3, 0.5f, 0);
            bullet.Rigidbody.velocity = new Vector3(-30, 0, 0);
            Run(0.2f);
        }
        // A damaged car carries a smoke effect as a child, and that effect must be gone after the
        // car respawns.
        Assert.NotNull(car.GetComponentInChildren<VFX>());
        Run(1.2f);
        Assert.False(car.gameObject.activeSelf);

        // Respawning reuses the exploded car, which must come back on its spline kinematic and at
        // rest, like every pedestrian that was thrown.
        cars.SpawnWalkers();
        people.SpawnWalkers();
        Application.RunFrames(3);
        Assert.Contains(car.SplineWalker, cars.SplineWalkers);
        Assert.All(cars.SplineWalkers.Concat(people.SplineWalkers), w => Assert.True(w.Interactible.Rigidbody.isKinematic
            && w.Interactible.Rigidbody.velocity == Vector3.zero));
        Assert.Null(car.GetComponentInChildren<VFX>());
        // Pedestrians killed while dancing come back able to dance.
        foreach (SplineWalker walker in people.SplineWalkers)
        {
            // The notes are cleared so that a fresh "Dancing" note can only come from this boombox
            // call.
            walker.Interactible.Info.Note = "";
            ((Agent)walker.Interactible).OnBoomboxEnter();
        }
        Assert.All(people.SplineWalkers, w => Assert.Equal("Dancing", w.Interactible.Info.Note));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASpawnerOfPlainPropsInstantiatesThem()
    {
        Start();
        GameObject prop = GameObject.CreatePrefab("Prop");
        Scenes.Box<MeshCollider>(prop, Vector3.one, true);
        var spawner = Place("Props", Vector3.zero).AddComponent<ObjectSpawner>().Set("m_prefabs", new[] { prop });
        // SpawnPrefabs(2) instantiates two copies of the plain prop as children of the spawner.
        spawner.SpawnPrefabs(2);
        Assert.Equal(2, spawner.transform.childCount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CarsTakeARandomMaterialAndHornAfterRandomDelays()
    {
        var materials = new[] { new Material((Shader)null), new Material((Shader)null) };
        SoundPack horn = Scenes.Pack("horn");
        Assets.Car.GetComponent<Vehicle>().Set("m_randomMaterial", true).Set("m_materials", materials).Set("m_hornSoundPack", horn)
            .Set("m_playSoundRandomly", true).Set("m_randomDelay", new Vector2(1f, 2f));
        Start(false);
        var horns = new List<SoundData>();
        UnibusEvent.Unibus.Subscribe<SoundData>("PlaySound", s => { if (s.SoundPack == horn) horns.Add(s); });

        // With delays between 1 and 2 s, no horn can sound in the first 0.7 s. By 4.1 s each of
        // the two cars has honked 2 to 4 times (2 if the delay is always 2 s, 4 if it is always 1
        // s), so 4 to 8 in all.
        Run(0.7f);
        Assert.Empty(horns);
        Run(3.4f);
        Assert.InRange(horns.Count, 4, 8);
        Assert.All(Spawner("Cars").SplineWalkers, w => Assert.Contains(w.GetComponent<MeshRenderer>().sharedMaterial, materials));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ACoinFliesToTheBirdAndPaysItsValueOnTouch()
    {
        Start();
        Listen("ThousandCoins");
        UnibusEvent.Unibus.Subscribe<int>("UpdateMoney", n => m_told.Add("UpdateMoney " + n));
        var coin = (Money)Manager.PoolerManager.GetItemFromPool(Assets.GoldCoin);
        coin.transform.position = new Vector3(6, 2, 6);
        Application.RunFrame();
        Assert.True(Vector3.Distance(coin.transform.position, Player.Position) < Vector3.Distance(new Vector3(6, 2, 6), Player.Position));

        Run(1f);
        Assert.Equal(10, Player.CurrentMoney);
        Assert.False(coin.gameObject.activeSelf);
        Assert.Equal(new[] { "UpdateMoney 10" }, m_told);

        // Money never goes below 0, and ThousandCoins is told on reaching exactly 1000.
        Player.AffectMoney(-11);
        Player.AffectMoney(990);
        Player.AffectMoney(5);
        Assert.Equal(1005, Player.CurrentMoney);
        Assert.Equal(new[] { "UpdateMoney 10", "UpdateMoney 990", "ThousandCoins", "UpdateMoney 5" }, m_told);
        Assert.Empty(Errors);
    }
}
