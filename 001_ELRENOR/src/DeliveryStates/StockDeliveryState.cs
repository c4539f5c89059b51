/*
 * Plays the stocking step of a delivery. The character turns toward the stock position, and the
 * stock animation plays on the hero. Only after that animation ends is deliverySuccess raised and
 * the action finished. The work flag stays set for the whole state and is cleared in end.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
namespace DeliveryStates
{
    public class StockDeliveryStateParams : DeliveryStateParam<StockDeliveryState>
    {
        public StockDeliveryStateParams(Delivery delivery) : base(delivery) { }
    }

    public class StockDeliveryState : DeliveryState
    {
        public StockDeliveryState()
        {
        }

        public override void begin()
        {
            base.begin();
            _context.Character.work = true;
            StartCoroutine(PlayDrop());
        }

        public override void end()
        {
            base.end();
            _context.Character.work = false;
        }

        void DoDrop()
        {
            GameEventSystem.Events.deliverySuccess.Invoke(delivery);
        }

        IEnumerator PlayDrop()
        {
            // The stock position's direction is added to the current position to get a point to
            // face, not a point to walk to.
            UnityEngine.Vector3 pos = _context.transform.position + delivery.stockPosition.WorldDirection;
            _context.SetLookAt(pos);
            // The animation runs on the hero's character, not on this state's context.
            yield return delivery.stockAnimation.PlayOn(Hero.Instance.Character);
            DoDrop();
            _context.OnActionFinished();
        }

    }
}
