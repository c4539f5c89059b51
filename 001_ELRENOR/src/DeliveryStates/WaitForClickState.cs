/*
 * Waits for the player to click the delivery's objective while a timeout runs. Begin opens a
 * balloon above the character: a service balloon whose end time matches the cancel delay when
 * there is a product request, otherwise an objective balloon. It also enables pointing on the
 * owner and listens for objective clicks. A valid click moves on to waiting for the hero. If the
 * delay passes first, deliveryCanceled is raised and the character walks back to the owner's spawn
 * point. End removes the listeners, disables pointing and closes the balloon.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
namespace DeliveryStates
{
    public class WaitForClickParam : DeliveryStateParam<WaitForClickState>
    {
        public WaitForClickParam(Delivery delivery) : base(delivery) { }
    }

    public class WaitForClickState : DeliveryState
    {
        Balloon balloon;

        private bool debugClicked;

        public WaitForClickState()
        {
        }

        public override void begin()
        {
            base.begin();

            Vector3 position = _context.Character.GetBalloonAnchorPosition();

            // productRequest is tested as a Unity object, so a missing or destroyed request falls
            // back to the objective balloon.
            balloon = delivery.productRequest
                ? (Balloon)Singleton<BalloonManager>.Instance.CreateServiceBalloon(position, delivery.productRequest, ServiceBalloonType.Common).OverrideEndTime(delivery.cancelDelay)
                : Singleton<BalloonManager>.Instance.CreateObjectiveBalloon(position, delivery.owner);

            delivery.owner.pointable.enabled = true;

            GameEventSystem.Events.objectiveClicked.AddListener(OnClicked, this);
            // The timeout runs on the owner rather than on this state, so it keeps going after the
            // state ends; the click flag is what stops it from cancelling afterward.
            delivery.owner.StartCoroutine(CancelDelivery());
        }

        IEnumerator CancelDelivery()
        {
            debugClicked = false;
            yield return new WaitForDurationInLevel(delivery.cancelDelay);

            // A click before the timeout keeps the delivery: it is neither canceled nor sent back.
            if (debugClicked)
                yield break;

            GameEventSystem.Events.deliveryCanceled.Invoke(delivery);

            GotoState(new MoveToParam(delivery.owner.SpawnPoint));

        }

        private void OnClicked(BaseObjective objective)
        {
            // Clicks on other objectives are ignored, as are clicks while the owner reports that
            // the hero can't work on it.
            if (objective != delivery.owner)
                return;
            if (!delivery.owner.CanHeroWorkOnButton(Hero.Instance))
                return;
            debugClicked = true;

            GotoState(new WaitForHeroStateParam(delivery));
        }

        public override void end()
        {
            base.end();
            GameEventSystem.UnregisterFromAllEvents(this);

            delivery.owner.pointable.enabled = false;
            if (balloon)
            {
                balloon.Close(false);
                balloon = null;
            }
        }

        public override void update(float deltaTime)
        {
            Vector3 position = _context.Character.GetBalloonAnchorPosition();
            // Re-anchoring every frame keeps the balloon above a moving character, and the
            // comparison skips the write when nothing moved.
            if (position != balloon.parentCanvas.transform.position)
                balloon.parentCanvas.transform.position = position;
            base.update(deltaTime);
        }
    }
}
