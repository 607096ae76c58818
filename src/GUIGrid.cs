using UnityEngine;

public class GUIGrid : MonoBehaviour {

    public Transform[] elements;
    public float minScale;
    public float speedScale;
    private float thresholdTocenter;
    public Camera guiCamera;
    public int focusedIndex;

    private UICenterOnChild uicenter;

    void Awake()
    {
        thresholdTocenter = Screen.width / 3;
        GetAllElements();
        uicenter = GetComponent<UICenterOnChild>();
    }

    void GetAllElements()
    {
        System.Array.Resize(ref elements, transform.childCount);
        int i = 0;
        foreach (Transform t in transform)
        {
            elements[i] = t;
            i++;
        }
    }

    void ScaleElements()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            Vector3 scr = guiCamera.WorldToScreenPoint(elements[i].position);

            if (Screen.width / 2 - scr.x < thresholdTocenter && Screen.width / 2 - scr.x > -thresholdTocenter)
            {
                elements[i].localScale = Vector3.Lerp(elements[i].localScale, Vector3.one, Time.deltaTime * speedScale);
                focusedIndex = i;
            }
            else
            {
                elements[i].localScale = Vector3.Lerp(elements[i].localScale, new Vector3(minScale, minScale, minScale), Time.deltaTime * speedScale);
            }

        }
    }

    void OffLimits()
    {
        bool touched = false;
#if UNITY_EDITOR || UNITY_STANDALONE
        touched = Input.GetMouseButton(0);
#else
        touched = Input.touchCount > 0;
#endif
    }

    void Update()
    {

        OffLimits();

        ScaleElements();
    }

    public int GetFocusedElement()
    {
        return focusedIndex;
    }

    public void FocusOn(int i)
    {
        uicenter.CenterOn(elements[i]);
    }

}
