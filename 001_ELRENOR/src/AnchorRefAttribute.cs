/*
 * Conditional inspector attribute for anchor references, with icon, direction, X-constraint,
 * point-count and navmesh options. The constructor that takes a function name passes it to the
 * base class as the hide condition.
 */
using System.Reflection;
using UnityEngine;
using ELRENOR;

public class AnchorRefAttribute : ConditionalHideFunctionAttribute
{
    public static string defaultIconName = "default Anchor Icon";
    public string iconName;
    public string iconNameFunction;
    public bool hideForward;
    public bool constrainOnX;
    public int minCount;
    public int maxCount = int.MaxValue;
    public bool mustBeOnNavmesh;


    public AnchorRefAttribute() : base(string.Empty, false)
    {
    }
        
    public AnchorRefAttribute(string hideFunction) : base(hideFunction, true)
    {
    }

    /// <summary>
    /// A fixed iconName always wins, and with neither name set the result is "default". Otherwise
    /// the named parameterless method is called on owner by reflection, falling back to
    /// defaultIconName only when no such method exists; a result that is not a string comes back as
    /// null.
    /// </summary>
    public string GetIconName(object owner)
    {
        if (string.IsNullOrEmpty(iconName))
        {
            if (string.IsNullOrEmpty(iconNameFunction))
                return "default";
            var info =
                owner.GetType().GetMethod(iconNameFunction,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            return info == null ? defaultIconName : info.Invoke(owner, new object[0]) as string;
        }

        return iconName;
    }
}
