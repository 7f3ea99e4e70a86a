/*
 * Exercises the player in the arena set up by QuietArena: thrust with drag and walls, aiming and
 * firing, ammo and overheating, dashes, frenzy and bleeding. Input and time go through Engine.
 * Results are read from PublicVars.instance, the post-processing material, UI text shown by name
 * and counts of named objects. Most tests call Immortal after QuietArena; the dash and bleeding
 * tests do not.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests : GameTest
{
    static Aim Aim { get { return PublicVars.instance.PlayerAim; } }
    /// <summary>
    /// Reads _Bloom from PostProcessingRuntime's private m_Material, fetched through Field.
    /// </summary>
    static float Bloom { get { return Field<Material>(PostProcessingRuntime.instance, "m_Material").GetFloat("_Bloom"); } }

    [Fact]
    public void AxesThrustThePlayerWithDragWallsStopItAndTheThrusterFades()
    {
        QuietArena();
        Immortal();
        Engine.SetAxis("Horizontal", 1f);
        Engine.Run(0.5f);
        Assert.InRange(PlayerPosition.x, 0.5f, 5f);
        Engine.Run(3f);
        // The walls hold the player at x 5.1 and y -7.5.
        Assert.Equal(5.1f, PlayerPosition.x, 2);
        Engine.SetAxis("Horizontal", 0f);
        Engine.SetAxis("Vertical", -1f);
        Engine.Run(4f);
        Assert.Equal(-7.5f, PlayerPosition.y, 2);

        Engine.SetAxis("Vertical", 1f);
        Engine.Run(0.5f);
        Engine.SetAxis("Vertical", 0f);
        float released = PlayerPosition.y;
        Engine.Run(1f);
        float coasted = PlayerPosition.y - released;
        Engine.Run(1f);
        // Drag must leave the second second of coasting at most half as long as the first.
        Assert.InRange(PlayerPosition.y - released - coasted, 0f, coasted / 2f);

        var gravity = PublicVars.instance.Player.GetComponent<Gravity>();
        var thruster = gravity.GetComponent<AudioSource>();
        // With gravity off and no axis input, the thruster volume settles at 0.4; thrusting takes
        // it to 0 within 0.6 s.
        gravity.GravityActive(false);
        Engine.Run(3f);
        Assert.Equal(0.4f, thruster.volume, 3);
        Engine.SetAxis("Horizontal", -1f);
        Engine.Run(0.6f);
        Assert.Equal(0f, thruster.volume, 3);
    }

    [Fact]
    public void MouseAimsTheCrosshairAndShotsAtTheIntervalFlyHurtAndKill()
    {
        QuietArena();
        Immortal();
        GameObject turret = Still("m_TurretA", -6f, 0f);
        // A mouse at x pixel 0 puts the crosshair far to the left.
        Engine.SetMouse(0f, 540f);
        Engine.RunFrame();
        Assert.True(Named("Crosshair").transform.position.x < -8f);

        Engine.Hold("Fire1");
        Engine.Run(0.5f);
        Engine.Release("Fire1");
        // Half a second of holding fire gives four shots, each with a LightGun sound, so 10 ammo
        // drops to 6.
        Assert.Equal("6", Shown("Ammo"));
        Assert.Equal(4, SFX.instance.GetComponent<AudioSource>().played.Count(c => c.name.StartsWith("LightGun")));
        Engine.Run(1f);
        // The turret is gone, no bullets remain, and the kill scores 100.
        Assert.False(turret);
        Assert.Equal(0, Count("PlayerBullet(Clone)"));
        Assert.Equal("100", Shown("Score"));
    }

    [Fact]
    public void QuickDrawFiresASecondShotShortlyAfterTheFirst()
    {
        QuietArena();
        Immortal();
        // With QUICK_DRAW, one tap gives two bullets but uses only one ammo, leaving 9.
        PublicVars.instance.PowerUps.PowerUpActive[PowerUps.Types.QUICK_DRAW] = true;
        Tap("Fire1");
        Assert.Equal(1, Count("PlayerBullet(Clone)"));
        Engine.Run(0.1f);
        Assert.Equal(2, Count("PlayerBullet(Clone)"));
        Assert.Equal("9", Shown("Ammo"));
    }

    [Fact]
    public void EachShotUsesAmmoNoneLeftOverheatsTheGunAndItCoolsBack()
    {
        QuietArena();
        Immortal();
        Engine.Hold("Fire1");
        Assert.True(RunUntil(() => Shown("Ammo") == "0", 2f));
        Engine.Release("Fire1");
        Engine.RunFrame();
        Assert.True(Aim.OverHeating);
        Assert.NotNull(Named("OverheatBG"));
        // Teleport charges are hidden while the gun is overheated and all three return once it has
        // cooled.
        Assert.Equal(0, Count("TeleCharge1") + Count("TeleCharge2") + Count("TeleCharge3"));
        Assert.InRange(Bloom, 0.9f, 1f);
        var mixer = Field<AudioMixer>(PublicVars.instance.Music, "m_Music");
        mixer.GetFloat("LowCutFreq", out float lowCut);
        // The music mixer's low-cut frequency is pushed above 20000 while the gun is overheated.
        Assert.True(lowCut > 20000f);

        // Within 2.1 s the gun cools, and ammo is back at its full 10.
        Assert.True(RunUntil(() => !Aim.OverHeating, 2.1f));
        Assert.Equal("10", Shown("Ammo"));
        Assert.Null(Named("OverheatBG"));
        Assert.Equal(3, Count("TeleCharge1") + Count("TeleCharge2") + Count("TeleCharge3"));
        Assert.Equal(0f, Bloom, 2);
    }

    [Fact]
    public void AHeatBulletThatHitsThePlayerOverheatsTheGun()
    {
        QuietArena();
        Immortal();
        Projectile heat = PublicVars.instance.ProjPool.GetProj(Projectile.ProjTypes.selfPropHeat);
        heat.transform.position = new Vector3(2f, 0f, 0f);
        // The heat bullet is placed 2 units along x and turned 180 degrees about z. Its hit must
        // overheat the gun without starting bleeding.
        heat.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
        heat.Fire(null);
        Assert.True(RunUntil(() => Aim.OverHeating, 0.5f));
        Assert.False(PublicVars.instance.PlayerHealth.Bleeding);
    }

    [Fact]
    public void ADashMovesByTheAxesSpendsAChargeLeavesGhostsHurtsEnemiesAndBurstsBagsInItsPath()
    {
        QuietArena();
        Still("m_EyeBomb", 3f, 0f);
        Named("BloodBag").transform.position = new Vector3(2f, 0.3f, 0f);
        Engine.RunFrame();
        Engine.SetAxis("Horizontal", 1f);
        Tap("Teleport");
        Engine.SetAxis("Horizontal", 0f);

        // The dash covers 4 units along x, though the ghosts spread from 0 to 5, and only the
        // third charge is spent.
        Assert.Equal(4f, PlayerPosition.x, 1);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { "TeleCharge1", "TeleCharge2", "TeleCharge3" }.Select(Count));
        Assert.Equal(new[] { 0f, 2.5f, 5f }, new[] { "DashGhost1", "DashGhost2", "DashGhost3" }.Select(g => (float)System.Math.Round(Named(g).transform.position.x, 1)));
        Assert.Equal(0, Count("Eye(Clone)"));
        Assert.Null(Named("BloodBag"));
        // The bag burst in the dash's path shows a bleed time of 6 s, and the eye bomb on the path
        // is killed.
        Assert.Equal("6s", Shown("BleedTime"));
        Assert.Contains("DASH OVERSHOOT", Object.FindObjectsOfType<Text>().Select(t => t.text));

        // The spent third charge returns within 1.6 s.
        Assert.True(RunUntil(() => Count("TeleCharge3") == 1, 1.6f));
    }

    [Fact]
    public void ADashTowardsAWallIsShortenedBeforeIt()
    {
        QuietArena();
        Immortal();
        PlayerPosition = new Vector3(1.5f, 0f, 0f);
        Engine.SetAxis("Horizontal", 1f);
        Tap("Teleport");
        // At the 4-unit length seen in the dash test, a dash from 1.5 would reach 5.5, but it ends
        // at 5.
        Assert.Equal(5f, PlayerPosition.x, 1);
        PlayerPosition = new Vector3(9.98f, 0f, 0f);
        Tap("Teleport");
        Assert.InRange(PlayerPosition.x, 10.5f, 11.6f);
    }

    [Fact]
    public void KillsFillTheFrenzyBarAndAFrenziedPlayerFiresFasterWithTheCharactersBulletUntilItDrains()
    {
        QuietArena();
        Immortal();
        // Four turrets at x -6 and y -3, -1, 1 and 3 are killed outright to fill the frenzy bar.
        for (int i = 0; i < 4; i++) Still("m_TurretA", -6f, i * 2f - 3f);
        Engine.Run(0.4f);
        foreach (EnemyHealth e in Object.FindObjectsOfType<EnemyHealth>()) e.ChangeHealth(-1000f, Vector2.up);
        Engine.RunFrame();
        Assert.NotNull(Named("FrenziedBG"));

        Engine.Hold("Fire1");
        Engine.Run(0.5f);
        Engine.Release("Fire1");
        // Frenzied firing gives 6 to 8 shots in the half second that gives four normal shots, all
        // with the character's bullet.
        Assert.InRange(Count("ExplodoFrenzyBullet(Clone)"), 6, 8);
        Assert.Equal(0, Count("PlayerBullet(Clone)"));
        // After the half second of firing, the bar has drained to between 0.9 and 0.96 full, and
        // it empties within 10 s.
        Assert.InRange(Named("FrenziedBar").GetComponent<Image>().fillAmount, 0.9f, 0.96f);
        Assert.True(RunUntil(() => Named("FrenziedBG") == null, 10f));
    }

    [Fact]
    public void AHitStartsBleedingAKillStopsItAndRunningOutKillsThePlayer()
    {
        QuietArena();
        Tap("Fire1");
        PublicVars.instance.PlayerHealth.ChangeHealth(-1f, Vector2.up, null);
        Engine.Run(1f);
        Assert.True(PublicVars.instance.PlayerHealth.Bleeding);
        Assert.NotNull(Named("DangerBarBG"));
        Assert.Equal(0, Count("PlayerBullet(Clone)"));
        Assert.Equal(Color.red, PublicVars.instance.Player.GetComponent<TrailRenderer>().startColor);
        var material = Field<Material>(PostProcessingRuntime.instance, "m_Material");
        // _Red sits between 0.15 and 0.25, and the aberration follows it exactly.
        Assert.InRange(material.GetFloat("_Red"), 0.15f, 0.25f);
        Assert.Equal(material.GetFloat("_Red"), material.GetFloat("_Aberration"));

        Still("m_TurretA", -6f, 0f);
        Engine.RunFrame();
        // Killing the one turret ends bleeding and clears the red.
        Object.FindObjectsOfType<EnemyHealth>().Single().ChangeHealth(-1000f, Vector2.up);
        Engine.RunFrame();
        Assert.False(PublicVars.instance.PlayerHealth.Bleeding);
        Assert.Equal(0f, material.GetFloat("_Red"));

        PublicVars.instance.PlayerHealth.ChangeHealth(-1f, Vector2.up, null);
        // A second hit kills the player between 3.9 and 4.1 s later. Time then slows to about half
        // after 1 s and stops after 2.1 s.
        Engine.Run(3.9f);
        Assert.False(PublicVars.instance.PlayerDead);
        Engine.Run(0.2f);
        Assert.True(PublicVars.instance.PlayerDead);
        Assert.True(PublicVars.instance.Score.LevelEnded);
        Engine.Run(1f);
        Assert.InRange(Time.timeScale, 0.4f, 0.6f);
        Engine.Run(1.1f);
        Assert.Equal(0f, Time.timeScale);
    }
}
