/*
 * Data asset describing a kind of station: its services, balloon sprites and customer behaviour
 * flags. The equality operators compare asset names rather than references, so a runtime clone
 * keeps matching its source as long as its name is unchanged.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class StationParameters : ScriptableObject
{
    public Service[] services;
    public Sprite balloonSprite;
    public Sprite upgradeBalloonSprite;
    public bool animateThinkingDots;
    public bool textRequest;
    public bool IsHidingCustomersMood;
    public bool lockTrayWhileWorking;
    public bool customersImmidiateWalk;
    public bool blockCustomerClick;
    public int beforeCustomerMoodDroppingDuration;
    public int customerMoodDroppingDuration;
    public bool customerIsPersistant;

    /// <summary>
    /// Two nulls are equal and a null never equals a non-null; otherwise same-named instances are
    /// equal even when they are different objects.
    /// </summary>
    public static bool operator ==(StationParameters sp1, StationParameters sp2)
    {
        if (ReferenceEquals(sp1,null) || ReferenceEquals(sp2,null))
        {
            return ReferenceEquals(sp1, sp2);
        }
        return sp1.name == sp2.name;
    }
    public static bool operator !=(StationParameters sp1, StationParameters sp2)
    {
        if (ReferenceEquals(sp1,null) || ReferenceEquals(sp2, null))
        {
            return !ReferenceEquals(sp1, sp2);
        }
        return sp1.name != sp2.name;
    }

    public int Count
    {
        get
        {
            return services == null ? 0 : services.Length;
        }
    }

    /// <summary>
    /// Scans from the last entry; null entries are logged and skipped, and null is returned when no
    /// service has the name.
    /// </summary>
    public Service GetServiceByName(string serviceName)
    {
        int i = services.Length;

        while (--i >= 0)
        {
            if (!services[i])
            {
                Debug.LogError(name + " no service in list at " + i, this);
                continue;
            }
            if (serviceName == services[i].name)
            {
                return services[i];
            }
        }
        return null;
    }

    /// <summary>
    /// False when either list is null; otherwise true as soon as any of this asset's services
    /// appears in the other list.
    /// </summary>
    public bool ContainsAny(System.Collections.Generic.List<Service> otherServices)
    {
        if (services == null)
        {
            return false;
        }
        if (otherServices == null)
        {
            return false;
        }
        foreach (Service service in services)
        {
            if (otherServices.Contains(service))
            {
                return true;
            }
        }
        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object other)
    {
        return base.Equals(other);
    }
}
