using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test is a new start of the game: the example's scenes, no preferences, a fixed seed.
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        PlayFabClientAPI.ForgetAllCredentials();
        PlayFabClientAPI.Reachable = true;
        UnityEngine.Random.InitState(7);
        Scenes.Register();
    }

    public void Dispose()
    {
        Assert.Empty(Engine.Errors);
    }

    // Loads a scene and runs its first frame.
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.RunFrame();
        Engine.RunFrame();
    }

    // The arena without its waves: only what the test places.
    protected static void QuietArena(PlayerVariation.MainCharacters character = PlayerVariation.MainCharacters.Explodo)
    {
        SceneManager.LoadScene("HedgeMaze0");
        Engine.RunFrame();
        GlobalVars.instance.m_SelectedCharacter = character;
        Named("Waves").GetComponent<WaveManager>().enabled = false;
        Engine.Run(0.3f);
    }

    // Bleeding never runs out.
    protected static void Immortal()
    {
        Engine.Set(PublicVars.instance.PlayerHealth, "m_DangerTime", 1000f);
    }

    // Runs frames until the condition holds, for at most that many seconds.
    protected static bool RunUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0f; t < seconds && !condition(); t += Engine.FrameTime) Engine.RunFrame();
        return condition();
    }

    protected static GameObject Named(string name) { return Program.Named(name); }

    protected static int Count(string name)
    {
        return Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
    }

    protected static string Shown(string name) { return Named(name).GetComponent<Text>().text; }

    protected static void Click(string name, string method, string arg = null)
    {
        Program.Click(name, method, arg);
        Engine.RunFrame();
    }

    protected static void Tap(string name)
    {
        Engine.Hold(name);
        Engine.RunFrame();
        Engine.Release(name);
    }

    protected static T Field<T>(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new ArgumentException(name);
    }

    // A live copy of one of the arena's enemies, by the wave manager's field for it.
    protected static GameObject Spawn(string enemy, float x, float y)
    {
        GameObject prefab = Field<GameObject>(Named("Waves").GetComponent<WaveManager>(), enemy);
        return Object.Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.identity);
    }

    // An enemy that stays where it is and doesn't attack.
    protected static GameObject Still(string enemy, float x, float y)
    {
        GameObject e = Spawn(enemy, x, y);
        foreach (Type t in new[] { typeof(Pursue), typeof(RadiusAttack), typeof(IntervalShoot), typeof(SequencedBulletFirer) })
        {
            if (e.GetComponent(t) is Behaviour b) b.enabled = false;
        }
        return e;
    }

    protected static Vector3 PlayerPosition { get { return PublicVars.instance.Player.position; } set { PublicVars.instance.Player.position = value; } }
}
