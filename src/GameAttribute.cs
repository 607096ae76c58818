// The running race's values (coins, bucks, distance, life, save-me count) and its pause flags.
using UnityEngine;

public class GameAttribute : MonoBehaviour
{
    public static GameAttribute gameAttribute;
    public static GameAttribute Instance { get { return gameAttribute; } }

    // Score multiplier of the multiply power-up (Inspector).
    public int multiplyValue = 2;

    [HideInInspector] public bool isPlaying;
    [HideInInspector] public bool pause;
    [HideInInspector] public bool suspended;
    [HideInInspector] public int coin;
    [HideInInspector] public int bill;
    [HideInInspector] public float distance;
    [HideInInspector] public int life;
    [HideInInspector] public int saveMeCount;

    void Awake()
    {
        gameAttribute = this;
    }

    // A flag only: Time.time keeps running, so GUIController's resume countdown can finish.
    public void Pause()
    {
        pause = true;
    }

    public void Resume()
    {
        pause = false;
    }
}
