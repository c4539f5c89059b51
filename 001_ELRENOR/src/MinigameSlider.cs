/*
 * A drag slider whose handle moves along the segment from startRect to endRect. A drag projects
 * the pointer's world position onto that segment to get a progress value, clamps it to 0..1, and
 * uses it to move the handle, set the gauge fill and report the change. Crossing 0.95 calls the
 * finish callback once per Initialize. Unless hideAnts is set, ants also march along the same
 * segment. Endpoint positions are read only in Start, so Initialize and dragging depend on Start
 * having run first.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MinigameSlider : MonoBehaviour, IDragHandler, IDropHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private RectTransform startRect;
    [SerializeField] private RectTransform endRect;
    [SerializeField] private RectTransform handleRect;
    [SerializeField] protected GameObject ant;
    [SerializeField] protected int antCount = 0;
    [SerializeField] private bool hideAnts = false;
    [SerializeField] private Image imageGaugeFill;
    [SerializeField] private Image imageHandle;

    private Vector3 startPosition;
    private Vector3 endPosition;
    private Vector3 fingerPosition;
    private Vector3 startToEnd;
    [SerializeField] private float startProgress = 0.5f;
    private float progress;

    /// <summary>
    /// Cached squared segment length, used as the divisor when projecting onto the segment.
    /// </summary>
    private float startToEndSquareMagniture;
    [SerializeField] protected float antSpeed = 10f;
    private GameObject[] ants;

    private float antProgress;

    private bool isInteractable = true;
    public Action<float> OnProgressChange;
    /// <summary>
    /// Latch that lets endCallback fire only once until Initialize resets it.
    /// </summary>
    private bool end = false;
    private Action endCallback;

    public bool IsInteractable
    {
        get => isInteractable;
        set => isInteractable = value;
    }

    public Image ImageHandle
    {
        get => imageHandle;
    }

    void Start()
    {
        Init();
        InitAnts();
    }

    void Update()
    {
        if (hideAnts)
        {
            return;
        }
        UpdateAnts();
    }

    private void Init()
    {
        startPosition = startRect.position;
        endPosition = endRect.position;
        startToEnd = endPosition - startPosition;
        startToEndSquareMagniture = startToEnd.sqrMagnitude;
        fingerPosition = startPosition;
        SetProgress(startProgress);
    }

    /// <summary>
    /// Clears the latch, stores the new callback and puts the handle back at the start. progress
    /// and the gauge fill keep their old values until the next drag.
    /// </summary>
    public void Initialize(Action finishCallback)
    {
        end = false;
        endCallback = null;
        endCallback = finishCallback;
        handleRect.position = startPosition;
    }

    /// <summary>
    /// No clamping here, and neither the finish callback nor OnProgressChange is called.
    /// </summary>
    public void SetProgress(float val)
    {
        progress = val;
        handleRect.position = startPosition + startToEnd * progress;
        Fill(progress);
    }

    /// <summary>
    /// Swaps the handle sprite, then disables every other Image under this object, including the
    /// gauge fill.
    /// </summary>
    public void SetHandleSprite(Sprite sprite)
    {
        if (ImageHandle == null)
        {
            return;
        }

        ImageHandle.sprite = sprite;
        Image[] images = GetComponentsInChildren<Image>();
        foreach (var image in images)
        {
            if (image == ImageHandle)
            {
                continue;
            }
            image.enabled = false;
        }
    }
    
    private void MoveHandle()
    {
        // Same placement as SetProgress, but z is forced to 0.
        Vector2 v = startToEnd * progress;
        handleRect.position = new Vector3(startPosition.x + v.x, startPosition.y + v.y, 0);
    }

    private void Fill(float fillAmount)
    {
        if (imageGaugeFill != null)
        {
            imageGaugeFill.fillAmount = fillAmount;
        }
    }

    float GetFingerProgress()
    {
        // The cast to Vector2 drops z, so the projection happens in the XY plane only.
        var startToFinger = (Vector2)(fingerPosition - startPosition);
        //project to line 
        float t = Vector2.Dot(startToFinger, startToEnd) / startToEndSquareMagniture;
        return t;
    }

    void ComputeFingerPosition(Vector2 screenPos)
    {
        fingerPosition = Camera.main.ScreenToWorldPoint(screenPos);
    }

    public void OnDrag(PointerEventData eventData)
    {
        //do nothing if minigame disabled
        if (!isInteractable)
        {
            return;
        }
        ComputeFingerPosition(eventData.position);
        progress = GetFingerProgress();
        // Clamping keeps the handle between the two endpoints even when the finger moves past
        // them.
        if (progress > 1)
        {
            progress = 1;
        }

        if (progress < 0)
        {
            progress = 0;
        }

        MoveHandle();
        Fill(progress);
        // Finishing at 0.95 means the user does not have to reach the exact end. The latch stops
        // repeat calls while the drag continues.
        if (progress > 0.95 && !end)
        {
            end = true;

            if (endCallback != null)
            {
                endCallback();
            }
        }
        // Called on every drag while interactable, including drags after the finish.
        if (OnProgressChange != null)
        {
            OnProgressChange(progress);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    void InitAnts()
    {
        // With hideAnts, the template is hidden and ants stays null, so UpdateAnts never runs.
        if (hideAnts)
        {
            if (ant != null)
            {
                ant.gameObject.SetActive(false);
            }
            return;
        }
        antProgress = 0f;
        if (!ant)
        {
            return;
        }

        if (antCount <= 0)
        {
            return;
        }
        
        InstantiateAnts();
    }
    
    void InstantiateAnts()
    {
        // Existing children of the template's parent are reused first, then copies fill the
        // remaining slots.
        var container = ant.transform.parent;
        
        if (ants == null)
        {
            ants = new GameObject[antCount];
            var childCount = container.childCount;
            
            var i = 0;
            for (; i < childCount; i++)
            {
                ants[i] = container.GetChild(i).gameObject;
            }
            
            for (; i < antCount; i++)
            {
                ants[i] = Instantiate(ant.gameObject, container);
            }
            if (container.childCount != antCount)
            {
                Debug.LogError("What ? wrong ants count");
            }
        }
    }
    
    void UpdateAnts()
    {
        if (ants == null)
        {
            return;
        }
        
        int antCount = ants.Length;

        // increase cycle
        antProgress += antSpeed * Time.deltaTime;
        if (antProgress > 1)
        {
            antProgress = 0;
        }
        // Same spacing scheme as the segment ants: every ant moves by up to one spacing per cycle.
        float progressPart = antProgress / antCount;

        // assign ant
        float fStart = 0;
        float df = 1f / antCount;
        var iAnt = antCount;
        while (--iAnt >= 0)
        {
            var antPos = GetAntPos(fStart + progressPart);
            var c = ants[iAnt].GetComponent<Image>().color;
            ants[iAnt].transform.position = antPos;
            fStart += df;
        }
    }
    private Vector3 GetAntPos(float f)
    {
        // (int)(Time.time*2) is even for the half-second windows starting at 0, 1, 2 and so on.
        // During those windows f is mirrored and the ants run from end to start. For example, at
        // time 1.2 the value is 2 (mirrored), and at 0.7 it is 1 (normal).
        if ( ((int)(Time.time * 2) & 1) == 0)
        {
            f = 1 - f;
        }

        return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, 0);
    }
}
