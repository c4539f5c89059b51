/*
 * Keeps a list of anchor points for a scene object and binds it, through reflection, to an
 * AnchorReference field on an owner component, taking per-field settings from that field's
 * AnchorRefAttribute. Whenever the list changes the points are re-initialized from the object's 2D
 * position through PlaneProj. The same happens on Awake, OnEnable and editor validation, and on
 * ratio-change and level-load events. Callers pick a point either by straight-line world distance
 * or by NavMesh path length from a character.
 */
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

/// <summary>
/// Anchor points that exist in a level. This can be characters or placeable objects
/// </summary>
public class Anchor : MonoBehaviour
{
    [AnchorPointAttribute(label = " ")]
    [SerializeField]
    public List<AnchorPoint> points;

    /// <summary>
    /// Name of the field on owner that holds the AnchorReference; BindReference looks it up by
    /// reflection and also writes it into reference.id.
    /// </summary>
    [SerializeField]
    private string ownerField;

    [SerializeField]
    private MonoBehaviour owner;

    [SerializeField]
    private string iconName;

    private AnchorReference reference;

    private static AnchorHandleSettings _s;
    private static AnchorHandleSettings settings
    {
        get { return _s ?? (_s = AnchorHandleSettings.GetSettings()); }
    }

    public static string forbiddenIcon { get { return "noPath"; } }

    /// <summary>
    /// These four values are set only by BindReference: copied from the field's AnchorRefAttribute,
    /// or reset to defaults when the field has none, where maxCount int.MaxValue means no practical
    /// limit.
    /// </summary>
    public bool hideForward { get; private set; }
    public bool constrainOnX { get; private set; }
    public bool mustBeOnNavmesh { get; private set; }
    public int maxCount { get; private set; }

    public AnchorPoint this[int index]
    {
        get
        {
            // A missing list or an out-of-range index gives null instead of throwing.
            return (points != null && points.InRange(index)) ? points[index] : null;
        }
    }

    public AnchorReference Reference
    {
        get
        {
            // Binds lazily on first access and stays null while no owner is assigned.
            return reference ?? BindReference();
        }
    }

    public int Count { get { return points == null ? 0 : points.Count; } }

    public void Add(AnchorPoint point)
    {
        // Checked before adding, so with maxCount 3 the fourth Add throws and the list keeps three
        // points.
        if (Count == maxCount)
        {
            throw new System.IndexOutOfRangeException("No more than " + maxCount + "anchors allowed");
        }
        points = points ?? new List<AnchorPoint>();
        points.Add(point);
        InitAnchorPoints();
    }

    public void Remove(int index)
    {
        // Out-of-range indices are ignored without an error, unlike Add.
        if (index < 0)
        {
            return;
        }
        if (index >= Count)
        {
            return;
        }
        points.RemoveAt(index);
        InitAnchorPoints();
    }

    #region Mono Behaviour
    private void OnValidate()
    {
        if (!owner)
        {
            return;
        }
        BindReference();
        InitAnchorPoints();
        hideFlags = HideFlags.None;
    }

    private AnchorReference BindReference()
    {
        if (!owner)
        {
            return null;
        }
        System.Type ownerType = owner.GetType();
        System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        // Looks up the named field on the owner's runtime type, public or not, and reads its
        // current value as an AnchorReference.
        System.Reflection.FieldInfo fieldInfo = ownerType.GetField(ownerField, bindingFlags);
        reference = fieldInfo.GetValue(owner) as AnchorReference;
        object[] refs = fieldInfo.GetCustomAttributes(typeof(AnchorRefAttribute), false);
        AnchorRefAttribute attribute = (refs.Length > 0) ? refs[0] as AnchorRefAttribute : null;
        if (attribute != null)
        {
            iconName = attribute.GetIconName(owner);
            hideForward = attribute.hideForward;
            constrainOnX = attribute.constrainOnX;
            mustBeOnNavmesh = attribute.mustBeOnNavmesh;
            maxCount = attribute.maxCount;
            // Keeps the reference's id equal to the owning field's name, writing it only when it
            // differs.
            if (reference.id != ownerField)
            {
                reference.id = ownerField;
            }
        }
        else
        {
            iconName = "default";
            hideForward = false;
            constrainOnX = false;
            mustBeOnNavmesh = false;
            maxCount = int.MaxValue;
        }

        return reference;
    }

