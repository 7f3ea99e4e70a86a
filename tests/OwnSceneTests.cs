/*
 * Exercises game components in scenes that are assembled in code rather than loaded from assets.
 * Own registers a builder with Engine.AddScene and then loads it. Builders create objects with Obj
 * and set serialized fields by name through Add. Platformer, Sea and Dev are named builders, while
 * the wheel and pool tests pass inline lambdas. Each test then drives input and time through
 * Engine and checks positions, tiles, shown text, animator triggers and played clips.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

// The jobs whose scenes the example doesn't hold: each test builds its own scene the same way.
public class OwnSceneTests : GameTest
{
    /// <summary>
    /// Used as a layer index: Spikes are put on this layer, and DeathCheck gets the mask 1 &lt;&lt;
    /// 14 for it.
    /// </summary>
    const int Obstacles = 14;

    /// <summary>
    /// The builder must be registered under the name before Load, and both Platformer tests
    /// register the same name.
    /// </summary>
    static void Own(string name, System.Action build)
    {
        Engine.AddScene(name, build);
        Load(name);
    }

    /// <summary>
    /// Fills PublicVars' m_Player and m_PlayerAim from the given player, so in Platformer it runs
    /// after Aim is added; the Sea and Pool players get no Aim, so that lookup finds none.
    /// </summary>
    static void Shared(GameObject player)
    {
        Add<PublicVars>(Obj("PublicVars"), "m_Player", player.transform, "m_PlayerAim", player.GetComponent<Aim>());
    }

    static void Platformer()
    {
        Globals();
        GameObject player = Obj("Player");
        player.AddComponent<AudioSource>();
        GameObject look = Visual(player, "Player");
        // The half-bounds 0.4 by 0.5 are what the wall check below works from: a player of
        // half-width 0.4 stops 0.4 short of a wall face.
        Add<Gravity>(player, "m_HalfBounds", new Vector2(0.4f, 0.5f), "m_Inset", 0.05f, "m_WallLayers", 1 << Walls);
        // Aim is added but disabled, so Shared can hand it to PublicVars while it gets no Unity
        // updates.
        player.AddComponent<Aim>().enabled = false;
        Add<Movement>(player, "m_MaxSpeed", 5f, "m_Acceleration", 20f, "m_BrakingFactor", 5f, "m_Sprite", look.GetComponent<SpriteRenderer>(), "m_Anim", look.GetComponent<Animator>());
        // The bounds 0.8 by 1 are twice Gravity's half-bounds, so the death check covers the same
        // box.
        Add<DeathCheck>(player, "m_Obstacles", 1 << Obstacles, "m_Bounds", new Vector2(0.8f, 1f), "m_DeathSFX", Clip("Death"));
        Shared(player);
        // A wall 1 wide centred at x 4 has its left face at 3.5, so the player stops at 3.5 - 0.4
        // = 3.1, as asserted after the second run right.
        Add<BoxCollider2D>(Obj("Wall", null, 4f, 0f, Walls), "size", new Vector2(1f, 4f));
        Add<BoxCollider2D>(Obj("Spikes", null, -4f, 0f, Obstacles), "size", new Vector2(1f, 1f));
        GameObject enemy = Obj("Enemy", null, 0f, 3f);
        Add<SpriteRenderer>(enemy);
        // The enemy swings between x -2 and 2 at height 3, taking 4 s for a full back-and-forth.
        Add<BasicEnemyPingPong>(enemy, "m_LeftPoint", Obj("Left", null, -2f, 3f).transform, "m_RightPoint", Obj("Right", null, 2f, 3f).transform, "m_FullPeriod", 4f);
    }

    [Fact]
    public void PlatformerMovesFacesBrakesDiesOnAnObstacleAndReloadsWhileTheEnemyPingPongs()
    {
        Own("Platformer", Platformer);
        GameObject player = Named("Player");
        var look = player.GetComponentInChildren<SpriteRenderer>();
        Engine.Hold("Right");
        Engine.Run(0.5f);
        Engine.Release("Right");
        float x = player.transform.position.x;
        Assert.InRange(x, 0.5f, 3f);
        Assert.False(look.flipX);
        // With Right released, braking must still leave between 0.1 and 1.5 of coasting in one
        // second.
        Engine.Run(1f);
        Assert.InRange(player.transform.position.x - x, 0.1f, 1.5f);
        Engine.Hold("Right");
        Engine.Run(2f);
        Engine.Release("Right");
        Assert.Equal(3.1f, player.transform.position.x, 2);

        Engine.Hold("Left");
        Engine.Run(0.3f);
        Assert.True(look.flipX);
        // Running left from 3.1 heads for the spikes at x -4, and the loop waits up to 4 s for the
        // Die trigger.
        Assert.True(RunUntil(() => player.GetComponentInChildren<Animator>().triggers.Contains("Die"), 4f));
        Engine.Release("Left");
        // Single also proves that only one clip, the death sound, was played.
        Assert.Equal("Death", player.GetComponent<AudioSource>().played.Single().name);
        float died = Time.time;
        Assert.InRange(Named("Enemy").transform.position.x, -2f, 2f);
        // The player is looked up by name again, and x 0 marks the restart position, reached about
        // 2 s after death.
        Assert.True(RunUntil(() => Named("Player").transform.position.x == 0f, 2.1f));
        Assert.Equal(2f, Time.time - died, 1);

        // R is pressed once the player has restarted, and a Die trigger on the new player shows
        // that it kills them again.
        Tap("R");
        Assert.Contains("Die", Named("Player").GetComponentInChildren<Animator>().triggers);
    }

    [Fact]
    public void TheEnemyPingPongsBetweenItsPointsOncePerPeriod()
    {
        Own("Platformer", Platformer);
        Transform enemy = Named("Enemy").transform;
        // Each half period is 2 s, so the enemy must reach each end within 2.1 s; it faces flipped
        // at the right end and unflipped at the left.
        Assert.True(RunUntil(() => enemy.position.x > 1.99f, 2.1f));
        Assert.True(Named("Enemy").GetComponent<SpriteRenderer>().flipX);
        Assert.True(RunUntil(() => enemy.position.x < -1.99f, 2.1f));
        Assert.False(Named("Enemy").GetComponent<SpriteRenderer>().flipX);
    }

    /// <summary>
    /// Tiles are separate instances so that Assert.Same can tell which tile the generator placed.
    /// </summary>
    static TileBase Wall = new TileBase { name = "Wall" }, Temp = new TileBase { name = "Temp" }, Shadow = new TileBase { name = "Shadow" }, Flood = new TileBase { name = "Flood" };

    /// <summary>
    /// m_Generate is true only when a next map is given, so First gets true and Second false.
    /// Second's tiles are still checked after First runs through its m_NextMapToGenerate. The fixed
    /// seed and threshold make the layout repeatable.
    /// </summary>
    static PerlinNoiseLevelGen Generator(string name, int width, int height, Vector2Int corner, int seed, Tilemap cutout, PerlinNoiseLevelGen next, FillMapWithProps props)
    {
        GameObject go = Obj(name);
        return Add<PerlinNoiseLevelGen>(go, "m_Generate", next != null, "m_FillHoles", true, "m_NextMapToGenerate", next, "m_Props", props,
            "m_Width", width, "m_Height", height, "m_BorderX", 2, "m_BorderY", 2, "m_BottomRightCorner", corner, "m_ThresholdType", 0,
            "m_Threshold", 0.6f, "m_Threshold2", 0.9f, "m_ScaleX", 0.15f, "m_ScaleY", 0.15f, "m_UseSeed", true, "m_Seed", seed,
            "m_MinimumFloorArea", 60, "m_Map", Add<Tilemap>(Obj(name + "Map", go)), "m_MapCutout", cutout, "m_MapWallSide", Add<Tilemap>(Obj(name + "WallSide", go)),
            "m_TempTile", Temp, "m_FinalTile", Wall, "m_ShadowTile", Shadow, "m_FloodTile", Flood);
    }

    static void Sea()
    {
        Globals();
        GameObject player = Obj("Player", null, 40f, 40f);
        Shared(player);
        Add<SeaManager>(Obj("SeaManager"), "m_CoinText", Label("Coins", null));
        GameObject coin = Engine.Prefab("Coin");
        Add<Coin>(coin, "m_TriggerDistance", 0.6f);
        var props = Add<FillMapWithProps>(Obj("Props"), "m_Props", new[] { coin }, "m_Chance", 0.05f);
        Tilemap cutout = Add<Tilemap>(Obj("Cutout"));
        // A column of walls at x -15 for y -10 to 9 is the cutout's left edge. The test asserts
        // that this column of the First map stays empty.
        for (int y = -10; y < 10; y++) cutout.SetTile(new Vector3Int(-15, y, 0), Wall);
        cutout.gameObject.SetActive(false);
        // Second is 16 by 12 from corner (20, -6); the test expects a wall at that corner and
        // floor at (28, 0).
        PerlinNoiseLevelGen second = Generator("Second", 16, 12, new Vector2Int(20, -6), 4, null, null, null);
        // First spans x -15 to 14 and y -10 to 9, the 600 cells listed in the test.
        Generator("First", 30, 20, new Vector2Int(-15, -10), 4, cutout, second, props);
    }

    [Fact]
    public void AGeneratedMapHasWallsAroundAnOpenCentreShadowsAndPropsOnTheFloorAndItsCoinsAreCollected()
    {
        Own("Sea", Sea);
        // Runs two frames at 60 per second before the maps are read.
        Engine.Run(2f / 60f);
        Tilemap map = Named("FirstMap").GetComponent<Tilemap>(), side = Named("FirstWallSide").GetComponent<Tilemap>();
        var cells = (from x in Enumerable.Range(-15, 30) from y in Enumerable.Range(-10, 20) select new Vector3Int(x, y, 0)).ToList();
        // Checks the outer ring at x -14 and 14 and y -10 and 9; x -15 is left out because the
        // cutout clears it.
        Assert.All(cells.Where(c => c.x > -15 && (c.x == -14 || c.x == 14 || c.y == -10 || c.y == 9)), c => Assert.Same(Wall, map.GetTile(c)));
        Assert.Null(map.GetTile(new Vector3Int(-15, 0, 0)));
        Assert.Null(map.GetTile(new Vector3Int(0, 0, 0)));
        // Open cells must number at least the minimum floor area of 60 and at most all 30 × 20 =
        // 600 cells.
        Assert.InRange(cells.Count(c => !map.HasTile(c)), 60, 600);
        Assert.All(cells, c => Assert.True(map.GetTile(c) == null || map.GetTile(c) == Wall));
        // Each open cell with a wall directly above gets Shadow on the wall-side map; y < 9 keeps
        // that neighbour inside the map.
        Assert.All(cells.Where(c => c.y < 9 && !map.HasTile(c) && map.GetTile(c + new Vector3Int(0, 1, 0)) == Wall), c => Assert.Same(Shadow, side.GetTile(c)));

        Tilemap next = Named("SecondMap").GetComponent<Tilemap>();
        Assert.Same(Wall, next.GetTile(new Vector3Int(20, -6, 0)));
        Assert.Null(next.GetTile(new Vector3Int(28, 0, 0)));
        var coins = Object.FindObjectsOfType<Coin>();
        Assert.NotEmpty(coins);
        // Flooring a coin's position gives its cell, so (3.4, -2.6) maps to (3, -3).
        var coinCells = coins.Select(c => new Vector3Int(Mathf.FloorToInt(c.transform.position.x), Mathf.FloorToInt(c.transform.position.y), 0));
        Assert.All(coinCells, c => Assert.True(cells.Contains(c) && !map.HasTile(c)));
        Assert.Equal("0 / " + coins.Length, Shown("Coins"));
        // The player is placed on the coin, well within its 0.6 trigger distance. One frame then
        // counts the coin and destroys it, and a destroyed Unity object compares as false.
        PlayerPosition = coins[0].transform.position;
        Engine.RunFrame();
        Assert.Equal("1 / " + coins.Length, Shown("Coins"));
        Assert.False(coins[0]);
    }

    static void Dev()
    {
        Globals();
        Add<DevCharSwap>(Obj("DevCharSwap"), "m_StartGame", true);
        Add<DevLoadScene>(Obj("DevLoadScene"), "m_LevelName", "Menu");
    }

    /// <summary>
    /// The animator controller's name identifies the character being played.
    /// </summary>
    static string Played { get { return PublicVars.instance.Player.GetComponentInChildren<Animator>().runtimeAnimatorController.name; } }

    [Fact]
    public void TheCharacterChosenByKeyInTheMenuOrOnAnEarlierLaunchIsTheOnePlayed()
    {
        Own("Dev", Dev);
        // Alpha2 picks a character and starts the game, which first opens HedgeMaze0CS.
        Tap("Alpha2");
        Assert.Equal("HedgeMaze0CS", SceneManager.GetActiveScene().name);
        Load("HedgeMaze0");
        Assert.Equal("Penny", Played);
        Assert.Equal("PennyFrenzyBullet", Field<GameObject>(Named("Gun").GetComponent<ProjectileGun>(), "m_FrenziedProjectile").name);

        Load("Menu");
        // Cycling by 1 from Penny gives Manwell on the next load.
        Named("Settings").GetComponent<MenuPlayerPrefs>().CycleCharacter(1);
        Load("HedgeMaze0");
        Assert.Equal("Manwell", Played);

        // A stored Character preference is what the menu picks up on its next load.
        PlayerPrefs.SetString("Character", "Brutine");
        Load("Menu");
        Load("HedgeMaze0");
        Assert.Equal("Brutine", Played);

        Load("Dev");
        // Positive makes DevLoadScene load its m_LevelName, which is Menu.
        Tap("Positive");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ArrowsSpinTheWheelAndItsMotionAmountIsClamped()
    {
        Own("Wheel", () =>
        {
            GameObject wheel = Obj("Wheel");
            wheel.AddComponent<Rigidbody>();
            Add<ExampleWheelController>(wheel, "acceleration", 50f, "motionVectorRenderer", Add<SpriteRenderer>(Obj("Motion")));
        });
        var body = Named("Wheel").GetComponent<Rigidbody>();
        Material material = Named("Motion").GetComponent<SpriteRenderer>().material;
        Engine.Hold("UpArrow");
        Engine.Run(0.2f);
        // At acceleration 50 for 0.2 s the speed is about 10, held as negative x, and the motion
        // amount is about 0.1. At the cap of -100 the amount would be 1, but it stays clamped at
        // 0.25.
        Assert.InRange(body.angularVelocity.x, -10f, -9f);
        Assert.Equal(0.1f, material.GetFloat("_MotionAmount"), 1);
        Engine.Run(3f);
        Assert.Equal(-100f, body.angularVelocity.x, 1);
        Assert.Equal(0.25f, material.GetFloat("_MotionAmount"));
        Engine.Release("UpArrow");
        Engine.Hold("DownArrow");
        // Four seconds of reverse acceleration take -100 through 0 to the opposite cap, so the
        // amount is clamped at -0.25.
        Engine.Run(4f);
        Assert.Equal(-0.25f, material.GetFloat(Shader.PropertyToID("_MotionAmount")));
    }

    [Fact]
    public void TheProjectilePoolFillsAtStartAndHandsOutProjectilesSetUpFromADTO()
    {
        Own("Pool", () =>
        {
            Shared(Obj("Player"));
            // The pool starts with two clones; asking for a third makes a new one, so three
            // distinct projectiles exist.
            Add<ProjectileManager>(Obj("Projectiles"), "mBaseProjectile", Bullet("Pooled", Projectile.ProjTypes.selfPropReg, 1f), "mStartingProjectileNumber", 2);
            // Every projectile handed out takes this DTO's animator override, named Fireball.
            Add<ProjectileDTO>(Obj("DTO"), "m_AnimatorOverride", new AnimatorOverrideController { name = "Fireball" });
        });
        Assert.Equal(2, Count("Pooled(Clone)"));
        var dto = Named("DTO").GetComponent<ProjectileDTO>();
        Projectile[] handed = Enumerable.Range(0, 3).Select(i => ProjectileManager.instance.SpawnProjectile(dto, new Vector3(i, 1f, 0f))).ToArray();
        Assert.Equal(3, handed.Distinct().Count());
        Assert.Equal(3, Count("Pooled(Clone)"));
        Assert.True(handed[1].transform.position == new Vector3(1f, 1f, 0f));
        Assert.All(handed, p => Assert.Equal("Fireball", p.GetComponentInChildren<Animator>().runtimeAnimatorController.name));
    }
}
