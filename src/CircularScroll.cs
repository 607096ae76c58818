using System.Collections.Generic;
using UnityEngine;

// Garage carousel: one element per shop item, in a row around the selected one that wraps round
// at both ends. Next/Previous (the carousel's buttons) move the selection while the scroll is
// enabled; the selected element turns on itself while auto-rotation is on. It tells its
// ScrollSelectorController which item each element shows and which one is selected.
public class CircularScroll : MonoBehaviour
{
    [SerializeField]
    private GameObject elementPrefab;

    [SerializeField]
    private float spacing = 3f;

    [SerializeField]
    private float autoRotationSpeed = 20f;

    private ScrollSelectorController selector;
    private List<CircularScrollElement> elements;
    private int selected;
    private bool scrollEnabled = true;
    private bool autoRotation = true;

    public GameObject SelectedObject
    {
        get { return elements == null ? null : elements[selected].gameObject; }
    }

    /// <summary>
    /// Shows the carousel for the selector, on its selected item. The elements are made on the
    /// first call, one per item, element i showing shop index i.
    /// </summary>
    public void Show(ScrollSelectorController controller)
    {
        selector = controller;
        gameObject.SetActive(true);
        if (elements == null)
        {
            elements = new List<CircularScrollElement>();
            for (int i = 0; i < selector.ElementsCount; i++)
            {
                GameObject element = Instantiate(elementPrefab);
                element.transform.parent = transform;
                CircularScrollElement scrollElement = element.AddComponent<CircularScrollElement>();
                scrollElement.Index = i;
                elements.Add(scrollElement);
                selector.OnElementChangedIndex(scrollElement);
            }
            selector.InitStartingElements(elements);
        }
        moveTo(selector.SelectedElementIndex);
    }

    public void Next()
    {
        if (scrollEnabled)
            moveTo(selected + 1);
    }

    public void Previous()
    {
        if (scrollEnabled)
            moveTo(selected - 1);
    }

    public void Enable()
    {
        scrollEnabled = true;
    }

    public void Disable()
    {
        scrollEnabled = false;
    }

    public void SetAutoRotationTo(bool value)
    {
        autoRotation = value;
    }

    private void Update()
    {
        if (autoRotation && elements != null)
            SelectedObject.transform.Rotate(0f, autoRotationSpeed * Time.deltaTime, 0f);
    }

    private void moveTo(int index)
    {
        int count = elements.Count;
        selected = (index % count + count) % count;
        for (int i = 0; i < count; i++)
        {
            // Offset from the selected element, wrapped into [-count/2, count/2).
            int offset = ((i - selected + count / 2) % count + count) % count - count / 2;
            elements[i].transform.localPosition = new Vector3(offset * spacing, 0f, 0f);
            elements[i].transform.localEulerAngles = Vector3.zero;
        }
        selector.OnSelectedElementChanged(elements[selected]);
    }
}
