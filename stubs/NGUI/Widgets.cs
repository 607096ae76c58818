// Stand-in for NGUI's widgets, buttons, bars, root, panel and tools: they keep what the code sets and draw nothing.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        public void Set(float relative, float absolute) { this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
        public void Set(Transform target, float relative, float absolute) { this.target = target; Set(relative, absolute); }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint(), bottomAnchor = new AnchorPoint(), topAnchor = new AnchorPoint();

    public UIRect parent
    {
        get
        {
            Transform p = transform.parent;
            if (p == null) return null;
            // A blank placeholder's parent answers as a blank widget.
            return p.GetComponentInParent<UIRect>() ?? (p.gameObject.placeholder ? p.GetComponent<UIWidget>() : null);
        }
    }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100, height = 100;
    public int changes;
    public Vector3 worldCenter { get { return transform.position; } }
    /// <summary>
    /// Does nothing in this stub; NGUI resizes the widget to the native size of its sprite or
    /// texture.
    /// </summary>
    public void MakePixelPerfect() { }
    public void MarkAsChanged() { changes++; }
}

public abstract class UIBasicSprite : UIWidget { public float fillAmount = 1f; }
public class UISprite : UIBasicSprite { public string spriteName; }
public class UITexture : UIBasicSprite { public Texture mainTexture; }
public class UILabel : UIWidget { public string text = ""; }

public class UIWidgetContainer : MonoBehaviour { }
public class UIButtonColor : UIWidgetContainer { public Color defaultColor = Color.white, disabledColor = Color.gray; }
public class UIButton : UIButtonColor { public bool isEnabled = true; }
public class UIProgressBar : UIWidgetContainer { public float value; }
public class UISlider : UIProgressBar { }

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }
    public Scaling scalingStyle = Scaling.Flexible;
    public int manualHeight = 720, minimumHeight = 320, maximumHeight = 1536;
}

public class UIPanel : UIRect
{
    public int refreshCount;
    public void Refresh() { refreshCount++; }
}

/// <summary>Centres its grid on a child: the grid moves so that the child stands at the panel's centre.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }
    /// <summary>
    /// The grid jumps at once in this stub, while NGUI springs the panel toward the child over
    /// several frames.
    /// </summary>
    public void CenterOn(Transform target)
    {
        Transform panel = transform.parent != null ? transform.parent : transform;
        Vector3 offset = panel.position - target.position;
        offset.z = 0;
        transform.position += offset;
        centeredObject = target.gameObject;
    }
}

public static class NGUITools
{
    /// <summary>
    /// The collider is added or reused but never sized to the widget, unlike NGUI, which fits it to
    /// the widget's bounds.
    /// </summary>
    public static BoxCollider AddWidgetCollider(GameObject go) { return go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>(); }
    public static void MarkParentAsChanged(GameObject go)
    {
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) w.MarkAsChanged();
    }
}
