/*
 * Abstract base for scroll containers. It holds the items, the per-page item count and the Center
 * marker that ScrollObject measures Distance to; subclasses implement setup, index moves, reset,
 * deletion and drag start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ScrollBase : MonoBehaviour, IBeginDragHandler
{
    public int VisibleObjectsAmount = 3;
    public List<ScrollObject> ScrollObjects;
    public RectTransform Center;
    public ScrollRect ScrollRect;
    public abstract int CurrentPage { get; }

    public abstract void Init(List<ScrollObject> scrollObjects = null);

    public abstract void MoveScrollToIndex(int index);

    public abstract void OnBeginDrag(PointerEventData eventData);

    public abstract void ResetItems();

    public abstract void DeleteAll();
}
