using System.Collections.Generic;
using UnityEngine;

// The game's sounds, by name. There is no audio device: what is played, stopped, paused and
// resumed is kept in Log. Nothing plays while sound is off in the options or sounds are paused.
public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private string[] sounds = new string[0];

    public readonly List<string> Log = new List<string>();

    private bool paused;

    public static SoundManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void Play(string soundName)
    {
        if (System.Array.IndexOf(sounds, soundName) < 0)
            Debug.LogWarning("No sound named " + soundName);
        else if (GameData.LoadSound() && !paused)
            Log.Add("Play " + soundName);
    }

    public void Stop(string soundName)
    {
        Log.Add("Stop " + soundName);
    }

    public void PauseAllSounds()
    {
        paused = true;
        Log.Add("Pause");
    }

    public void ResumeAllSounds()
    {
        paused = false;
        Log.Add("Resume");
    }
}
