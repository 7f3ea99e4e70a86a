/*
 * Exercises enemy behaviour inside the running game. Each test loads the arena with its waves off
 * through QuietArena, places enemies with Spawn, or with Still when they should neither move nor
 * attack. It then advances the engine by frames or by seconds and reads the result from named
 * scene objects, component state, recorded animator triggers and played sounds, and from private
 * fields through reflection. Most tests call Immortal first, so a hit on the player shows up as
 * bleeding without ending the run. The base class fails any test that leaves engine errors behind.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : GameTest
{
    /// <summary>
    /// Searches children because the animator is not on the enemy's root; its recorded triggers
    /// list lets the tests follow attack states in the order they were set.
    /// </summary>
    static Animator Anim(GameObject e) { return e.GetComponentInChildren<Animator>(); }

    [Fact]
    public void DamageHurtsAndDeathLeavesSplattersSpawnsACorpseAndCountsTheKill()
    {
        QuietArena();
        GameObject shooter = Still("m_BasicRanged", -6f, 0f);
        Engine.RunFrame();
        var health = shooter.GetComponent<EnemyHealth>();
        // The test expects two hits of 1 to take all of this enemy's health: the first must leave
        // it alive with a single hurt effect, and the second must kill it.
        health.ChangeHealth(-1f, Vector2.left);
        Engine.RunFrame();
        Assert.True(shooter);
        Assert.Equal(1, Count("Hurt(Clone)"));

        health.ChangeHealth(-1f, Vector2.left);
        Engine.RunFrame();
        // Unity's implicit bool on a GameObject is false once the object is destroyed, so this
        // passes when death removed the enemy within the frame.
        Assert.False(shooter);
        Assert.Equal(1, Count("Corpse(Clone)"));
        Assert.Equal(1, Count("BloodDrop(Clone)"));
        // The splatter count may be one or two, so only that range is checked.
        Assert.InRange(Count("Splatter(Clone)"), 1, 2);
        Assert.Equal("Shooter", PublicVars.instance.m_KilledEnemySprites.Single().name);
        Assert.Equal("100", Shown("Score"));
        Assert.Equal(0.25f, Named("FrenzyBar").GetComponent<Image>().fillAmount);
        // The wave manager still counts this death even though the test spawned the enemy and
        // waves are off, so its alive counter drops from 0 to -1.
        Assert.Equal(-1, Field<int>(Named("Waves").GetComponent<WaveManager>(), "m_CurrentAliveEnemies"));
    }

    [Fact]
    public void TheBossBarFollowsItsHealthAndItsDeathKillsTheEnemiesNearby()
    {
        QuietArena();
        Immortal();
        GameObject boss = Still("m_DemonHeadA", -6f, 4f);
        GameObject near = Still("m_TurretA", -6f, 1f);
        GameObject far = Still("m_TurretA", 6f, -4f);
        Engine.RunFrame();
        // Two blows of 15 each: after the first the boss's bar reads 0.5, which means the prefab
        // starts at 30, and the second blow kills it.
        boss.GetComponent<EnemyHealth>().ChangeHealth(-15f, Vector2.up);
        Engine.RunFrame();
        Assert.Equal(0.5f, boss.GetComponentInChildren<Image>().fillAmount);

        boss.GetComponent<EnemyHealth>().ChangeHealth(-15f, Vector2.up);
        Engine.RunFrame();
        Assert.False(boss);
        // The near turret sits 3 units below the boss and dies with it, while the far one, about
        // 14.4 units away (the square root of 12²+8²), survives.
        Assert.False(near);
        Assert.True(far);
    }

    [Fact]
    public void APursuerChasesWhenFarFleesWhenNearAndOtherwiseStays()
    {
        QuietArena();
        Immortal();
        GameObject chaser = Spawn("m_BasicPursue", -8f, 0f);
        GameObject fleer = Spawn("m_BasicPursue", 0f, 0.2f);
        GameObject stayer = Spawn("m_BasicPursue", 0f, -0.8f);
        // Radius attacks are turned off so that only movement is measured; the three starting
        // distances put each pursuer in a different band of its chase, flee and hold rules.
        foreach (GameObject e in new[] { chaser, fleer, stayer }) e.GetComponent<RadiusAttack>().enabled = false;
        Engine.Run(0.5f);
        Assert.True(chaser.transform.position.x > -7.5f);
        Assert.True(fleer.transform.position.y > 0.4f);
        // The holding band is checked by exactly zero velocity rather than by an unchanged
        // position.
        Assert.Equal(Vector2.zero, stayer.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void APursuerThatCantSeeThePlayerGoesAroundTheWallByTheFlowField()
    {
        QuietArena();
        Immortal();
        // Player and chaser share a row at x=3 and x=9, and the grid test below finds a wall cell
        // at world x 5.5 on that row, so a straight run is blocked.
        PlayerPosition = new Vector3(3f, 0f, 0f);
        GameObject chaser = Spawn("m_BasicPursue", 9f, 0f);
        chaser.GetComponent<RadiusAttack>().enabled = false;
        float widest = 0f;
        // Records the widest sideways offset while waiting up to 8 s for the chaser to pass x=5;
        // an offset above 1.5 shows that it went round the wall rather than through it.
        Assert.True(RunUntil(() => { widest = Mathf.Max(widest, Mathf.Abs(chaser.transform.position.y)); return chaser.transform.position.x < 5f; }, 8f));
        Assert.True(widest > 1.5f);
    }

    [Fact]
    public void TheGridMarksWallsAStarGoesAroundThemAndTheFlowFieldPointsToTheTarget()
    {
        QuietArena();
        var grid = Named("Grid").GetComponent<AStarGrid>();
        // The grid is indexed [x,y]. From the asserts, index 17 maps to world x 5.5 and the flow
        // target at 0.5 is index 12, so world x is index−11.5 and world y is index−7.5.
        var nodes = Field<Node[,]>(grid, "m_Grid");
        Assert.True(nodes[17, 8].IsWall);
        Assert.False(nodes[12, 8].IsWall);
        Assert.Equal(new Vector3(5.5f, 0.5f, 0f), nodes[17, 8].Position);

        // Path returns the next step rather than the whole route, so that step must be exactly one
        // cell from the start in Manhattan distance.
        Vector3 next = PathFinding.instance.Path(new Vector3(3.5f, 0.5f), new Vector3(9.5f, 0.5f));
        Node start = grid.NodeFromWorldPosistion(new Vector3(3.5f, 0.5f));
        Assert.Equal(1, Mathf.Abs(Mathf.RoundToInt(next.x - start.Position.x)) + Mathf.Abs(Mathf.RoundToInt(next.y - start.Position.y)));
        // A straight route from 3.5 to 9.5 is 6 steps; a FinalPath of 10 nodes with no walls is
        // the detour around the cell at 5.5.
        Assert.Equal(10, grid.FinalPath.Count);
        Assert.DoesNotContain(grid.FinalPath, n => n.IsWall);

        var field = Named("Grid").GetComponent<FlowField>();
        field.GenerateField(new Vector3(0.5f, 0.5f));
        // Flow vectors are computed after GenerateField has filled the distances for target
        // (0.5,0.5).
        grid.CalculateFlowVectors();
        Assert.Equal(0, nodes[12, 8].FlowDistance);
        // Node [9,8] is world (-2.5,0.5), three cells left of the target, so its distance is 3 and
        // it points right; node [12,11] is at (0.5,3.5), three cells above, so it points down.
        Assert.Equal(3, nodes[9, 8].FlowDistance);
        Assert.Equal(Vector2.right, nodes[9, 8].FlowVector);
        Assert.Equal(Vector2.down, nodes[12, 11].FlowVector);
    }

    [Fact]
    public void ARangedEnemyInSightWindsUpFiresAnAimedVolleyCoolsDownAndPursues()
    {
        QuietArena();
        Immortal();
        GameObject shooter = Spawn("m_BasicRanged", -5f, 0f);
        // Explodo's explosions are for its own bullets
        GameObject behind = Still("m_TurretA", 0.8f, 0f);
        // Windup marks the start of the attack, and pursuit must be off while the shooter winds
        // up.
        Assert.True(RunUntil(() => Anim(shooter).triggers.Contains("Windup"), 1f));
        Assert.False(shooter.GetComponent<Pursue>().Active);
        // A volley is three aimed bullets; their directions are read one frame later, and every
        // bullet must travel toward +x, away from the shooter at x=-5.
        Assert.True(RunUntil(() => Count("AimedBullet(Clone)") == 3, 2f));
        Engine.RunFrame();
        Assert.All(Object.FindObjectsOfType<Projectile>(), p => Assert.True(p.GetComponent<Rigidbody2D>().velocity.x > 0f));
        Assert.True(RunUntil(() => shooter.GetComponent<Pursue>().Active, 2f));
        Assert.Equal("Run", Anim(shooter).triggers.Last());

        // Once the bullets are gone the player is bleeding, and all three bullets are back in the
        // pool's self-aimed list.
        Assert.True(RunUntil(() => Count("AimedBullet(Clone)") == 0, 1f));
        Assert.True(PublicVars.instance.PlayerHealth.Bleeding);
        Assert.Equal(4f, Field<float>(behind.GetComponent<EnemyHealth>(), "m_CurrentHealth"));
        Assert.Equal(3, Field<List<Projectile>>(PublicVars.instance.ProjPool, "m_SelfAimedRegList").Count);

        // Putting the player directly below the shooter (both at x=-5) makes the next aimed
        // bullet's normalized velocity exactly Vector2.down.
        PlayerPosition = new Vector3(-5f, -5f, 0f);
        Assert.True(RunUntil(() => Count("AimedBullet(Clone)") == 1, 5f));
        Engine.RunFrame();
        Assert.True(Object.FindObjectsOfType<Projectile>().Single().GetComponent<Rigidbody2D>().velocity.normalized == Vector2.down);
    }

    [Fact]
    public void ARadiusAttackWindsUpHitsWithinItsRadiusThenCoolsDownOrDies()
    {
        QuietArena();
        Immortal();
        GameObject pursuer = Spawn("m_BasicPursue", 1f, 0f);
        GameObject eye = Spawn("m_EyeBomb", -6f, 0f);
        // The pursuer is 1 unit from the player: at 0.1 s it is winding up without a hit yet; by
        // 0.6 s the hit has landed and it is back to Idle, then to Run within a further 1.1 s.
        Engine.Run(0.1f);
        Assert.Equal("Windup", Anim(pursuer).triggers.Last());
        Assert.False(PublicVars.instance.PlayerHealth.Bleeding);
        Engine.Run(0.5f);
        Assert.True(PublicVars.instance.PlayerHealth.Bleeding);
        Assert.Equal("Idle", Anim(pursuer).triggers.Last());
        Assert.True(RunUntil(() => Anim(pursuer).triggers.Contains("Run"), 1.1f));

        // The eye bomb dies by itself within 5 s and leaves the only corpse.
        Assert.True(RunUntil(() => !eye, 5f));
        Assert.Equal(1, Count("Corpse(Clone)"));
    }

    [Fact]
    public void TheTenSequenceFilesParseAndAFirerFiresItsSegmentsAtTheirAnglesAndDelays()
    {
        // German culture writes decimals with a comma, so parsing under it shows the sequence
        // files are read without depending on the current culture; FourWay's delay must still come
        // out as 0.8.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        QuietArena();
        Immortal();
        var preloader = PublicVars.instance.BulletSeqPreloader;
        foreach (BulletSeqPreloader.BulletSeqs seq in System.Enum.GetValues(typeof(BulletSeqPreloader.BulletSeqs)))
            Assert.NotEmpty(preloader.getBulletSequence(seq));
        var fourWay = preloader.getBulletSequence(BulletSeqPreloader.BulletSeqs.FourWay).Single();
        Assert.Equal(new[] { 0f, 90f, 180f, 270f }, fourWay.Bullets.Select(b => b.Angle));
        Assert.All(fourWay.Bullets, b => Assert.Equal(Projectile.ProjTypes.selfPropReg, b.Bullet));
        Assert.Equal(0.8f, fourWay.Delay);
        var intermittent = preloader.getBulletSequence(BulletSeqPreloader.BulletSeqs.IntermittentYellow);
        // IntermittentYellow has three segments, and the last one fires no bullets.
        Assert.Equal(new[] { 1, 1, 0 }, intermittent.Select(s => s.Bullets.Count));
        Assert.Equal(Projectile.ProjTypes.selfAimHeat, preloader.getBulletSequence(BulletSeqPreloader.BulletSeqs.Red).Single().Bullets.Single().Bullet);

        GameObject turret = Spawn("m_TurretA", -6f, 4f);
        // Replaces the turret's sequences with FourWay alone; 2/60 s is enough time for the first
        // four-bullet volley.
        Engine.Set(turret.GetComponent<SequencedBulletFirer>(), "m_BulletSequences", new[] { BulletSeqPreloader.BulletSeqs.FourWay });
        Engine.Run(2f / 60f);
        Assert.Equal(4, Count("Bullet(Clone)"));
        Engine.RunFrame();
        var directions = Object.FindObjectsOfType<Projectile>().Select(p => p.GetComponent<Rigidbody2D>().velocity.normalized).ToList();
        Assert.Contains(directions, d => d == Vector2.up);
        Assert.Contains(directions, d => d == Vector2.left);
        // played is read as a live list: at about 0.78 s (2/60 + 0.75) there is still one volley,
        // and by about 0.88 s a second one has played, which brackets FourWay's 0.8 s delay.
        var volleys = turret.GetComponent<AudioSource>().played;
        Engine.Run(0.75f);
        Assert.Single(volleys);
        Engine.Run(0.1f);
        Assert.Equal(2, volleys.Count);
    }

    [Fact]
    public void TheMechHorsesStrikeFiresItsSequenceOncePerStrike()
    {
        QuietArena();
        Immortal();
        GameObject horse = Spawn("m_MechHorseA", 1f, 0f);
        Engine.RunFrame();
        // The segment count is read after the first frame, once the horse's firer has loaded its
        // sequence.
        int segments = Field<List<BulletSeqPreloader.Segment>>(horse.GetComponent<SequencedBulletFirer>(), "m_Segments").Count;
        var volleys = horse.GetComponent<AudioSource>().played;
        // For the first 0.4 s the horse has not struck, so nothing has fired.
        Engine.Run(0.4f);
        Assert.Empty(volleys);
        // by each strike (Idle), the one before has fired its whole sequence once
        Assert.True(RunUntil(() => Anim(horse).triggers.Count(t => t == "Idle") == 2, 2f));
        Assert.Equal(segments, volleys.Count);
        Assert.True(RunUntil(() => Anim(horse).triggers.Count(t => t == "Idle") == 3, 2f));
        Assert.Equal(2 * segments, volleys.Count);
    }

    [Fact]
    public void TheWaveFileIsReadWithSpacesAndLineBreaksIntoListsWavesAndEnemies()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        SceneManagement();
        var waves = Named("Waves").GetComponent<WaveManager>();
        // The asserts trace the format. Each enemy is name,x,y closed by '|'. The number before
        // '!' is that wave's delay. The number before '$', or at the end of the text, is the
        // list's enemy threshold. So list one holds two enemies with delay 0.5 and threshold 3,
        // and list two holds shield with threshold 0, across spaces, LF and CRLF.
        Engine.Set(waves, "m_WaveFile", new TextAsset("basicPursue, 1, 2 |\n eyeBomb,-3,4| 0.5 !\r\n 3 $ shield,4,5|1!0"));
        Engine.RunFrame();
        var lists = Field<List<Waves.WaveList>>(waves, "m_WaveLists");
        Assert.Equal(new[] { 3, 0 }, lists.Select(l => l.EnemyThreshold));
        Assert.Equal(0.5f, lists[0].Waves.Single().Delay);
        Assert.Equal(new[] { "basicPursue", "eyeBomb" }, lists[0].Waves[0].Enemies.Select(e => e.Enemy));
        Assert.Equal(new Vector3(-3f, 4f, 0f), lists[0].Waves[0].Enemies[1].Position);
        Assert.Equal("shield", lists[1].Waves.Single().Enemies.Single().Enemy);
    }

    /// <summary>
    /// Loads the arena and runs a single frame, so the wave file the test sets next is the one read
    /// on the following frame.
    /// </summary>
    static void SceneManagement()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("HedgeMaze0");
        Engine.RunFrame();
    }
}
