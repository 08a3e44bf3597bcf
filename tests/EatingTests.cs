/*
 * Play-level checks of eating, pooing and fruit spawning: each test starts the game through the
 * Game base, drives input axes and frames, and asserts on the player's FoodEaten, on pooled
 * PooDecal, Projectile and Interactible objects, and on Unibus events. Food is given by moving an
 * Interactible onto the player's position and running a few frames; poo is fired by holding the
 * "Poo" axis through HoldPoo. Objects are counted with FindObjectsOfType, which in Unity returns
 * only active objects, so an object that went back to its pool drops out of these counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EatingTests : Game
{
    /// <summary>
    /// Takes an apple from the pool manager's Apple pool; the first test checks that the last apple
    /// eaten is the next one handed out.
    /// </summary>
    static Interactible NewApple() => (Interactible)Manager.PoolerManager.GetItemFromPool(Assets.Apple);

    /// <summary>
    /// Apples are told apart by Info.SubCategory, so only active Interactibles whose subcategory is
    /// Apple are returned.
    /// </summary>
    static Interactible[] Apples() => Object.FindObjectsOfType<Interactible>().Where(i => i.Info.SubCategory == "Apple").ToArray();

    static PooDecal[] Decals() => Object.FindObjectsOfType<PooDecal>();

    /// <summary>
    /// Sets the "Poo" axis to 1 for the given seconds and back to 0, so each poo step lasts exactly
    /// as long as asked.
    /// </summary>
    static void HoldPoo(float seconds)
    {
        Input.SetAxis("Poo", 1f);
        Run(seconds);
        Input.SetAxis("Poo", 0f);
    }

    [Fact]
    public void FoodInTheTriggerIsEatenUntilTheStomachIsFull()
    {
        Start(false);
        int full = 0;
        UnibusEvent.Unibus.Subscribe("FullStomach", () => full++);
        var unlocked = new List<string>();
        // Records each unlocked achievement's EventTag, to check that ten apples unlock
        // FoodEatenApple just once.
        UnibusEvent.Unibus.Subscribe<Achievement>("AchievementUnlocked", a => unlocked.Add(a.EventTag));
        MissionSystem.Instance.StartMission("Get out of the nest");
        Interactible first = Apples()[0];
        // The first scene apple carries an active highlight VFX child while the mission runs;
        // eating the first apple must turn it off.
        VFX highlight = first.GetComponentInChildren<VFX>();
        Assert.True(highlight.gameObject.activeSelf);
        Pooler pool = first.m_pooler;

        Interactible apple = null;
        // Ten apples at 10 food each: the first five come from the scene, the rest from the pool,
        // FoodEaten reads 10, 20 and so on up to 100, and FullStomach must fire only after the
        // tenth.
        for (int i = 0; i < 10; i++)
        {
            apple = i < 5 ? Apples()[0] : NewApple();
            apple.transform.position = Player.Position;
            // Three frames let the trigger see the apple and the eating finish before the apple is
            // checked as deactivated.
            Application.RunFrames(3);
            Assert.False(apple.gameObject.activeSelf);
            Assert.Equal(10f * (i + 1), Player.FoodEaten);
            Assert.Equal(i == 9 ? 1 : 0, full);
            if (i == 0)
            {
                Assert.False(first.Highlighted);
                Assert.False(highlight.gameObject.activeSelf);
            }
        }
        // Getting the last eaten apple back from the pool shows eaten apples return to it, and the
        // first apple still refers to the same pooler.
        Assert.Same(apple, NewApple());
        Assert.Same(pool, first.m_pooler);
        Assert.Equal(new[] { "FoodEatenApple" }, unlocked);
        Assert.Null(Player.InteractionHandler.InteractedObject);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PooOnTheGroundLeavesADecalThatFadesAndReturnsAndDrainsTheStomach()
    {
        Start();
        // 50 food to spend; one second of holding drains about 1 (48.95 to 49.05) and leaves 4 or
        // 5 decals.
        Player.FoodEaten = 50f;
        HoldPoo(1f);
        PooDecal[] decals = Decals();
        Assert.InRange(decals.Length, 4, 5);
        Assert.InRange(Player.FoodEaten, 48.95f, 49.05f);
        // Decals lie at y 0 with their up within 1 degree of world up, and no poo projectile is
        // active after pooing on the ground.
        Assert.All(decals, d => Assert.Equal(0f, d.transform.position.y, 2));
        Assert.All(decals, d => Assert.True(Vector3.Angle(Vector3.up, d.transform.up) < 1f));
        Assert.All(Object.FindObjectsOfType<Projectile>(), p => Assert.False(p.IsPoo));

        // 1.5 s later each decal's alpha sits between 0.4 and 0.8, mid-fade; 4 s after that all
        // have gone back to the pool.
        Run(1.5f);
        Assert.All(decals, d => Assert.InRange(d.GetComponent<MeshRenderer>().material.color.a, 0.4f, 0.8f));
        Run(4f);
        Assert.Empty(Decals());

        // Turned off mid-fade, a decal used again starts its fade over.
        HoldPoo(1f);
        Run(2f);
        // Deactivated by hand after 2 s of fading, the decals go back to the pool and the next
        // second of poo hands them out again.
        foreach (PooDecal decal in Decals()) decal.gameObject.SetActive(false);
        HoldPoo(1f);
        Assert.All(Decals(), d => Assert.True(d.GetComponent<MeshRenderer>().material.color.a > 0.7f));
        Assert.Empty(Errors);
    }

    [Fact]
    public void NothingFiresWithAnEmptyStomach()
    {
        Start(false);
        // With nothing eaten, half a second of holding leaves no decal and the stomach stays at 0.
        HoldPoo(0.5f);
        Assert.Empty(Decals());
        Assert.Equal(0f, Player.FoodEaten);
        Assert.Empty(Errors);
    }

    [Fact]
    public void LandingEmptyRefillsAfterTheDelay()
    {
        Start(false);
        // No food is added in the first 0.9 s; by 2.0 s it is between 6 and 9, and by 3.2 s it
        // reads 15.
        Run(0.9f);
        Assert.Equal(0f, Player.FoodEaten);
        Run(1.1f);
        Assert.InRange(Player.FoodEaten, 6f, 9f);
        Run(1.2f);
        Assert.Equal(15f, Player.FoodEaten, 3);
    }

    [Fact]
    public void LandingAgainDuringTheRefillLetsFoodEatenLaterStop()
    {
        Start(false);
        Run(0.5f);
        // Taking off and landing again at 0.5 s starts a second landing; after the apple is eaten
        // at 2.0 s, FoodEaten must not change over the next 2 s, so no refill from either landing
        // is still adding food.
        Player.OnTakeOff();
        Player.OnLand();
        Run(1.5f);
        Apples()[0].transform.position = Player.Position;
        Application.RunFrames(3);
        float eaten = Player.FoodEaten;
        Run(2f);
        Assert.Equal(eaten, Player.FoodEaten);
    }

    [Fact]
    public void PooInFlightLeavesTheShootingPointStaysOnAMovingObjectAndItsDecalIsReusedCleanly()
    {
        Start();
        // With the truck at y 1 and a box 2 high, the decals are expected at y 2, its top; the
        // kinematic body lets it carry what lands on it.
        GameObject truck = Place("Truck", new Vector3(10, 1, -20), "Vehicle");
        Scenes.Box<BoxCollider>(truck, new Vector3(4, 2, 4));
        truck.AddComponent<Rigidbody>().isKinematic = true;
        // The player hovers 6 up over the truck, moving at 1 along z with 50 food, so the poo is
        // fired in flight as a Projectile.
        Player.transform.position = new Vector3(10, 6, -20);
        Player.Rigidbody.velocity = new Vector3(0, 0, 1);
        Player.FoodEaten = 50f;
        Application.RunFrames(2);

        Input.SetAxis("Poo", 1f);
        Projectile poo = null;
        // The poo projectile may take up to three frames to appear after the axis goes to 1.
        for (int i = 0; i < 3 && poo == null; i++)
        {
            Application.RunFrame();
            poo = Object.FindObjectsOfType<Projectile>().FirstOrDefault(p => p.IsPoo);
        }
        Transform point = Player.PooSpawner.ShootingPoint;
        Assert.True(Vector3.Distance(point.position, poo.transform.position) < 0.001f);
        // Removing the player's velocity and 2 along the shooting point's forward leaves the
        // random part, which must be non-zero but under 0.29.
        Vector3 noise = poo.Rigidbody.velocity - Player.Rigidbody.velocity - point.forward * 2f;
        Assert.InRange(noise.magnitude, 0.001f, 0.29f);
        Run(0.5f);
        Input.SetAxis("Poo", 0f);
        // 1.5 s after pooing began, the projectile is back in its pool; it left three decals
        // parented to the truck at its top, and a splash sound plays within 0.3 of one of them.
        Run(1f);
        Assert.False(poo.gameObject.activeSelf);
        Assert.Equal(3, Decals().Length);
        Assert.All(Decals(), d => Assert.Same(truck.transform, d.transform.parent));
        Assert.All(Decals(), d => Assert.Equal(2f, d.transform.position.y, 2));
        Assert.Contains(Object.FindObjectsOfType<Sound>(), s => Decals().Any(d => Vector3.Distance(d.transform.position, s.transform.position) < 0.3f)
            && s.GetComponent<AudioSource>().clip.name == "splash");

        // Back in the pool, the decals are handed out once each and no longer ride the truck.
        Run(5f);
        Assert.Empty(Decals());
        Player.transform.position = new Vector3(0, 3, -20);
        // 0.6 s of holding from 3 up over open ground again gives three decals.
        HoldPoo(0.6f);
        Run(1f);
        Assert.Equal(3, Decals().Length);
        Assert.All(Decals(), d => Assert.Null(d.transform.parent));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ContinuousSpawningKeepsTheAmountOutOneEverySpawnRate()
    {
        Start();
        GameObject orchard = Place("Orchard", new Vector3(20, 0, -20));
        // The spawner is added and its private fields set while the object is inactive, so Unity
        // runs its Awake and OnEnable only once the values are in place.
        orchard.SetActive(false);
        // Keeps two apples in a 4 by 4 area, adding one each second and none at start.
        orchard.AddComponent<ObjectSpawner>().Set("m_amount", 2).Set("m_areaSize", new Vector2(4, 4)).Set("m_prefabs", new[] { Assets.Apple })
            .Set("m_continuousSpawning", true).Set("m_spawnRate", 1f).Set("m_spawnOnStart", false);
        orchard.SetActive(true);
        Interactible[] Spawned() => orchard.GetComponentsInChildren<Interactible>();

        // None at 0.9 s, one at 1.1 s, two at 4.1 s and no more; each lies within 2 of the centre
        // in x and z, half the area size, at its height.
        Run(0.9f);
        Assert.Empty(Spawned());
        Run(0.2f);
        Assert.Single(Spawned());
        Run(3f);
        Interactible[] apples = Spawned();
        Assert.Equal(2, apples.Length);
        foreach (Interactible apple in apples)
        {
            Vector3 local = apple.transform.position - orchard.transform.position;
            Assert.True(Mathf.Abs(local.x) <= 2f && Mathf.Abs(local.z) <= 2f && Mathf.Abs(local.y) < 0.001f, local.ToString());
        }

        // Eating one drops the count to 1, and about one spawn period later it is back to 2.
        apples[0].transform.position = Player.Position;
        Application.RunFrames(3);
        Assert.Single(Spawned());
        Run(1.1f);
        Assert.Equal(2, Spawned().Length);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ContinuousSpawningWithoutAPoolReplacesWhatIsEaten()
    {
        Start();
        ((Dictionary<IPoolable, Pooler>)Manager.PoolerManager.Get("m_poolers")).Remove(Assets.Apple.GetComponent<IPoolable>());
        GameObject orchard = Place("Orchard", new Vector3(20, 0, -20));
        orchard.SetActive(false);
        orchard.AddComponent<ObjectSpawner>().Set("m_amount", 1).Set("m_prefabs", new[] { Assets.Apple })
            .Set("m_continuousSpawning", true).Set("m_spawnRate", 1f).Set("m_spawnOnStart", false);
        orchard.SetActive(true);

        Run(1.1f);
        Interactible apple = Assert.Single(orchard.GetComponentsInChildren<Interactible>());
        apple.transform.position = Player.Position;
        Application.RunFrames(3);
        Run(1.1f);
        Assert.Single(orchard.GetComponentsInChildren<Interactible>());
    }
}
