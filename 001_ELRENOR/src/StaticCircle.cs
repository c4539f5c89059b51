/*
 * Runs ants clockwise around a circle of the given radius, centred on this object, and evenly
 * spaced. Each ant is hidden while its world position falls inside a box set by
 * antVisibilityRange. Ants are collected or created the same way as in the other ant scripts, and
 * the centre is read every frame so the ring follows the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaticCircle : MonoBehaviour
{
   [SerializeField] protected GameObject ant;
   [SerializeField] protected int antCount = 0;
   [SerializeField] protected float antSpeed = 10f;
   [SerializeField] private float radius = 3;
   [SerializeField] private Vector2 antVisibilityRange;
   private GameObject[] ants;

   private float antProgress;
   /// <summary>
   /// Fixed angle offset for the ring, set to 0 in Start.
   /// </summary>
   private float startAngle;
   
   // Start is called before the first frame update
   void Start()
   {
      startAngle = 0;
      InitAnts();
   }
   
   // Update is called once per frame
   void Update()
   {
      UpdateAnts();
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
      var container = ant.transform.parent;
        
      if (ants == null)
      {
         ants = new GameObject[antCount];
         // Capping at antCount stops reuse from writing past the array when the parent holds extra
         // children.
         var childCount = Mathf.Min(container.childCount, antCount);
            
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
      float progressPart = antProgress / antCount;

      // assign ant
      float fStart = 0;
      // Spacing of 1/n of a turn. progressPart moves every ant by up to one spacing per cycle.
      float df = 1f / antCount;
      var iAnt = antCount;
      while (--iAnt >= 0)
      {
         var antPos = GetAntPos(fStart + progressPart);
         var c = ants[iAnt].GetComponent<Image>().color;
         ants[iAnt].transform.position = antPos;
         // Alpha becomes 0 while the absolute world x is below antVisibilityRange.x and the world
         // y is below antVisibilityRange.y. These are world values, not offsets from the circle's
         // centre.
         ants[iAnt].GetComponent<Image>().color = new Color(c.r, c.g, c.b, Mathf.Abs(antPos.x) < antVisibilityRange.x && antPos.y < antVisibilityRange.y ? 0 : 1);
         fStart += df;
      }
   }
   private Vector3 GetAntPos(float f)
   {
      // A negative angle makes rising f turn clockwise. f = 0.25 gives -π/2, the bottom point, at
      // centre y minus radius.
      float a = f * -2 * Mathf.PI + startAngle;

      return new Vector3(transform.position.x + radius * Mathf.Cos(a), transform.position.y + radius * Mathf.Sin(a), 0);
   }
}
