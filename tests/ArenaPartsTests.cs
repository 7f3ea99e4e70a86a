using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ArenaPartsTests : GameTest
{
    /// <summary>
    /// Spawns count turrets at x -6 with y from -3 upward (three give -3, -2, -1), runs a frame,
    /// deals each 1000 damage pushing up, then runs one more frame for the kills.
    /// </summary>
    static void KillNew(int count)
    {
        var fresh = Enumerable.Range(0, count).Select(i => Still("m_TurretA", -6f, i - 3f)).ToList();
        Engine.RunFrame();
        foreach (GameObject e in fresh) e.GetComponent<EnemyHealth>().ChangeHealth(-1000f, Vector2.up);
        Engine.RunFrame();
    }

    [Fact]
    public void PickupsNearThePlayerAddAmmoWithItsEffectAndBleedTime()
    {
        QuietArena();
        // Three shots leave 7 shown, so the pickup shows as a change from 7 to 10.
        for (int i = 0; i < 3; i++) { Tap("Fire1"); Engine.Run(0.2f); }
        Assert.Equal("7", Shown("Ammo"));
        GameObject pickup = Named("AmmoPickup");
        PlayerPosition = new Vector3(-8f, 4.5f, 0f);
        Engine.RunFrame();
        Assert.Equal("10", Shown("Ammo"));
        Assert.False(pickup);
        Assert.Null(Named("AmmoEffect").transform.parent);
        Assert.True(Named("AmmoEffect").transform.position == new Vector3(-8f, 5f, 0f));

        PlayerPosition = new Vector3(8f, -4.5f, 0f);
        Engine.RunFrame();
        Assert.Equal("6s", Shown("BleedTime"));
        Assert.Null(Named("BloodBag"));
        Assert.True(Named("BloodBagPop").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void WithTheBossDashPowerUpABloodBagHurtsTheEnemiesAroundItButNotThePlayer()
    {
        QuietArena();
        // The power-up is switched on straight in the dictionary; the turret at (8, -2) is 2.5
        // units from where the player steps, the one at (-8, 0) far off.
        PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.BOSS_DASH] = true;
        GameObject near = Still("m_TurretA", 8f, -2f);
        GameObject far = Still("m_TurretA", -8f, 0f);
        Engine.RunFrame();
        PlayerPosition = new Vector3(8f, -4.5f, 0f);
        Engine.RunFrame();
        Assert.False(near);
        Assert.True(far);
        Assert.NotNull(Named("Hurtbox"));
    }

    [Fact]
    public void FeatsShowPopupsAndCountEnoughActivateAndABrokenStreakStartsAgain()
    {
        QuietArena();
        Immortal();
        var powerUps = PublicVars.instance.PowerUps;
        // Two kills give two QUICK DRAW popups but no power-up; a third activates it.
        KillNew(2);
        Assert.Equal(2, Object.FindObjectsOfType<Text>().Count(t => t.text == "QUICK DRAW"));
        Assert.False(powerUps.PowerUpActive[PowerUps.Types.QUICK_DRAW]);
        KillNew(1);
        Assert.True(powerUps.PowerUpActive[PowerUps.Types.QUICK_DRAW]);

        // One STATUE popup already shows; after moving right for 0.2 s and standing 2 s, four more
        // kills leave STATUE off and a fifth turns it on, PENNY staying off.
        Assert.Single(Object.FindObjectsOfType<Text>(), t => t.text == "STATUE");
        Engine.SetAxis("Horizontal", 1f);
        Engine.Run(0.2f);
        Engine.SetAxis("Horizontal", 0f);
        Engine.Run(2f);
        KillNew(4);
        Assert.False(powerUps.PowerUpActive[PowerUps.Types.STATUE]);
        KillNew(1);
        Assert.True(powerUps.PowerUpActive[PowerUps.Types.STATUE]);
        Assert.False(powerUps.PowerUpActive[PowerUps.Types.PENNY]);
    }

    // Penny's bullets go through the enemy they hit; Explodo's explode on the enemies beside it.
    [Theory]
    [InlineData(PlayerVariation.MainCharacters.Penny, -6f, 0f, 3f)]
    [InlineData(PlayerVariation.MainCharacters.Brutine, -6f, 0f, 4f)]
    [InlineData(PlayerVariation.MainCharacters.Explodo, -3f, 1.2f, 3f)]
    public void ABulletReachesTheSecondEnemyOnlyWhenTheCharacterPenetratesOrExplodes(PlayerVariation.MainCharacters character, float x, float y, float secondHealth)
    {
        QuietArena(character);
        Immortal();
        GameObject hit = Still("m_TurretA", -3f, 0f);
        GameObject second = Still("m_TurretA", x, y);
        // (0, 540) is the middle of the left edge of the 1920 by 1080 screen, the side the turrets
        // are on.
        Engine.SetMouse(0f, 540f);
        Engine.RunFrame();
        Tap("Fire1");
        Engine.Run(0.5f);
        Assert.Equal(3f, Field<float>(hit.GetComponent<EnemyHealth>(), "m_CurrentHealth"));
        // The second turret ends at 3 for Penny, behind the first at (-6, 0), and for Explodo, 1.2
        // above it, but keeps 4 for Brutine.
        Assert.Equal(secondHealth, Field<float>(second.GetComponent<EnemyHealth>(), "m_CurrentHealth"));
    }

    [Fact]
    public void KillsAddPointsTimesTheMultiplierWithAPopupAndAHitResetsIt()
    {
        QuietArena();
        Immortal();
        // 330 with a 120 popup fits 100 points times a multiplier of 1.0, 1.1 and 1.2 (100 + 110 +
        // 120); after the hit the fourth kill adds 100, giving 430.
        KillNew(3);
        Assert.Equal("330", Shown("Score"));
        Assert.Contains("120", Object.FindObjectsOfType<Text>().Select(t => t.text));
        PublicVars.instance.PlayerHealth.ChangeHealth(-1f, Vector2.up, null);
        KillNew(1);
        Assert.Equal("430", Shown("Score"));

        var score = PublicVars.instance.Score;
        float before = score.LevelTime;
        Engine.Run(1f);
        Assert.Equal(before + 1f, score.LevelTime, 3);
        // After EndLevel the level time stands still and AddScore leaves the score at 430.
        score.EndLevel();
        float end = score.LevelTime;
        Engine.Run(1f);
        Assert.Equal(end, score.LevelTime);
        score.AddScore(100f, Vector3.zero);
        Assert.Equal(430f, score.Score, 3);
    }

    [Fact]
    public void TheCameraFollowsOutsideItsDeadZoneIsClampedShakesBySettingSnapsAndShowsTheLoadScreen()
    {
        // An unreadable ShakeIntensity is stored before the arena loads; the PreferenceScale
        // checked below is 3.
        PlayerPrefs.SetString("ShakeIntensity", "Oatmeal!?");
        Engine.SetMouse(960f, 540f);
        QuietArena();
        Immortal();
        Transform rig = Named("CameraRig").transform;
        var follow = rig.GetComponent<CameraFollow>();
        Engine.SetAxis("RHorizontal", 1f);
        Engine.RunFrame();
        PlayerPosition = new Vector3(2f, 0.5f, 0f);
        Engine.Run(2f);
        // After 2 s the rig has x 1.75 but y 0: the player's 0.5 above it stays inside the dead
        // zone.
        Assert.True(rig.position == new Vector3(1.75f, 0f, -10f));

        PlayerPosition = new Vector3(10f, 7f, 0f);
        Engine.Run(2f);
        Assert.True(rig.position == new Vector3(6f, 4f, -10f));
        // New limits -2..2 and -1..1 move the rig to (2, 4): x is clamped and y keeps 4, matching
        // only the first flag being true.
        follow.OverwriteConstrainCam(-2f, 2f, -1f, 1f, true, false);
        Engine.RunFrame();
        Assert.True(rig.position == new Vector3(2f, 4f, -10f));

        Assert.Equal(3f, follow.PreferenceScale);
        follow.Shake(1f, 2f);
        var offsets = new List<Vector3>();
        // Offsets over 20 frames: one must pass 0.1, and each x must stay within 3.1 and be a
        // whole multiple of 1/16 (0.1875 * 16 = 3 has no fraction).
        for (int i = 0; i < 20; i++) { Engine.RunFrame(); offsets.Add(follow.cam.transform.position - rig.position); }
        Assert.Contains(offsets, o => o.magnitude > 0.1f);
        Assert.All(offsets, o => Assert.InRange(Mathf.Abs(o.x), 0f, 3.1f));
        Assert.All(offsets, o => Assert.Equal(0f, (o.x * 16f) % 1f, 3));

        follow.ShowLoadingScreen();
        follow.FadeLoadingScreen();
        Assert.Equal(new[] { "Loading", "Fade" }, Named("LoadingScreen").GetComponent<Animator>().triggers);
    }

    [Fact]
    public void TheMusicPlaysASongThatIsOnIntroThenLoopOnTwoSourcesAndFollowsTheGame()
    {
        // With Song B stored as 0, Song A is expected; its intro plays first, and its loop, on the
        // second source within 3.5 s, is scheduled 4.0 s after it.
        PlayerPrefs.SetInt("Song B", 0);
        QuietArena();
        Assert.Equal("Artist A", Shown("Artist"));
        Assert.Equal("Song A", Shown("Song"));
        AudioSource first = Named("Music").GetComponent<AudioSource>(), second = Named("MusicSecondary").GetComponent<AudioSource>();
        Assert.Equal("Song A intro", first.played.Single().name);
        Assert.True(RunUntil(() => second.played.Count == 1, 3.5f));
        Assert.Equal("Song A loop", second.clip.name);
        Assert.Equal(first.scheduledTime + 4.0, second.scheduledTime, 3);

        // One second after death both sources run near half pitch; 2.1 s after it, the second is
        // silent and HighCutFreq reads 22000.
        PublicVars.instance.PlayerHealth.Die();
        Engine.Run(1f);
        Assert.InRange(first.pitch, 0.45f, 0.55f);
        Assert.Equal(first.pitch, second.pitch);
        Engine.Run(1.1f);
        Assert.Equal(0f, second.volume);
        Field<AudioMixer>(PublicVars.instance.Music, "m_Music").GetFloat("HighCutFreq", out float highCut);
        Assert.Equal(22000f, highCut);
    }

    [Fact]
    public void ATypedEffectPlaysARandomClipOfItsTypeAndAClipPlaysDirectly()
    {
        QuietArena();
        var played = SFX.instance.GetComponent<AudioSource>().played;
        played.Clear();
        for (int i = 0; i < 10; i++) SFX.instance.PlayEffect(SFX.SFXTypes.BloodSplat);
        Assert.All(played, c => Assert.StartsWith("BloodSplat", c.name));
        // Exactly two distinct clips in ten random picks: the check counts on both being drawn.
        Assert.Equal(2, played.Distinct().Count());
        var clip = new AudioClip { name = "Direct" };
        SFX.instance.PlayFX(clip, 0.5f);
        SoundEffects.instance.PlayEffect(clip);
        Assert.Same(clip, played.Last());
        Assert.Same(clip, SoundEffects.instance.GetComponent<AudioSource>().played.Single());
    }

    [Fact]
    public void DecalsAreCappedOldestFirstTimedOnesLeaveTheListAndABloodDropLandsAsASplotch()
    {
        // This setting caps decals at 100: of 101 added the oldest is destroyed after a frame; the
        // hurt spawn's decal then pushes out the second, the list staying at 100, and 0.6 s later
        // one timed decal leaves it.
        PlayerPrefs.SetString("DecalAmount", "Maximum Performance");
        QuietArena();
        var decals = PublicVars.instance.DecalManager;
        var added = Enumerable.Range(0, 101).Select(i => new GameObject("Decal" + i)).ToList();
        foreach (GameObject d in added) decals.AddDecal(d);
        Engine.RunFrame();
        Assert.False(added[0]);
        Assert.True(added[1]);
        var list = Field<List<GameObject>>(decals, "mActiveDecals");
        Instantiate("m_HurtSpawn");
        Engine.RunFrame();
        Assert.Equal(100, list.Count);
        Assert.False(added[1]);
        Engine.Run(0.6f);
        Assert.Equal(99, list.Count);

        // Euler(0, 0, 90) turns local up (0, 1) into world (-1, 0), the way the x check expects
        // the drop to go.
        GameObject drop = Object.Instantiate(Field<GameObject[]>(EnemyHealthPrefab(), "m_DeathSpawns")[0], Vector3.zero, Quaternion.Euler(0f, 0f, 90f));
        Engine.Run(0.2f);
        Assert.True(drop.transform.position.x < -0.1f);
        // The child is read while the drop exists; once the drop is gone it must stand alone with
        // a Splotch sprite on Background and the drop's rotation.
        Transform splotch = drop.transform.GetChild(0);
        Assert.True(RunUntil(() => !drop, 0.4f));
        Assert.Null(splotch.parent);
        var look = splotch.GetComponent<SpriteRenderer>();
        Assert.StartsWith("Splotch", look.sprite.name);
        Assert.Equal("Background", look.sortingLayerName);
        Assert.True(splotch.rotation == Quaternion.Euler(0f, 0f, 90f));
    }

    /// <summary>
    /// The turret prefab's EnemyHealth, read from the Waves object's WaveManager; its fields hold
    /// the other prefabs used here.
    /// </summary>
    static EnemyHealth EnemyHealthPrefab() { return Field<GameObject>(Named("Waves").GetComponent<WaveManager>(), "m_TurretA").GetComponent<EnemyHealth>(); }

    /// <summary>
    /// Spawns the named field's GameObject at the origin, unrotated; Object.Instantiate is written
    /// in full because this method shadows it.
    /// </summary>
    static GameObject Instantiate(string healthField)
    {
        return Object.Instantiate(Field<GameObject>(EnemyHealthPrefab(), healthField), Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// An empty setting gives 100, the cap Maximum Performance gave above.
    /// </summary>
    [Theory]
    [InlineData("Maximum Decals", int.MaxValue)]
    [InlineData("Arbitrary Middle Ground", 1123)]
    [InlineData("", 100)]
    public void TheDecalCapFollowsTheSetting(string setting, int cap)
    {
        PlayerPrefs.SetString("DecalAmount", setting);
        QuietArena();
        Assert.Equal(cap, Field<int>(PublicVars.instance.DecalManager, "mMaxDecals"));
    }

    [Fact]
    public void SpriteHelpersPickShowHideFollowSnapPauseDestroyAndShake()
    {
        QuietArena();
        Immortal();
        GameObject splatter = Instantiate("m_Corpse");
        splatter.transform.position = new Vector3(0.03f, 0.04f, 0f);
        GameObject blood = Object.Instantiate(Field<GameObject[]>(EnemyHealthPrefab(), "m_PossibleBloodSplatters")[0]);
        GameObject hurt = Instantiate("m_HurtSpawn");
        GameObject marker = Object.Instantiate(Field<GameObject>(Named("Waves").GetComponent<WaveManager>(), "m_EmptySpawn"));
        GameObject eye = Still("m_EyeBomb", 3f, 3f);
        PlayerPosition = new Vector3(3f, 0f, 0f);
        Engine.RunFrame();
        Assert.False(blood.GetComponent<SpriteRenderer>().enabled);
        Assert.False(marker.GetComponent<SpriteRenderer>().enabled);
        // Positions snap to 1/16: x 0.03 * 16 = 0.48 rounds to 0, y 0.04 * 16 = 0.64 rounds to 1,
        // giving 0.0625.
        Assert.Equal(new Vector3(0f, 0.0625f, 0f), splatter.transform.position);
        // Eye5 with the player straight below the eye at (3, 0); Eye3 once the player is level and
        // to its right at (6, 3).
        Assert.Equal("Eye5", eye.GetComponentInChildren<SpriteRenderer>().sprite.name);
        PlayerPosition = new Vector3(6f, 3f, 0f);
        Engine.Run(0.3f);
        Assert.True(blood.GetComponent<SpriteRenderer>().enabled);
        Assert.StartsWith("Splatter", blood.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("Eye3", eye.GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.True(hurt.GetComponent<ParticleSystem>().isPaused);

        var corpses = new HashSet<string>();
        // More than one corpse sprite in ten taps counts on random picks.
        for (int i = 0; i < 10; i++) { Tap("R"); corpses.Add(splatter.GetComponent<SpriteRenderer>().sprite.name); }
        Assert.True(corpses.Count > 1);

        var gone = new GameObject("Gone").AddComponent<Destroy>();
        gone.Trigger();
        Engine.RunFrame();
        Assert.False(gone);

        var popup = Field<ScorePopup>(PublicVars.instance.PlayerHealth, "m_BleedTimePopup");
        Vector3 place = popup.transform.localPosition;
        // With timeScale 0 the +1 popup still moves off its place and is back within 0.3 s; 1.1 s
        // after time resumes the component still exists but no object named BleedTimePopup is
        // found.
        Time.timeScale = 0f;
        PublicVars.instance.PlayerHealth.ChangeBleedTime(1f);
        Engine.RunFrame();
        Assert.Equal("+1", Shown("BleedTimePopup"));
        Assert.NotEqual(place, popup.transform.localPosition);
        Engine.Run(0.3f);
        Assert.Equal(place, popup.transform.localPosition);
        Time.timeScale = 1f;
        Engine.Run(1.1f);
        Assert.True(popup);
        Assert.Null(Named("BleedTimePopup"));
    }

    [Fact]
    public void TheEffectsMaterialIsOnePerShaderRefusesAnUnknownShaderAndGoesWithTheScene()
    {
        QuietArena();
        var effect = PostProcessingRuntime.instance;
        var material = Field<Material>(effect, "m_Material");
        Assert.Equal(Scenes.PostShader, material.shader.name);
        Assert.Equal("PostFX - PostFX", material.name);

        var factory = Field<MaterialFactory>(effect, "m_MaterialFactory");
        // The factory returns the same material for the same shader and throws ArgumentException
        // for an unknown one; loading Menu destroys the material.
        Assert.Same(material, factory.Get(Scenes.PostShader));
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Unknown"));

        Load("Menu");
        Assert.False(material);
    }
}