    public static Anchor Create(string fieldName, AnchorReference anchorReference, MonoBehaviour owner)
    {
        // On an active GameObject, Unity runs Awake and OnEnable inside AddComponent, before the
        // fields below are set; their BindReference calls return early with no owner, so binding
        // is repeated at the end.
        Anchor anchor = owner.gameObject.AddComponent<Anchor>();
        anchor.ownerField = fieldName;
        anchor.reference = anchorReference;
        anchor.owner = owner;
        anchor.BindReference();
        return anchor;
    }

    private void Awake()
    {
        BindReference();
        InitAnchorPoints();
    }

    private void OnEnable()
    {
        // Listeners are registered with this component as owner so OnDisable can remove them in
        // one call; each re-enable registers them again.
        GameEventSystem.Events.ratioChanged.AddListener(InitAnchorPoints, this);
        GameEventSystem.Events.levelLoaded.AddListener((l) => { InitAnchorPoints(); }, this);
        BindReference();
        InitAnchorPoints();
    }

    private void InitAnchorPoints()
    {
        if (points == null || points.Count == 0)
        {
            return;
        }
        PlaneProj proj = PlaneProj.Instance;
        if (!proj)
        {
            return;
        }
        // The Vector2 conversion drops z, so points are initialized from x and y only.
        Vector2 position = transform.position;
        int i = points.Count;
        while (--i >= 0)
        {
            points[i].Initialize(position, proj);
        }
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    #endregion

    public AnchorPoint NearestNavmeshPoint(CharacterBehaviour character)
    {
        // The selector returns true when the current path is shorter, so the shortest reachable
        // path wins.
        return ConditionalNavmeshPoint(character, (float best, float current) => { return best > current; });
    }

    public AnchorPoint FarthestNavmeshPoint(CharacterBehaviour character)
    {
        // Reversed comparison: a longer path replaces the best one, giving the longest reachable
        // path.
        return ConditionalNavmeshPoint(character, (float best, float current) => { return best < current; });
    }

    private delegate bool SelectionDelegate(float bestValue, float currentValue);
    /// <summary>
    /// Projects the character's position with WorldToNavmesh and builds a NavMesh path to each
    /// point's NavMeshPosition. The first reachable point seeds the comparison, and the selector
    /// decides replacements. Points with no path are skipped, and the result is null when the list
    /// is empty or nothing is reachable.
    /// </summary>
    private AnchorPoint ConditionalNavmeshPoint(CharacterBehaviour character, SelectionDelegate d)
    {
        if (points == null || points.Count == 0)
        {
            return null;
        }

        PlaneProj proj = PlaneProj.Instance;
        Vector3 characterPosition = proj.WorldToNavmesh(character.transformCached.position);
        float? bestLength = null; ;
        AnchorPoint bestPoint = null;
        for (int i = 0; i < points.Count; ++i)
        {
            //current point
            AnchorPoint point = points[i];
            Vector3 unitPosition = point.NavMeshPosition;
            NavMeshPath tmp = new NavMeshPath();

            if (!NavMesh.CalculatePath(characterPosition, unitPosition, NavMesh.AllAreas, tmp))
            {
                continue;
            }

            //path
            float currentLength = tmp.GetLength(characterPosition);

            //cache if first
            if (!bestLength.HasValue || d(bestLength.Value, currentLength))
            {
                bestLength = currentLength;
                bestPoint = point;
            }
        }
        return bestPoint;
    }

    public AnchorPoint NearestWorldPoint(Vector3 position)
    {
        if (points == null || points.Count == 0)
        {
            return null;
        }
        // The scan runs from the end with a strict comparison, so on equal distances the point
        // with the highest index is kept.
        AnchorPoint point = points[0];
        float distance = float.MaxValue;
        float d;
        int i = points.Count;
        while (--i >= 0)
        {
            d = Vector3.Distance(points[i].WorldPosition, position);
            if (d < distance)
            {
                point = points[i];
                distance = d;
            }
        }
        return point;
    }

}

public class AnchorHandleSettings {
   public static AnchorHandleSettings GetSettings () {
      return null;
   }
}
