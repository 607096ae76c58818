using UnityEngine;

// The "please wait" panel; this component sits on the panel and shows or hides it.
public class GUIWait : MonoBehaviour
{
    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void OpenPanelWait()
    {
        Enable();
    }

    public void ClosePanelWait()
    {
        Disable();
    }

    public bool IsPanelWait()
    {
        return gameObject.activeInHierarchy;
    }
}
