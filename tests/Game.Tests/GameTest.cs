using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh saved-data folder and an empty scene (the game keeps singletons in statics).</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_QUIET", "1");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        Screen.width = 1080; Screen.height = 1920;
        Engine.Reset();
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
}
