/*
 * Serializable data for one customer: starting and maximum mood, character type, spawn and floor
 * settings, arrival time and a list of orders, each pairing a station with a service.
 * GetOrderCount and the persistence helpers read that order list.
 */
using ELRENOR;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class CustomerParameters
{
    [System.Serializable]
    public class Order
    {
        public StationParameters station;
        public Service service;

        public Order()
        {
            this.station = null;
            this.service = null;
        }

        public Order(StationParameters station, Service service)
        {
            this.station = station;
            this.service = service;
        }

        /// <summary>
        /// A missing service counts as zero gain.
        /// </summary>
        public int GetMaxMoodGain()
        {
            return service ? service.GetMaxMoodGain() : 0;
        }
    }

    public enum CharacterSmcType { A, B, C }

    public int initialMood = 1;
    public int maxMood = 5;
    public CharacterSmcType SmcType;
    public int SpawnPoint;
    public int FloorRequest;
    public bool Luggage;
    public bool MC;
    public int MCount;
    public LevelCustomerList.OfficeCustomerModel officeOutfit;
    public int time;

    /// <summary>
    /// The order in which the services will be displayed.
    /// </summary>
    public List<Order> orderList;

    public override string ToString()
    {
        // Example: "Customer {Time =3; mood = 1/5; 2 order(s) }".
        return "Customer {Time =" + time + "; mood = " + initialMood + "/" + maxMood + "; " + GetOrderCount() + " order(s) }";
    }

    public int GetOrderCount()
    {
        if (orderList == null)
        {
            return 0;
        }
        return orderList.Count;
    }

    //A customer will be persitant if any of its requested service needs that property
    public bool IsPersistant()
    {
        // Unlike GetOrderCount, this expects orderList and each order's station to be set.
        return orderList.Exists(o => o.station.customerIsPersistant);
    }

    /// <summary>
    /// Returns the station of the first order whose station has customerIsPersistant set, or null
    /// when none does.
    /// </summary>
    public StationParameters PersistantStationParameters()
    {
        var linqIt = orderList.Where(o => o.station.customerIsPersistant).ToList();

        if (linqIt.Count > 0)
        {
            return linqIt[0].station;
        }
        return null;
    }    
}
