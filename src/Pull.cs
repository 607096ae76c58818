/*
 * Object pool for one prefab. Start creates pullInitialSize instances, each given a PullObject
 * whose invisibility event deactivates it, and subscribes to GameController's save-me, play and
 * game-finished events, each of which deactivates every instance. GetAvailableObject hands out the
 * first inactive instance, or creates and adds a new one when all are active, so the pool only
 * grows. An object counts as free solely because it is inactive; the pool doesn't activate what it
 * returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pull : MonoBehaviour {
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private int pullInitialSize;

    private List<PullObject> pull;

    void Start() {
        // The size is only the initial capacity; the list starts empty and fillPull adds the
        // instances.
        pull = new List<PullObject>(pullInitialSize);
        fillPull();

        GameController.Instance.OnPlayerUsedSaveMe += this.disabllePullObjects;
        GameController.Instance.OnPlay += this.disabllePullObjects;
        GameController.Instance.OnGameFinished += this.disabllePullObjects;
    }

    public GameObject GetAvailableObject() {
        // activeSelf ignores parents, so an object under an inactive parent but itself active
        // still counts as in use.
        PullObject pullObject =
             pull.Find(p => !p.gameObject.activeSelf)
             ?? addNewObjectInPull();
        return pullObject.gameObject;
    }

    private void OnPullObjectBecameInvisible(PullObject pullObject) {
        pullObject.gameObject.SetActive(false);
    }

    private PullObject addNewObjectInPull() {
        PullObject newObject = instantiatePrefab().GetComponent<PullObject>();
        pull.Add(newObject);
        return newObject;
    }

    private void fillPull() {
        for (int i = 0; i < pullInitialSize; i++)
            pull.Add(instantiatePrefab().GetComponent<PullObject>());
    }

    private GameObject instantiatePrefab() {
        GameObject newGO = Instantiate(prefab.gameObject);
        newGO.AddComponent<PullObject>(); // first add the component, then register for its events
        newGO.GetComponent<PullObject>().OnObjectBecameInvisible += OnPullObjectBecameInvisible;
        return newGO;
    }

    private void disabllePullObjects() {
        for (int i = 0; i < pull.Count; i++)
            pull[i].gameObject.SetActive(false);
    }
}
