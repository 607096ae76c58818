// The level patterns: loads the patterns that the Inspector lists (the loading screen shows its
// percent) and, during a run, lays their items ahead of the player, by lane, one pattern after
// the other in list order, each beside a piece of roadside scenery from the pool whose floor
// takes the pattern's theme.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatternSystem : MonoBehaviour
{
    public const char Coin = 'C', Buck = 'B', Obstacle = 'O', Sprint = 'N', Magnet = 'M', Multiply = 'X', CoinMultiply = 'D', Box = 'K';
    // the daily mission's four symbols and the collect missions' item
    public const char Symbol1 = '1', Symbol2 = '2', Symbol3 = '3', Symbol4 = '4', Collect = 'T';

    // One string a row, one character a lane from the left, '.' for an empty spot; rows run along +z.
    [Serializable]
    public class Pattern
    {
        public string name;
        public int themeId;
        public string[] rows;
    }

    // An item on the road (gameObject set), or a spot of a loaded pattern (z = offset from its start).
    public class Item
    {
        public GameObject gameObject;
        public int lane;
        public char kind;
        public float z;
    }

    public static PatternSystem instance;
    public static PatternSystem Instance { get { return instance; } }

    public Pattern[] patterns;
    public Pull scenery;
    public FloorMaterialSelector floorMaterials;
    public float rowSpacing = 6f;
    public float firstRowDistance = 30f;
    public float layDistance = 90f;

    public readonly List<Item> items = new List<Item>();

    private readonly List<List<Item>> layouts = new List<List<Item>>();
    private readonly List<GameObject> pieces = new List<GameObject>();
    private float loadingPercent;
    private bool loadingComplete;
    private float nextRowZ;
    private int currentItemPattern = -1;

    public int CurrentItemPatternIndex { get { return currentItemPattern; } }
    public int CurrentThemeId { get { return currentItemPattern < 0 ? 0 : patterns[currentItemPattern].themeId; } }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        StartCoroutine(Load());
    }

    // One pattern a frame: its rows become the list of spots to lay.
    private IEnumerator Load()
    {
        for (int i = 0; i < patterns.Length; i++)
        {
            List<Item> layout = new List<Item>();
            string[] rows = patterns[i].rows;
            for (int r = 0; r < rows.Length; r++)
            {
                for (int l = 0; l < rows[r].Length; l++)
                {
                    if (rows[r][l] != '.')
                        layout.Add(new Item { lane = l, kind = rows[r][l], z = r * rowSpacing });
                }
            }
            layouts.Add(layout);
            loadingPercent = (i + 1) * 100f / patterns.Length;
            yield return null;
        }
        loadingPercent = 100;
        loadingComplete = true;
    }

    public bool GetLoadingComplete()
    {
        return loadingComplete;
    }

    public float GetLoadingPercent()
    {
        return loadingPercent;
    }

    void Update()
    {
        // A piece that the pool took back stops its traffic.
        for (int i = pieces.Count - 1; i >= 0; i--)
        {
            if (!pieces[i].activeSelf)
            {
                foreach (TunnelObj t in pieces[i].GetComponentsInChildren<TunnelObj>(true))
                    t.Disable();
                foreach (TunnelObj2 t in pieces[i].GetComponentsInChildren<TunnelObj2>(true))
                    t.Disable();
                pieces.RemoveAt(i);
            }
        }
        Controller player = GameController.instace.GetPlayerController();
        // Nothing is laid during the intro: the pool takes its pieces back when the race starts.
        if (player == null || !GameAttribute.gameAttribute.isPlaying || layouts.Count == 0)
            return;
        float z = player.transform.position.z;
        while (nextRowZ < z + layDistance)
            LayPattern();
        for (int i = items.Count - 1; i >= 0; i--)
        {
            if (items[i].gameObject.transform.position.z < z - 5)
                Take(items[i]);
        }
    }

    // Patterns follow one another one empty row apart.
    private void LayPattern()
    {
        currentItemPattern = (currentItemPattern + 1) % layouts.Count;
        GameController gc = GameController.instace;
        foreach (Item spot in layouts[currentItemPattern])
        {
            GameObject go = new GameObject("Item" + spot.kind);
            go.transform.position = new Vector3(gc.GetLeftLaneX() + spot.lane * gc.GetSizeLaneX(), 0, nextRowZ + spot.z);
            items.Add(new Item { gameObject = go, lane = spot.lane, kind = spot.kind });
        }
        GameObject piece = scenery.GetAvailableObject();
        piece.transform.position = new Vector3(0, 0, nextRowZ);
        piece.transform.Find("Floor").GetComponent<Renderer>().material = floorMaterials.GetMaterialForTheme(patterns[currentItemPattern].themeId);
        piece.SetActive(true);
        foreach (TunnelObj t in piece.GetComponentsInChildren<TunnelObj>())
            t.Enable();
        foreach (TunnelObj2 t in piece.GetComponentsInChildren<TunnelObj2>())
            t.Enable();
        pieces.Add(piece);
        nextRowZ += (patterns[currentItemPattern].rows.Length + 1) * rowSpacing;
    }

    // A picked or passed item leaves the road.
    public void Take(Item item)
    {
        items.Remove(item);
        Destroy(item.gameObject);
    }

    // Clears the road; the next items start firstRowDistance ahead of fromZ, with the first pattern.
    public void ResetItems(float fromZ)
    {
        foreach (Item item in items)
            Destroy(item.gameObject);
        items.Clear();
        nextRowZ = fromZ + firstRowDistance;
        currentItemPattern = -1;
    }
}
