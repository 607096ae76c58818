using System;
using UnityEngine;

// The game's modal dialog, shown on GUIController's dialog panel. The panel's yes and no buttons
// call OnClickYes and OnClickNo, which close it and raise OnComplete with the answer. One dialog is
// open at a time: a new one replaces the one shown, with its listeners.
public class Dialog : MonoBehaviour
{
    [SerializeField]
    private string okText = "OK";

    private static Dialog instance;

    public event Action<bool> OnComplete;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A message with a single button.
    /// </summary>
    public static Dialog Create(string title, string message)
    {
        return Create(title, message, instance.okText, string.Empty);
    }

    public static Dialog Create(string title, string message, string yes, string no)
    {
        instance.OnComplete = null;
        GUIController.instance.OpenPanelDialog(title, message, yes, no);
        return instance;
    }

    public void OnClickYes()
    {
        answer(true);
    }

    public void OnClickNo()
    {
        answer(false);
    }

    /// <summary>
    /// The panel is closed before the listeners run, so one of them can open the next dialog.
    /// </summary>
    private void answer(bool result)
    {
        GUIController.instance.ClosePanelDialog();
        Action<bool> listeners = OnComplete;
        OnComplete = null;
        if (listeners != null)
            listeners(result);
    }
}
