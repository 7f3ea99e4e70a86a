/*
 * Drives whole level flows from a scene load: a cutscene's typing and advancing, the scripted
 * waves through to the level's end and the return to the menu, endless mode's layouts, credits and
 * spawners, the death screen with its leaderboard, and retrying. Kill ends enemies through their
 * own health so that wave and score handling runs as in play, and Scene reads the active scene's
 * name to detect each transition.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class LevelFlowTests : GameTest
{
    static string Scene { get { return SceneManager.GetActiveScene().name; } }

    static void Kill(int count)
    {
        // Takes enemies in whatever order FindObjectsOfType returns, so callers count kills rather
        // than choosing targets; one frame then lets the deaths be processed.
        foreach (EnemyHealth e in Object.FindObjectsOfType<EnemyHealth>().Take(count)) e.ChangeHealth(-1000f, Vector2.up);
        Engine.RunFrame();
    }

    [Fact]
    public void CutsceneTypesItsLinesWithBlipsAndLoadsItsNextSceneAfterTheLast()
    {
        Load("HedgeMaze0CS");
        // NextScene is set to Endless so the load after the last line can be told apart from the
        // cutscene's own scene.
        Engine.Set(Named("CutScene").GetComponent<CutScene>(), "m_NextScene", "Endless");
        Engine.Run(0.3f);
        string typed = Shown("Dialogue");
        // xUnit takes the expected start first, so this checks that the partly typed text is a
        // prefix of the full first line, 4 to 10 characters long after 0.3 s.
        Assert.StartsWith(typed, "The maze woke up.");
        Assert.InRange(typed.Length, 4, 10);
        Assert.True(Named("CutScene").GetComponent<AudioSource>().played.Count >= 2);

        // The first tap completes the line being typed instead of advancing.
        Tap("Positive");
        Assert.Equal("The maze woke up.", Shown("Dialogue"));
        // The second tap advances: Image1 gives way to Image2 and the text is cleared for the next
        // line to type.
        Tap("Positive");
        Assert.Null(Named("Image1"));
        Assert.NotNull(Named("Image2"));
        Assert.Equal("", Shown("Dialogue"));

        // Three more taps reach the last line, "Go."; the scene only changes on the tap after it.
        for (int i = 0; i < 3; i++) Tap("Positive");
        Assert.Equal("Go.", Shown("Dialogue"));
        Assert.Equal("HedgeMaze0CS", Scene);
        Tap("Positive");
        Assert.Equal("Endless", Scene);
    }

    [Fact]
    public void WavesSpawnAfterTheirDelaysMoveOnAtTheThresholdAndTheLastEndsTheLevel()
    {
        Load("HedgeMaze0");
        var waves = Named("Waves").GetComponent<WaveManager>();
        // The first wave appears at load with one each of Marker, Pursuer and Shooter; its delayed
        // entry appears between 1.9 and 2.1 s.
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { "Marker(Clone)", "Pursuer(Clone)", "Shooter(Clone)", "Eye(Clone)" }.Select(Count));
        Engine.Run(1.9f);
        Assert.Equal(0, Count("Eye(Clone)"));
        Engine.Run(0.2f);
        Assert.Equal(1, Count("Turret(Clone)"));

        // Two kills leave the wave index at 0 and a third moves it to 1, with the Wave2 clip
        // played.
        Kill(2);
        Assert.Equal(0, Field<int>(waves, "m_CurrentWave"));
        Kill(1);
        Assert.Equal(1, Field<int>(waves, "m_CurrentWave"));
        Assert.Equal("Wave2", Named("Waves").GetComponent<AudioSource>().played.Last().name);

        Assert.True(RunUntil(() => Count("Pursuer(Clone)") == 2, 3.5f));
        Kill(2);
        Assert.True(RunUntil(() => Count("Boss(Clone)") == 1, 2.1f));
        Assert.Equal(1, Count("MechHorse(Clone)"));
        // Clearing the last wave ends the level and plays Wave3; the menu loads between 3.9 and
        // 4.1 s afterwards.
        Kill(10);
        Assert.Equal("Wave3", Named("Waves").GetComponent<AudioSource>().played.Last().name);
        Assert.True(PublicVars.instance.Score.LevelEnded);
        Engine.Run(3.9f);
        Assert.Equal("HedgeMaze0", Scene);
        Engine.Run(0.2f);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void EndlessModeTurnsOnALayoutBuysEnemiesWithCreditsAndSendsAFillerWhenNoneIsLeft()
    {
        PlayerPrefs.SetString("Neon", "Nope");
        PlayerPrefs.SetString("Arena", "Random");
        Load("Endless");
        // With Arena set to Random exactly one of the two layouts is active, and Neon "Nope"
        // leaves the neon layout off.
        Assert.Equal(1, Count("LayoutA") + Count("LayoutB"));
        Assert.Equal(0, Count("NeonLayout"));

        Engine.Run(1.1f);
        var spawners = Object.FindObjectsOfType<ThingSpawner>();
        Assert.NotEmpty(spawners);
        // After 1.1 s the spawners placed so far hold between 1 and 3 credits in total.
        Assert.InRange(spawners.Sum(s => s.SpawnCredits), 1, 3);

        var endless = Named("Waves").GetComponent<EndlessWave>();
        Immortal();
        Engine.Run(9.5f);
        Assert.Equal(4, Field<int>(endless, "m_SpawnCredits"));
        Engine.Run(6f);
        // The live count includes every spawn still to come: each live enemy plus each spawner's
        // Repeat+1 rounds.
        int rounds = Object.FindObjectsOfType<EnemyHealth>().Length + Object.FindObjectsOfType<ThingSpawner>().Sum(s => s.Repeat + 1);
        Assert.Equal(rounds, Field<int>(endless, "m_LiveEnemies"));

        // Reports deaths until the count is zero; on the next frame a filler spawner appears
        // within 7.1 units of the player.
        for (int live = Field<int>(endless, "m_LiveEnemies"); live > 0; live--) endless.EnemyDied();
        Engine.RunFrame();
        GameObject filler = Named("FillerSpawner(Clone)");
        Assert.InRange((filler.transform.position - PublicVars.instance.Player.position).magnitude, 0f, 7.1f);
    }

    [Theory]
    [InlineData("Empty", "Nope", 0, 0)]
    [InlineData("Random", "Please", 0, 1)]
    public void EndlessLayoutFollowsTheArenaAndNeonSettings(string arena, string neon, int layouts, int neonLayouts)
    {
        PlayerPrefs.SetString("Arena", arena);
        PlayerPrefs.SetString("Neon", neon);
        Load("Endless");
        Assert.Equal(layouts, Count("LayoutA") + Count("LayoutB"));
        Assert.Equal(neonLayouts, Count("NeonLayout"));
        var nodes = Field<Node[,]>(Named("Grid").GetComponent<AStarGrid>(), "m_Grid");
        // Each probed node must be a wall exactly when its own layout is active, so the grid
        // reflects the chosen layout.
        Assert.Equal(new[] { Count("LayoutA"), Count("LayoutB"), neonLayouts }, new[] { nodes[5, 8], nodes[12, 11], nodes[12, 4] }.Select(n => n.IsWall ? 1 : 0));
    }

    [Fact]
    public void SpawnerAppearsSpawnsOneOfAListAndAllOfAnotherRepeatsThenGoes()
    {
        Load("Endless");
        var endless = Named("Waves").GetComponent<EndlessWave>();
        endless.enabled = false;
        // Waves are disabled so that only this copy of the second spawner prefab acts.
        ThingSpawner spawner = Object.Instantiate(Field<ThingSpawner[]>(endless, "m_Spawners")[1], new Vector3(0f, 4f, 0f), Quaternion.identity);
        Engine.RunFrame();
        var look = spawner.GetComponent<SpriteRenderer>();
        // The spawner is hidden at first and visible by 2 s; by 3 s it has made one shooter and
        // one marker, by 5 s a second shooter, and then it destroys itself.
        Assert.False(look.enabled);
        Engine.Run(2f);
        Assert.True(look.enabled);
        Engine.Run(1f);
        Assert.Equal(1, Count("Shooter(Clone)"));
        Assert.Equal(1, Count("Marker(Clone)"));
        Engine.Run(2f);
        Assert.Equal(2, Count("Shooter(Clone)"));
        Assert.False(spawner);
    }

    [Fact]
    public void AfterDeathTheKilledEnemiesTheKillerAndTheLeaderboardWithThePostedScoreAreShown()
    {
        // The menu visit first gives this player the stored PlayFab ID that the leaderboard line
        // is matched against.
        Load("Menu");
        Engine.RunFrame();
        QuietArena();
        Spawn("m_TurretA", -5f, 5f);
        Spawn("m_TurretA", 5f, 5f);
        Engine.RunFrame();
        Kill(2);
        var killer = new Sprite { name = "Killer" };
        // Damage carrying a sprite records the killer before Die starts the death screen, which
        // stops time within 2.1 s.
        PublicVars.instance.PlayerHealth.ChangeHealth(-1f, Vector2.up, killer);
        PublicVars.instance.PlayerHealth.Die();
        Assert.True(RunUntil(() => Time.timeScale == 0f, 2.1f));

        // The display builds up in steps: the first killed item with its background, the second,
        // the killer text, then a third item showing the killer's sprite, and finally the
        // leaderboard panel.
        Assert.True(RunUntil(() => Object.FindObjectsOfType<EnemiesKilledDisplayItem>().Length == 1, 0.6f));
        Assert.NotNull(Named("KilledBackground"));
        Assert.True(RunUntil(() => Object.FindObjectsOfType<EnemiesKilledDisplayItem>().Length == 2, 0.25f));
        Assert.True(RunUntil(() => Named("KillerText") != null, 0.8f));
        Assert.True(RunUntil(() => Object.FindObjectsOfType<EnemiesKilledDisplayItem>().Length == 3, 0.6f));
        var shown = Object.FindObjectsOfType<EnemiesKilledDisplayItem>().Last();
        Assert.Equal("Killer", shown.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Null(Named("LeaderboardPanel"));
        Assert.True(RunUntil(() => Named("LeaderboardPanel") != null, 1.1f));
        // The entry is a rank followed by ". ", the player's ID, the posted score 210 and a line
        // break.
        Assert.Contains(". " + PlayerPrefs.GetString("PlayFabID") + " 210\n", Shown("Leaderboard"));
    }

    [Fact]
    public void RetryAfterDeathPutsTimeBackToNormalResetsTheMusicCutOffsAndReloadsTheLevel()
    {
        QuietArena();
        PublicVars.instance.PlayerHealth.Die();
        Engine.Run(2.1f);
        Assert.Equal(0f, Time.timeScale);
        // Raises the low cut so that the retry has something to reset.
        PublicVars.instance.Music.SetLowCut(1f);
        var mixer = Field<UnityEngine.Audio.AudioMixer>(PublicVars.instance.Music, "m_Music");
        // Both retry handlers run before any frame: the low cut is back to 10 and time scale to 1
        // immediately, and the next frame shows the player alive again.
        Named("RetryButton").GetComponent<MenuRestartLevel>().OnClick();
        Named("RetryButton").GetComponent<MenuLoadScene>().LoadLevel();
        mixer.GetFloat("LowCutFreq", out float lowCut);
        Assert.Equal(10f, lowCut);
        Assert.Equal(1f, Time.timeScale);
        Engine.RunFrame();
        Assert.False(PublicVars.instance.PlayerDead);

        Load("Endless");
        // From Endless the same button reloads Endless, so retry follows the current level.
        Named("RetryButton").GetComponent<MenuLoadScene>().LoadLevel();
        Engine.RunFrame();
        Assert.Equal("Endless", Scene);
    }
}
