/*
 * Moves a row of ant objects from startPoint's x to endPoint's x, taking each ant's height from an
 * animation curve. Start reads both endpoints once and gathers the ant objects under the
 * template's parent, creating extra copies if needed. After that, each Update shifts every ant by
 * one shared cycle value. Moving the endpoints later has no effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AntAnimatedHint : MonoBehaviour
{   
    [SerializeField] private Transform startPoint;
    [SerializeField] private Transform endPoint;
    [SerializeField] private GameObject ant;
    [SerializeField] private int antCount = 0;
    [SerializeField] private float antSpeed = 10f;
    [Range(0.01f, 10)]
    [SerializeField] private float yMultiplier = 1;
    [SerializeField] private AnimationCurve curve;
    /// <summary>
    /// Stays null when there is no ant template or antCount is zero or less, and then UpdateAnts
    /// does nothing.
    /// </summary>
    private GameObject[] ants;
    /// <summary>
    /// Cycle position from 0 to 1. It goes back to 0 once it passes 1, so the ants jump back by one
    /// spacing.
    /// </summary>
    private float antProgress;
    
    private Vector3 startPosition;
    private Vector3 endPosition;
    private Vector3 startToEnd;
    private float xDistance;
    
    void Start()
    {
        Init();
    }
    
    void Update()
    {
        UpdateAnts();
    }

    private void Init()
    {
        startPosition = startPoint.position;
        endPosition = endPoint.position;
        startToEnd = endPosition - startPosition;
        // Used to turn an ant's x back into a 0..1 input for the curve.
        xDistance = endPosition.x - startPosition.x;
        
        InitAnts();
    }

    void InitAnts()
    {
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
        // Children already in the template's parent are reused first, and the template itself
        // counts as one of them. Copies are added only for the slots still empty.
        var container = ant.transform.parent;
        
        if (ants == null)
        {
            ants = new GameObject[antCount];
            var childCount = container.childCount;
            
            var i = 0;
            for (; i < childCount && i < antCount; i++)
            {
                ants[i] = container.GetChild(i).gameObject;
            }
            
            for (; i < antCount; i++)
            {
                ants[i] = Instantiate(ant.gameObject, container);
            }
            // Reports a mismatch, for example when the parent already had more children than
            // antCount. Children past antCount are left where they are.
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
        // Shifts all ants by up to one spacing per cycle. With 4 ants and antProgress 0.5 the
        // offset is 0.125, so the ants sit at 0.125, 0.375, 0.625 and 0.875.
        float progressPart = antProgress / antCount;

        // assign ant
        float fStart = 0;
        float df = 1f / antCount;
        // Walks the array backwards, so the last ant gets the slot nearest the start.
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
        float x = startPosition.x + f * startToEnd.x;
        // (x - startPosition.x) / xDistance gives back f, so the curve is sampled at f. The result
        // is scaled by yMultiplier and used as an absolute y, not added to startPosition.y.
        float y = yMultiplier * curve.Evaluate((x - startPosition.x) / xDistance);

        return new Vector3(x, y, 0);
    }
}
