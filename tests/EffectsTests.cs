/*
 * Tests of the sound, visual-effect, post-process and pooling systems, driven mostly through the
 * "PlaySound", "PlayVFX" and "StopVFX" Unibus events after the game is started. A sound is found
 * by comparing the playing Sound objects before and after a request, so each check sees only what
 * that one request started. Timings are checked 0.1 s on either side of an expected end to show
 * when pooled objects go back, and replays after an early stop check that the new play counts its
 * own time. The last test checks the pool manager itself: its starting size, growth when empty,
 * and what a prefab with no pool gives.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;
using Unibus = UnibusEvent.Unibus;

public class EffectsTests : Game
{
    /// <summary>
    /// Reads the sound's private m_audioSource, since a Sound is checked through the AudioSource it
    /// drives.
    /// </summary>
    static AudioSource Source(Sound sound) => (AudioSource)sound.Get("m_audioSource");

    static Sound[] Playing() => Object.FindObjectsOfType<Sound>().Where(s => Source(s).isPlaying).ToArray();

    /// <summary>The sound a "PlaySound" request starts, or null.</summary>
    static Sound Play(SoundData data)
    {
        // SingleOrDefault gives null when the request started nothing and throws if it started
        // more than one.
        Sound[] before = Playing();
        Unibus.Dispatch("PlaySound", data);
        return Playing().Except(before).SingleOrDefault();
    }

    static SoundPack Pack3D()
    {
        // A 3D pack of two clips; volume and pitch are drawn per play from these ranges, as the
        // asserts on the played source show.
        SoundPack pack = Scenes.Pack("flap", "coui").Set("m_is3D", true).Set("m_volume", new Vector2(0.2f, 0.4f))
            .Set("m_pitch", new Vector2(0.8f, 1.2f)).Set("m_minMaxdistance", new Vector2(2, 30)).Set("m_spread", 90f);
        // Replaces the second clip with a 4 s one limited to part of its length, which the first
        // test times.
        pack.AudioClips[1].Set("m_clip", Scenes.Clip("coui", 4f)).Set("m_clipStartEnd", new Vector2(0.25f, 0.75f));
        return pack;
    }

    [Fact]
    public void ASoundByNamePlaysItsRangeThenGoesBackToItsPool()
    {
        Start();
        var position = new Vector3(3, 2, 1);
        Sound sound = Play(new SoundData(Pack3D(), "coui", position));
        AudioSource source = Source(sound);
        Assert.Equal("coui", source.clip.name);
        Assert.Equal(position, sound.transform.position);
        Assert.Equal(1f, source.time, 3);
        Assert.InRange(source.volume, 0.2f, 0.4f);
        Assert.InRange(source.pitch, 0.8f, 1.2f);
        Assert.Equal(1f, source.spatialBlend);
        Assert.Equal(90f, source.spread);
        Assert.Equal(2f, source.minDistance);
        Assert.Equal(30f, source.maxDistance);

        // 4 s clip, 0.25..0.75: it plays from 1 s to 3 s at its pitch, then goes back.
        Run(2f / source.pitch - 0.1f);
        Assert.True(sound.gameObject.activeSelf);
        Run(0.2f);
        Assert.False(sound.gameObject.activeSelf);
        // Once back, the same Sound object is handed out for a different pack, so sounds share one
        // pool.
        Assert.Same(sound, Play(new SoundData(Assets.Splash)));

        // Stopped early and played again, it keeps playing past the first play's end.
        Run(1f);
        sound = Play(new SoundData(Pack3D(), "coui"));
        Run(1f);
        sound.Stop();
        // The first play began 2.6 s before the check and would have ended by at most 2.5 s; the
        // replay's end, at least 1.67 s after it, has not come yet.
        Assert.Same(sound, Play(new SoundData(Pack3D(), "coui")));
        Run(1.6f);
        Assert.True(sound.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASoundWithoutNameIsTheFirstOrARandomClipAndAnUnknownNamePlaysNothing()
    {
        Start();
        SoundPack pack = Pack3D();
        AudioSource first = Source(Play(new SoundData(pack)));
        // Without a name and without m_random, the first clip plays from its start.
        Assert.Equal(("flap", 0f), (first.clip.name, first.time));

        pack.Set("m_random", true);
        // Twenty random plays must hit both clips; only the set of names is checked.
        var names = Enumerable.Range(0, 20).Select(_ => Source(Play(new SoundData(pack))).clip.name).ToList();
        Assert.Equal(new[] { "coui", "flap" }, names.Distinct().OrderBy(n => n));

        Run(5f);
        // A name not in the pack, and a request with no pack, both start no sound.
        Assert.Null(Play(new SoundData(pack, "nope")));
        Assert.Null(Play(new SoundData(null, "coui")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ARequestThatFindsNoClipLeavesNoSoundOutOfThePool()
    {
        Start();
        int playing = Object.FindObjectsOfType<Sound>().Length;
        // Hurt has no clip named Gun, so the count of active Sound objects must not change: no
        // pooled sound is taken out for a request that finds nothing.
        Unibus.Dispatch("PlaySound", new SoundData(Assets.Hurt, "Gun"));
        Assert.Equal(playing, Object.FindObjectsOfType<Sound>().Length);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AHighlightPlaysUnderItsObjectUntilStoppedAndItsVFXIsReused()
    {
        Start();
        var pool = Manager.PoolerManager;
        // Two apples from the pool at the same distant spot; the highlight must move from one to
        // the other.
        var apple = (Interactible)pool.GetItemFromPool(Assets.Apple);
        var other = (Interactible)pool.GetItemFromPool(Assets.Apple);
        apple.transform.position = other.transform.position = new Vector3(30, 0, 30);
        apple.ToggleHighlight(true);

        // The highlight is a VFX child at the apple's origin, playing, and still active after 5 s,
        // so it has no time limit.
        VFX vfx = apple.GetComponentInChildren<VFX>();
        Assert.Same(apple.transform, vfx.transform.parent);
        Assert.Equal(Vector3.zero, vfx.transform.localPosition);
        Assert.True(vfx.GetComponentInChildren<ParticleSystem>().isPlaying);
        Run(5f);
        Assert.True(vfx.gameObject.activeSelf);

        apple.ToggleHighlight(false);
        Assert.False(vfx.gameObject.activeSelf);
        // Turned off, it deactivates, and the next highlight reuses the same VFX under the other
        // apple.
        other.ToggleHighlight(true);
        Assert.Same(vfx, other.GetComponentInChildren<VFX>());
        Assert.True(vfx.gameObject.activeInHierarchy);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AnEffectByNameGoesBackToItsPoolAfterItsFirstSystemsDuration()
    {
        // Two effects whose particle systems last 1 s and 2 s; Assets.Explosion is set before
        // Start so it is in place when the game starts.
        VFX small = Scenes.Effect("Small", 1f), big = Scenes.Effect("Big", 2f);
        VFXPack pack = Scenes.EffectPack(false, small, big);
        Assets.Explosion = pack;
        Start();
        var position = new Vector3(5, 1, 5);
        Unibus.Dispatch("PlayVFX", new VFXData(pack, position, "Big"));

        // The Big effect plays unparented at the asked position, active at 1.9 s and back in its
        // pool at 2.1 s, after its 2 s duration.
        VFX vfx = Assert.Single(Object.FindObjectsOfType<VFX>(), v => v.name.StartsWith("Big"));
        Assert.Null(vfx.transform.parent);
        Assert.Equal(position, vfx.transform.position);
        Run(1.9f);
        Assert.True(vfx.gameObject.activeSelf);
        Run(0.2f);
        Assert.False(vfx.gameObject.activeSelf);

        // Without a name the pack gives its first effect, Small.
        Unibus.Dispatch("PlayVFX", new VFXData(pack, position));
        Assert.Contains(Object.FindObjectsOfType<VFX>(), v => v.name.StartsWith("Small"));

        // Stopped early and played again, it plays its whole duration once more.
        var request = new VFXData(pack, position, "Big");
        // StopVFX with the same request deactivates it at once; replayed 1 s after the first
        // start, it is still active 1.5 s later, past the 2 s the first play's timer would have
        // run.
        Unibus.Dispatch("PlayVFX", request);
        Run(1f);
        Unibus.Dispatch("StopVFX", request);
        Assert.False(vfx.gameObject.activeSelf);
        Unibus.Dispatch("PlayVFX", request);
        Run(1.5f);
        Assert.True(vfx.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void APostProcessEffectFadesInThenBackToTheDefaults()
    {
        Start();
        PostProcessProfile profile = Assets.Profile;
        // Reads each setting's current intensity from the profile; the defaults are Bloom 3,
        // chromatic aberration 0 and lens distortion 15.
        float Bloom() => profile.settings.OfType<Bloom>().Single().intensity.value;
        float Lens() => profile.settings.OfType<LensDistortion>().Single().intensity.value;
        float Chroma() => profile.settings.OfType<ChromaticAberration>().Single().intensity.value;
        Assert.Equal((3f, 0f, 15f), (Bloom(), Chroma(), Lens()));

        // Bloom to 2 and lens distortion to -40, with 1 s fade-in, 3 s duration and 2 s fade-out.
        var effect = Place("Smoke", Vector3.zero).AddComponent<PostProcessEffect>().Set("m_effects", new[]
        {
            new PostProcessEffect.PPEffectData { Effect = PostProcessEffectName.BLOOM, Value = 2 },
            new PostProcessEffect.PPEffectData { Effect = PostProcessEffectName.LENS_DISTORTION, Value = -40 },
        }).Set("m_fadeInDuration", 1f).Set("m_duration", 3f).Set("m_fadeOutDuration", 2f);
        // The factor 0.5 halves the targets: after the fade-in Bloom is 1 and lens distortion -20,
        // while chromatic aberration, not listed, stays 0.
        effect.StartPostProcess(0.5f);

        Run(0.5f);
        Assert.InRange(Bloom(), 1.1f, 2.9f);
        Run(0.6f);
        Assert.Equal((1f, 0f, -20f), (Bloom(), Chroma(), Lens()));
        // At 4.0 s lens distortion lies between -19 and 14, on its way back, and by 5.2 s all
        // three are at their defaults.
        Run(2.9f);
        Assert.InRange(Lens(), -19f, 14f);
        Run(1.2f);
        Assert.Equal((3f, 0f, 15f), (Bloom(), Chroma(), Lens()));

        // With no fade-in and factor 1, the full targets apply as soon as StartPostProcess
        // returns.
        effect.Set("m_fadeInDuration", 0f).StartPostProcess(1f);
        Assert.Equal((2f, -40f), (Bloom(), Lens()));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ANewPostProcessEffectStopsTheLastFadesAndStartsItsOwnTime()
    {
        // A profile with Bloom alone: the fades leave the missing settings alone.
        Assets.Profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        Assets.Profile.AddSettings<Bloom>();
        Start();
        float Bloom() => Assets.Profile.settings.OfType<Bloom>().Single().intensity.value;
        var effect = Place("Smoke", Vector3.zero).AddComponent<PostProcessEffect>().Set("m_effects", new[]
            { new PostProcessEffect.PPEffectData { Effect = PostProcessEffectName.BLOOM, Value = 10 } })
            .Set("m_fadeInDuration", 1f).Set("m_duration", 3f).Set("m_fadeOutDuration", 2f);
        // Started at 0 s, again at 3.5 s and at 5.5 s; Bloom reads its full 10 at 4.6 s and at 7.5
        // s, 4 s after the second start, so each start cancels the previous run's fade-out and
        // times from itself.
        effect.StartPostProcess(1f);
        Run(3.5f);
        effect.StartPostProcess(1f);
        Run(1.1f);
        Assert.Equal(10f, Bloom());
        Run(0.9f);
        effect.StartPostProcess(1f);
        Run(2f);
        Assert.Equal(10f, Bloom());
        Assert.Empty(Errors);
    }

    [Fact]
    public void APoolMakesFiveReusesItemsGrowsWhenEmptyAndAnUnknownPrefabIsInstantiated()
    {
        Start();
        PoolerManager pool = Manager.PoolerManager;
        // After Start the pool manager holds five inactive decals as its children.
        PooDecal[] made = pool.GetComponentsInChildren<PooDecal>(true);
        Assert.Equal(5, made.Length);
        Assert.All(made, d => Assert.False(d.gameObject.activeSelf));

        // Of six taken, the first five are the ones made and the sixth is new, so an empty pool
        // grows instead of failing.
        var taken = Enumerable.Range(0, 6).Select(_ => (PooDecal)pool.GetItemFromPool(Assets.Decal)).ToList();
        Assert.Equal(made.OrderBy(d => d.GetInstanceID()), taken.Take(5).OrderBy(d => d.GetInstanceID()));
        Assert.DoesNotContain(taken[5], made);
        Assert.All(taken, d => Assert.True(d.gameObject.activeSelf));

        // A decal goes back after its display time; each is then handed out once.
        Run(6f);
        Assert.All(taken, d => Assert.False(d.gameObject.activeSelf));
        // Seven taken after all six went back are all distinct and six of them are the earlier
        // ones, so the pool held six and made one more.
        var again = Enumerable.Range(0, 7).Select(_ => pool.GetItemFromPool(Assets.Decal)).ToList();
        Assert.Equal(7, again.Distinct().Count());
        Assert.Equal(6, again.Intersect(taken).Count());

        // Not in the list: null, and the spawner instantiates it.
        GameObject unlisted = GameObject.CreatePrefab("Unlisted");
        Scenes.Box<MeshCollider>(unlisted, Vector3.one, true);
        unlisted.AddComponent<Money>();
        Assert.Null(pool.GetItemFromPool(unlisted));
        var spawner = Place("Spawner", Vector3.zero).AddComponent<ObjectSpawner>().Set("m_prefabs", new[] { unlisted }).Set("m_randomizeScale", false);
        spawner.SpawnPrefabs(2);
        // Instantiate names copies with the (Clone) suffix, which tells the two spawned copies
        // apart from the prefab.
        Assert.Equal(2, Object.FindObjectsOfType<Money>().Count(m => m.name == "Unlisted(Clone)"));
        Assert.Empty(Errors);
    }
}
