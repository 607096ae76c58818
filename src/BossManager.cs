// The boss level that the last race reached, by the distances (score) that the Inspector lists.
using UnityEngine;

public class BossManager : MonoBehaviour
{
    private static BossManager instance;
    public static BossManager Instance { get { return instance; } }

    public float[] levelDistances = { 1000, 2500, 5000 };

    void Awake()
    {
        instance = this;
    }

    // Read on the score panel, while GameAttribute still holds the last race's distance.
    public string LevelReachedLastGame
    {
        get
        {
            int level = 0;
            while (level < levelDistances.Length && GameAttribute.gameAttribute.distance >= levelDistances[level])
                level++;
            return "Level_" + level;
        }
    }
}
