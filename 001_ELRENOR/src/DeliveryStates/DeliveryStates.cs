/*
 * Shared base for the delivery states. Every param carries the Delivery it belongs to, and each
 * state reads it back in begin before the base class starts. GotoState queues the next param and
 * ends the current action, which is how the delivery states hand off to one another.
 */
using System;
using ELRENOR.Core;
using System.Reflection;
using ELRENOR;

namespace DeliveryStates
{
    public abstract class DeliveryStateParam<T> : ParamForState<T> where T : BaseState
    {
        public readonly Delivery delivery;
        protected DeliveryStateParam(Delivery delivery)
        {
            this.delivery = delivery;
        }
    }

    public abstract class DeliveryState : CharacterState
    {
        protected Delivery delivery;
        protected DeliveryState()
        {
        }

        public override void OnSelected() { }
        public override void OnDeselected() { }

        public override void begin()
        {
            // The field is found by name through reflection, so any param used with these states
            // must expose a public instance field named delivery, as DeliveryStateParam does.
            Type fieldsType = baseParam.GetType();
            FieldInfo deliveryField = fieldsType.GetField("delivery", BindingFlags.Public | BindingFlags.Instance);
            delivery = deliveryField.GetValue(baseParam) as Delivery;

            base.begin();
        }

        protected void GotoState(BaseParam stateParam)
        {
            // Queuing before finishing makes the given param the next state the context runs.
            _context.EnqueueStateParam(stateParam);
            _context.OnActionFinished();
        }
    }
}
