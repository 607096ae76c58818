using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh saved-data folder and an empty scene (the game keeps singletons in statics).</summary>
public abstract class GameTest : IDisposable
{
    static Dictionary<FieldInfo, object> startValues;

    protected GameTest()
    {
        RestoreStatics();
        Environment.SetEnvironmentVariable("GAME_QUIET", "1");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Screen.width = 1080; Screen.height = 1920;
        Engine.Reset();
    }

    /// <summary>
    /// Each test is a new start of the app: the game's and the native bridge's static fields go back to
    /// the values they had before the first test, and the bridge's kept lists are emptied.
    /// </summary>
    static void RestoreStatics()
    {
        const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        IEnumerable<FieldInfo> fields = typeof(GameController).Assembly.GetTypes().Concat(typeof(AlleTro.Bridge).Assembly.GetTypes().Where(t => t.Namespace == "AlleTro"))
            .Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<")).SelectMany(t => t.GetFields(all)).Where(f => !f.IsLiteral);
        if (startValues == null) startValues = fields.Where(f => !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (KeyValuePair<FieldInfo, object> start in startValues) start.Key.SetValue(null, start.Value);
        foreach (FieldInfo f in fields.Where(f => f.IsInitOnly && f.DeclaringType.Namespace == "AlleTro" && !f.FieldType.IsArray))
            f.FieldType.GetMethod("Clear").Invoke(f.GetValue(null), null);
    }

    public virtual void Dispose() { Assert.Empty(Engine.Errors); }

    /// <summary>Loads scene 0 as the program does, and runs its first frame.</summary>
    protected static void LoadMainScene()
    {
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>A new active object with a component whose inspector values come from JSON, as the scene file gives them.</summary>
    protected static T Add<T>(string json = "{}", GameObject on = null) where T : MonoBehaviour
    {
        GameObject g = on ?? new GameObject(typeof(T).Name);
        g.SetActive(false);
        T c = g.AddComponent<T>();
        JsonUtility.FromJsonOverwrite(json, c);
        g.SetActive(true);
        return c;
    }

    protected static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>A tap on a button: its message to the named active object, then a frame.</summary>
    protected static void Click(string obj, string method, object arg = null)
    {
        GameObject.Find(obj).SendMessage(method, arg);
        Engine.Frame();
    }

    /// <summary>The GUI's panels that the player sees, by field name.</summary>
    protected static string[] OpenPanels()
    {
        return typeof(GUIController).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.StartsWith("panel"))
            .Where(f => ((GameObject)f.GetValue(GUIController.instance)).activeInHierarchy).Select(f => f.Name).ToArray();
    }
}
