using UnityEngine;

// One place on a CircularScroll. Index is the shop index (IndexInShop) of the item it shows.
public class CircularScrollElement : MonoBehaviour
{
    public int Index { get; set; }
}
