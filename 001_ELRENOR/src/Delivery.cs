/*
 * Holds the inspector-set data for one delivery: animations, prefabs and timing. Init must run
 * first, because it links the delivery to its owning objective, fills in a zero cancel delay and
 * prepares a hidden parcel and stock object.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class Delivery
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("giveAnimation")] [SerializeField]
    public TimedAnimation deliveryManExchangeAnimation;

    [FormerlySerializedAs("takeAnimation")] [SerializeField]
    public TimedAnimation heroExchangeAnimation;

    [SerializeField] public TimedAnimation stockAnimation;
    public AnchorPoint stockPosition { get; set; }

    [SerializeField] public int giveTime = 0;
    [SerializeField] public GameObject carriedObjectPrefab;
    [SerializeField] public GameObject stockObject;
    public GameObject instanciedObject { get; private set; }
    public DeliveryObjective owner { get; private set; }
    [SerializeField] public DeliveryMan deliveryManPrefab = null;
    [SerializeField] public int cancelDelay = 0;

    [SerializeField] public bool stayInScene = false;
    [SerializeField] public ProductRequest productRequest = null;

    public void Init(DeliveryObjective owner, int index)
    {
        this.owner = owner;
        // Zero means unset, so the delay falls back to the owner's appearances Duration.
        if (cancelDelay == 0f)
        {
            cancelDelay = owner.appearances.Duration;
        }

        if (carriedObjectPrefab)
        {
            instanciedObject = GameObject.Instantiate(carriedObjectPrefab);
            // Named by index: for example, index 2 gives "Parcel 2".
            instanciedObject.gameObject.name = "Parcel " + index;
            // The instance is created active, so it is switched off straight away.
            instanciedObject.SetActive(false);
        }

        if (stockObject)
        {
            stockObject.SetActive(false);
        }
    }
}
