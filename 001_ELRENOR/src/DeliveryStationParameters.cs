/*
 * Inspector data for a delivery station; DeliveryGuy waits DeliveryGuyWaitingTime and
 * DeliveryGuyHintTime through WaitForMilliseconds.
 */
using ELRENOR;
using UnityEngine;

public class DeliveryStationParameters : StationParameters
{
    [Header("Delivery Station ")]
    public int ProductIncreaseValue;
    public int SummonDeliveryValue;
    public SFX FulfilDeliverySfx;
    public int DeliveryGuyWaitingTime;
    public int DeliveryGuyHintTime;
}
