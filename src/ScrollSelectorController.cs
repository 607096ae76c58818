/*
 * Declares what a circular-scroll selector must provide: how many elements there are, which index
 * starts selected, setup of the starting elements, and callbacks for selection changes and element
 * index changes.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ScrollSelectorController : MonoBehaviour
{
    public abstract int ElementsCount { get; }
    public abstract int SelectedElementIndex { get; }

    public abstract void OnSelectedElementChanged(CircularScrollElement selectedElement);
    public abstract void OnElementChangedIndex(CircularScrollElement element);
    public abstract void InitStartingElements(List<CircularScrollElement> elements);
}
