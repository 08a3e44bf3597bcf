/*
 * Drives the level through scripted input and checks what the carried items do: the gun, the
 * boombox, the cigarette, the flute and the acorn. The constructor subscribes to the bus before
 * any test runs, so every sound request and every notification tag is recorded from Start()
 * onward. The helpers build on those records. Reach fetches an item and moves the bird next to it,
 * Use holds and releases the use axis, and Told and Shots count the recorded events. Private
 * fields are read and written by name through Get and Set, so a renamed field breaks these tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnibusEvent;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class ItemTests : Game
{
    /// <summary>
    /// Holds every PlaySound payload in arrival order, so Last() is the most recent sound and Shots
    /// can count gun clips.
    /// </summary>
    readonly List<SoundData> m_sounds = new List<SoundData>();
    /// <summary>
    /// Gets one entry per dispatch, holding the tag it came on; Told counts these to check how many
    /// times an event fired.
    /// </summary>
    readonly List<string> m_told = new List<string>();

    public ItemTests()
    {
        Unibus.Subscribe<SoundData>("PlaySound", s => m_sounds.Add(s));
        // Each foreach iteration captures its own tag variable, so each handler records the tag it
        // was subscribed under and not the last one in the array.
        foreach (string tag in new[] { "MissionNotification", "ObjectUsed" }) Unibus.Subscribe<Interactible>(tag, i => m_told.Add(tag));
        foreach (string tag in new[] { "ChangeRadioStation", "Radio" }) Unibus.Subscribe(tag, () => m_told.Add(tag));
    }

    /// <summary>
    /// Gives 0 for a tag that never fired, so Equal(0, ...) and Equal(n, ...) both work as dispatch
    /// counts.
    /// </summary>
    int Told(string tag) => m_told.Count(t => t == tag);
    int Shots => m_sounds.Count(s => s.ClipName == "Gun");

    /// <summary>The level's item of that name, with the bird in front of it.</summary>
    static T Reach<T>(string name) where T : Component
    {
        GameObject item = GameObject.Find(name);
        // The x comes from the item and the other coordinate is fixed at 0.2, so the item must lie
        // where 0.2 puts it within interaction reach.
        Move(Player, item.transform.position.x, 0.2f);
        return item.GetComponent<T>();
    }

    static void Use(float seconds)
    {
        Input.SetAxis("Poo", 1);
        Run(seconds);
        Input.SetAxis("Poo", 0);
        // The extra frame after setting the axis back to 0 lets the game see the release; a use
        // that ends on release only fires here. With 0 seconds this sends a press and release with
        // no held time between them.
        Application.RunFrame();
    }

    /// <summary>
    /// Reads the radio's private channel array on each call, so it sees any channel that was
    /// appended with Set.
    /// </summary>
    static Radio.Channel Channel(int i) => ((Radio.Channel[])Radio.Instance.Get("m_channels"))[i];

    [Fact]
    public void GunIsPickedUpFiresPooledBulletsForItsTimeLimitAndIsDropped()
    {
        Start();
        Gun gun = Reach<Gun>("Gun");
        // Sets the carry offset before pickup so the local position checked after Interact can be
        // compared with a known vector.
        gun.Set("m_offset", new Vector3(0, 0.05f, 0.1f));
        gun.ToggleHighlight(true);
        Run(0.2f);
        Assert.NotEmpty(gun.GetComponentsInChildren<VFX>());

        Press("Interact");
        Assert.Same(gun, Player.CarriedObject);
        Assert.Same(Player, gun.Owner);
        Assert.Same(Player.AttachPoint, gun.transform.parent);
        // Compares distance against a tolerance of 1e-4 instead of using exact equality, because
        // the parented local position goes through float transforms.
        Assert.True(Vector3.Distance(new Vector3(0, 0.05f, 0.1f), gun.transform.localPosition) < 1e-4f);
        Assert.False(gun.Rigidbody.useGravity || gun.Collider.activeSelf);
        Assert.Empty(gun.GetComponentsInChildren<VFX>());
        Assert.True(Player.View.Animator.GetBool("PickUp"));

        Input.SetAxis("Poo", 1);
        Run(0.2f);
        Assert.True(Player.View.Animator.GetBool("Fire"));
        Projectile[] bullets = Object.FindObjectsOfType<Projectile>();
        Assert.NotEmpty(bullets);
        // Bullets are parented under the pooler's transform, so they come from the shared pool and
        // are not free-standing objects.
        Assert.All(bullets, b =>
        {
            Assert.Same(Manager.PoolerManager.transform, b.transform.parent);
            Assert.True(b.Rigidbody.velocity.z > 30);
        });
        Run(1.8f);
        int shots = Shots;
        // The axis has been held for 2 s in total (0.2 + 1.8). A range of 17 to 21 gun sounds
        // means about ten shots a second.
        Assert.InRange(shots, 17, 21);
        Run(1f);
        // One more held second adds no shots, so firing stops once the time limit runs out, even
        // with the axis still held.
        Assert.Equal(shots, Shots);

        Use(0f);
        float z = Player.Position.z;
        // A new press after a release fires again. The bird's z goes down by more than 0.1, so
        // firing pushes it backward.
        Use(0.5f);
        Assert.True(Shots > shots);
        Assert.True(Player.Position.z < z - 0.1f);
        Assert.Equal(1, Told("ObjectUsed"));

        Player.Rigidbody.velocity = new Vector3(0, 0, 0.5f);
        Press("Interact");
        Assert.True(Player.CarriedObject == null && gun.Owner == null && gun.transform.parent == null);
        Assert.True(gun.Rigidbody.useGravity && gun.Collider.activeSelf);
        Assert.Equal(RigidbodyConstraints.None, gun.Rigidbody.constraints);
        // The bird moves at 0.5 along z when it drops the gun. The dropped gun's z velocity must
        // land between 0.2 and 0.5, so it takes on some of that motion.
        Assert.InRange(gun.Rigidbody.velocity.z, 0.2f, 0.5f);
        Assert.True(Player.View.Animator.GetBool("Drop"));
        Assert.Same(Assets.Splash, m_sounds.Last().SoundPack);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheGunPickedUpFacingADiagonalFiresAlongTheBirdsHeadingAndShakesTheCamera()
    {
        Start();
        // The walk turns the bird so that its forward has an x of 0.5 to 0.95, a diagonal between
        // the axes.
        Walk(0.9f, 2.2f);
        Press("Interact");
        Assert.IsType<Gun>(Player.CarriedObject);
        Transform camera = Manager.CameraController.MainCamera.transform;
        Vector3 rest = camera.localPosition, heading = Player.Transform.forward;
        Assert.InRange(heading.x, 0.5f, 0.95f);
        Input.SetAxis("Poo", 1);
        Run(0.2f);
        Assert.NotEqual(rest, camera.localPosition);
        // Every live bullet must fly within 5 degrees of the heading read before firing.
        Assert.All(Object.FindObjectsOfType<Projectile>(), b => Assert.True(Vector3.Angle(heading, b.Rigidbody.velocity) < 5f));
    }

    [Fact]
    public void TheBirdCarryingTheBoomboxWalksADiagonalWithoutBeingPushedBack()
    {
        Start();
        Reach<BoomBox>("BoomBox");
        Press("Interact");
        Vector3 start = Player.Position;
        Walk(0.5f, 2f);
        // Over 2 s the bird must keep a speed above 0.8 and cover more than 1.5, which fails if
        // the carried box pushes it back.
        Assert.True(Player.Speed > 0.8f && Vector3.Distance(start, Player.Position) > 1.5f);
    }

    [Fact]
    public void InteractWithNothingInReachSingsAndChirpsWhenMoving()
    {
        Start();
        Press("Interact");
        Assert.True(Player.View.Animator.GetBool("Sing"));
        Assert.Same(Assets.Sing, m_sounds.Last().SoundPack);

        // With a forward velocity of 2, Interact makes a Sound object whose source plays the clip
        // named in the check, in addition to the singing.
        Player.Rigidbody.velocity = Player.transform.forward * 2;
        Press("Interact");
        Assert.Contains(Object.FindObjectsOfType<Sound>(), s => ((AudioSource)s.Get("m_audioSource")).clip.name == "coui");
    }

    [Fact]
    public void CigaretteShrinksWhileSmokedStartsItsEffectAndIsSolvedAtTheEnd()
    {
        Start();
        Cigarette cigarette = Reach<Cigarette>("Cigarette");
        Transform part = (Transform)cigarette.Get("m_smokablePart"), tip = (Transform)cigarette.Get("m_tip");
        Material tipMaterial = tip.GetComponent<MeshRenderer>().material;
        Bloom bloom = Assets.Profile.settings.OfType<Bloom>().Single();
        Press("Interact");
        // A tap with no usage frame leaves it unsmoked.
        Use(0f);
        // A ratio of 1 means untouched, and it falls toward 0 as the cigarette is smoked.
        Assert.Equal(1f, (float)cigarette.Get("m_consumptionRatio"));

        Input.SetAxis("Poo", 1);
        Run(0.5f);
        Assert.True(tipMaterial.IsKeywordEnabled("_EMISSION"));
        Assert.Equal(Color.red, tipMaterial.GetColor("_EmissionColor"));
        Use(0f);
        float left = (float)cigarette.Get("m_consumptionRatio");
        // Half a second of use leaves between 0.4 and 0.6, so about one unit of ratio is burned
        // per second.
        Assert.InRange(left, 0.4f, 0.6f);
        // The smokable part scales with the ratio between 0.1 and 1. For example, left = 0.5 gives
        // 0.1 + 0.9 × 0.5 = 0.55, and the tip sits at 0.02 + 0.08 × 0.5 = 0.06.
        Assert.Equal(Mathf.Lerp(0.1f, 1f, left), part.localScale.z, 4);
        Assert.Equal(Mathf.Lerp(0.02f, 0.1f, left), tip.localPosition.z, 4);
        Assert.False(tipMaterial.IsKeywordEnabled("_EMISSION"));
        Assert.True(cigarette.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(2, Told("MissionNotification"));
        Run(2f);
        // Two seconds later the bloom tracks how much was smoked: left = 0.5 gives 10 × 0.5 = 5.
        Assert.Equal(10 * (1 - left), bloom.intensity.value, 3);

        Use(0.7f);
        // Another 0.7 s uses up the rest, because the ratio is clamped at 0 and does not go
        // negative.
        Assert.Equal(0f, (float)cigarette.Get("m_consumptionRatio"));
        Assert.Equal(3, Told("MissionNotification"));
        Run(2f);
        Assert.Equal(10f, bloom.intensity.value, 3);
        Use(0.2f);
        // Using a finished cigarette sends no more notifications, so it is solved only once.
        Assert.Equal(3, Told("MissionNotification"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheBirdWalksFromTheDroppedCigaretteToTheFluteAndPicksItUp()
    {
        Start();
        Reach<Cigarette>("Cigarette");
        Press("Interact");
        Move(Player, 6.2f, 0.2f);
        // This second press comes while the bird still carries the cigarette, so it drops it
        // there. Only after walking on does the third press pick up the flute.
        Press("Interact");
        Walk(0.2f, 1f);
        Press("Interact");
        Assert.Equal("Flute", Player.CarriedObject?.name);
    }

    [Fact]
    public void MusicalInstrumentPlaysAWaveringPitchWhileUsed()
    {
        Start();
        AudioSource audio = Reach<AudioSource>("Flute");
        Press("Interact");
        Input.SetAxis("Poo", 1);
        // Samples the pitch after each of 60 frames while the use axis is held.
        var pitches = Enumerable.Range(0, 60).Select(i => { Application.RunFrame(); return audio.pitch; }).ToList();
        Assert.True(audio.isPlaying);
        Assert.All(pitches, p => Assert.InRange(p, 0.9f, 1.1f));
        // More than 30 distinct values out of 60 show that the pitch changes on most frames
        // instead of sitting at one value.
        Assert.True(pitches.Distinct().Count() > 30);
        Use(0f);
        Assert.False(audio.isPlaying);

        // Dropped while played, it stops; picked up again, it plays again.
        Input.SetAxis("Poo", 1);
        Run(0.2f);
        Press("Interact");
        Assert.False(audio.isPlaying);
        Input.SetAxis("Poo", 0);
        Press("Interact");
        Assert.NotNull(Player.CarriedObject);
        Input.SetAxis("Poo", 1);
        Run(0.2f);
        Assert.True(audio.isPlaying);
    }

    [Fact]
    public void BoomboxTurnedOnByTheBirdChangesStationWhenUsedAndMakesAgentsDance()
    {
        Start();
        // The radio runs for a second before the box turns on, so the box must join the channel's
        // clip partway through.
        Run(1f);
        BoomBox box = Reach<BoomBox>("BoomBox");
        var audio = box.GetComponent<AudioSource>();
        Press("Interact");
        Assert.True(audio.isPlaying && audio.clip == Channel(0).CurrentClip);
        // The playback time must fall between 1 s and the channel's own starting time for the
        // clip, so the box is in step with the radio.
        Assert.InRange(audio.time, 1f, Channel(0).CurrenClipStartingTime);
        Assert.True(((GameObject)box.Get("m_volumeTrigger")).activeSelf && ((GameObject)box.Get("m_particleSystem")).activeSelf);
        Assert.Equal(1, Told("MissionNotification"));

        Use(1f);
        Assert.InRange((int)box.Get("m_radioChannelIndex"), 3, 4);
        // The box starts at channel 0 and each change sends one event, so the index equals the
        // count of ChangeRadioStation dispatches.
        Assert.Equal(Told("ChangeRadioStation"), (int)box.Get("m_radioChannelIndex"));
        var ui = Object.FindObjectOfType<RadioStationsUI>();
        var panel = (GameObject)ui.Get("m_container");
        Assert.True(panel.activeSelf);
        Run(0.5f);
        // Half a second after the change, the station cursor has moved to x = 100.
        Assert.Equal(100f, ((Transform)ui.Get("m_cursorRectTransform")).localPosition.x, 3);
        Run(3.5f);
        // About four seconds after the change, the station panel hides itself.
        Assert.False(panel.activeSelf);

        Agent agent = Object.FindObjectsOfType<Agent>().First();
        // Puts the bird 2.5 along x and -0.3 along z from the agent, close enough for the music to
        // reach it.
        Player.transform.position = agent.transform.position + new Vector3(2.5f, 0, -0.3f);
        Run(0.5f);
        Vector3 stopped = agent.transform.position;
        Assert.Equal("Dancing", agent.Info.Note);
        Assert.InRange(agent.Animator.GetInteger("IdleAnimation"), 1, 15);
        Player.transform.position = new Vector3(0, 0.15f, 0);
        Run(0.5f);
        // Once the bird is moved back to the origin, the idle animation returns to 0 and the agent
        // moves again.
        Assert.Equal(0, agent.Animator.GetInteger("IdleAnimation"));
        Assert.NotEqual(stopped, agent.transform.position);
        Assert.Empty(Errors);
    }

    [Fact]
    public void RadioClipEndPlaysTheNextClipOnEveryBoomboxThatIsOn()
    {
        Start();
        BoomBox level = Node("BoomBox").GetComponent<BoomBox>(), copy = Object.Instantiate(level, new Vector3(-5, 0.1f, 1), Quaternion.identity);
        // The copy is turned on and started by hand while the level's box stays off, so the test
        // can check that only boxes that are on get the next clip.
        copy.Set("m_isOn", true).OnStart();
        AudioSource on = copy.GetComponent<AudioSource>(), off = level.GetComponent<AudioSource>();
        Assert.Same(Assets.Song, on.clip);
        // Appends a channel that has a Name and nothing else. The errors check at the end must
        // still pass with it in the list.
        Radio.Instance.Set("m_channels", ((Radio.Channel[])Radio.Instance.Get("m_channels")).Append(new Radio.Channel { Name = "Silence" }).ToArray());
        // Sets channel 0's timer so close to the end of its clip that the "Radio" event fires
        // within the next 0.2 s.
        Channel(0).Set("m_timer", 29.9f);
        Run(0.2f);
        Assert.Equal(1, Told("Radio"));
        Assert.Equal("jingle", on.clip.name);
        // The jingle starts from the beginning and only the box that is on plays it.
        Assert.InRange(on.time, 0f, 0.2f);
        Assert.True(on.isPlaying && !off.isPlaying);
        Run(5f);
        // Five seconds later a second "Radio" event switches the box back to the song.
        Assert.Equal(2, Told("Radio"));
        Assert.Same(Assets.Song, on.clip);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AcornCracksOnceOnAHardHitOrAnyHitFromAMovingObject()
    {
        Start();
        Acorn acorn = Node("Acorn").GetComponent<Acorn>();
        // Carried, its collider is off, so it does not push the bird, even turned where the boxes overlap.
        Move(Player, -3, 1.4f);
        Press("Interact");
        Player.transform.rotation = Quaternion.Euler(0, 45, 0);
        Vector3 standing = Player.Position;
        Run(0.5f);
        Assert.True(Vector3.Distance(standing, Player.Position) < 0.05f);
        Press("Interact");
        Move(acorn, -3, 2);
        // The second acorn starts 0.15 above the top of the unit roof box (centre 0.5, half-height
        // 0.5), so its short fall can only break it because it lands on the vehicle.
        Acorn other = Object.Instantiate(acorn, new Vector3(5, 1.15f, 5), Quaternion.identity);
        Scenes.Box<BoxCollider>(Place("CarRoof", new Vector3(5, 0.5f, 5), "Vehicle"), Vector3.one);
        // Lifting the first acorn by 0.05 gives a drop so soft that it stays whole and
        // transportable.
        acorn.transform.position += Vector3.up * 0.05f;
        Run(0.5f);
        Assert.True(acorn.IsTransportable);
        Assert.Equal("Break", other.Info.Note);

        acorn.transform.position = new Vector3(-3, 2, 2);
        Run(1f);
        // Once cracked, child 0 is hidden and child 1 is shown.
        Assert.False(acorn.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(acorn.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(!acorn.IsTransportable && acorn.IsEatable);
        Assert.Equal("Break", acorn.Info.Note);
        Assert.Equal(2, Told("MissionNotification"));
        // Both counts of 2 are read here and read again after a second fall from the same height.
        Assert.Equal(2, m_sounds.Count(s => s.SoundPack == Assets.Splash));

        acorn.transform.position = new Vector3(-3, 2, 2);
        Run(1f);
        // The second fall adds no notification, so an acorn cracks only once.
        Assert.Equal(2, Told("MissionNotification"));
        Assert.Empty(Errors);
    }
}
