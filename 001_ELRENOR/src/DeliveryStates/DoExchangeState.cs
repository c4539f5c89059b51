/*
 * Performs the hand-over once the hero has reached the delivery's owner. It marks the delivery man
 * as working, has the hero process the delivery, waits for the exchange animation on the delivery
 * man, and then sends him back to the owner's spawn point.
 */
using System.Collections;
using ELRENOR.Core;
using UnityEngine;
namespace DeliveryStates
{
    public class DoExchangeParam : DeliveryStateParam<DoExchangeState>
    {
        public DoExchangeParam(Delivery delivery) : base(delivery) { }
    }

    public class DoExchangeState : DeliveryState
    {
        public DoExchangeState()
        {
        }

        public override void begin()
        {
            base.begin();
            _context.Character.work = true;
            StartCoroutine(Wait());
        }

        IEnumerator Wait()
        {
            Hero.Instance.DoDelivery(delivery);
            yield return delivery.deliveryManExchangeAnimation.PlayOn(_context.Character);
            // GotoState ends this state, so end clears the work flag once the walk back is queued.
            MoveToParam move = new MoveToParam(new NavmeshPoint(delivery.owner.SpawnPoint.WorldPosition, NavmeshPoint.SpaceParam.WorldSpace));
            GotoState(move);
        }

        public override void end()
        {
            base.end();
            _context.Character.work = false;
        }
    }
}
