/*
 * Holds the delivery until the hero arrives at the delivery's owner, then hands over to the
 * exchange state. Arrivals anywhere else fail the reference check and are ignored, and the
 * listener added in begin is removed in end.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
namespace DeliveryStates
{
    public class WaitForHeroStateParam : DeliveryStateParam<WaitForHeroState>
    {
        public WaitForHeroStateParam(Delivery delivery) : base(delivery) { }
    }

    public class WaitForHeroState : DeliveryState
    {
        public WaitForHeroState()
        {
        }

        public override void begin()
        {
            base.begin();
            GameEventSystem.Events.heroArrivedAtDestination.AddListener(OnHeroArrived, this);
        }

        private void OnHeroArrived(ICharacterDestination destination)
        {
            if (ReferenceEquals(destination, delivery.owner))
                GotoState(new DoExchangeParam(delivery));
        }

        public override void end()
        {
            base.end();
            GameEventSystem.Events.heroArrivedAtDestination.RemoveListener(OnHeroArrived);
        }

    }
}
