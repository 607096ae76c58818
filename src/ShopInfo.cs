/*
 * Holds a shop item's position in the shop, its new flag, and a model prefab. Model instantiates
 * the prefab on first access and reuses that instance afterward.
 */
using UnityEngine;

[System.Serializable]
public class ShopInfo
{
    [SerializeField]
    private GameObject ModelPrefab;
    
    public int IndexInShop;

    public bool IsNew;

    private GameObject model;
    public GameObject Model
    {
        get 
        {
            // Unity's overloaded null check is also true for a destroyed instance, so a destroyed
            // model is recreated.
            if (model == null)
            {
                model = GameObject.Instantiate(ModelPrefab);
            }
            return model;
        }
    }

    public Vector3 OriginalScale
    {
        // Scale and rotation are read from the prefab, not the instance, so they stay as authored
        // however the instance has been moved.
        get { return ModelPrefab.transform.localScale; }
    }
    
    public Vector3 OriginalRotation
    {
        get { return ModelPrefab.transform.localEulerAngles; }
    }
}
