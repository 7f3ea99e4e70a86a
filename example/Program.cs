/*
 * The start: does Unity's part. Registers the scenes, loads the menu, then reads commands from
 * standard input, one a line, until its end or quit (see README), and prints the screen.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Engine.RunFrame();
        Engine.RunFrame();
        PrintScreen();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                Command(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
    }

    static void Command(string[] w)
    {
        switch (w[0])
        {
            case "wait": Engine.Run(Number(w[1])); PrintScreen(); break;
            case "hold": Engine.Hold(w[1]); break;
            case "release": Engine.Release(w[1]); break;
            case "tap": Engine.Hold(w[1]); Engine.RunFrame(); Engine.Release(w[1]); break;
            case "axis": Engine.SetAxis(w[1], Number(w[2])); break;
            case "mouse": Engine.SetMouse(Number(w[1]), Number(w[2])); break;
            case "click": Click(w[1], w[2], w.Length > 3 ? w[3] : null); Engine.RunFrame(); break;
            case "screen": PrintScreen(); break;
            default: Console.WriteLine("! unknown command " + w[0]); break;
        }
    }

    // What a UI button or event does: calls that public method on a component of the named object.
    public static void Click(string objectName, string method, string arg)
    {
        GameObject target = Named(objectName) ?? throw new ArgumentException("no active object " + objectName);
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.gameObject == target))
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            if (m == null) continue;
            object[] args = m.GetParameters().Select(p => Argument(arg, p.ParameterType)).ToArray();
            m.Invoke(b, args);
            return;
        }
        throw new ArgumentException(objectName + " has no method " + method);
    }

    // The commands' numbers are written with a point, whatever the machine's language.
    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    static object Argument(string arg, Type type)
    {
        if (type == typeof(int)) return int.Parse(arg);
        if (type == typeof(float)) return Number(arg);
        if (type == typeof(string)) return arg;
        GameObject go = Named(arg) ?? throw new ArgumentException("no active object " + arg);
        return type == typeof(GameObject) ? go : go.GetComponent(type);
    }

    // The first active object of that name.
    public static GameObject Named(string name)
    {
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    // The renderer's stand-in: the scene and time, every active Text and Image fill, the player,
    // the live enemies, the post-game's sprites and what the application was asked.
    public static void PrintScreen()
    {
        var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        Console.WriteLine($"== {scene.name}  time {Time.time:F2}s  scale {Time.timeScale:F2}");
        foreach (Text t in Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != ""))
            Console.WriteLine($"  {t.gameObject.name}: {t.text.Replace("\n", " | ")}");
        foreach (Image i in Object.FindObjectsOfType<Image>())
            Console.WriteLine($"  {i.gameObject.name}: {i.fillAmount:P0}");
        if (PublicVars.instance)
        {
            Console.WriteLine($"  player at {PublicVars.instance.Player.position}" + (PublicVars.instance.PlayerDead ? " (dead)" : ""));
            var enemies = Object.FindObjectsOfType<EnemyHealth>();
            Console.WriteLine($"  enemies: {enemies.Length}" + string.Concat(enemies.Select(e => $"  {e.gameObject.name.Replace("(Clone)", "")} {e.transform.position}")));
            var shown = Object.FindObjectsOfType<EnemiesKilledDisplayItem>();
            if (shown.Length > 0) Console.WriteLine("  post-game: " + string.Join(", ", shown.Select(i => (i.transform.parent.GetComponent<EnemiesKilledDisplay>() ? "killer " : "killed ") + i.GetComponentInChildren<SpriteRenderer>().sprite.name)));
        }
        if (Application.quitRequested) Console.WriteLine("  application: quit");
        if (Application.openedURL != null) Console.WriteLine("  application: opened " + Application.openedURL);
    }
}
