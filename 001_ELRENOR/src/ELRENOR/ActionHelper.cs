/*
 * Builds a UnityAction of a type known only at runtime; the delegate forwards msg and the
 * argument's ToString() to call.
 */
using System;
using UnityEngine.Events;

namespace ELRENOR {
    abstract class ActionHelper {
        protected abstract Delegate CreateActionImpl(String msg, Action<String, String> call);

        public static Delegate CreateAction(Type type, String msg, Action<String, String> call) {
            // Closing the generic over the runtime type makes the returned Delegate exactly
            // UnityAction of that type.
            Type helperType = typeof(ActionHelperT<>).MakeGenericType(type);
            ActionHelper helper = (ActionHelper)Activator.CreateInstance(helperType);

            return helper.CreateActionImpl(msg, call);
        }

        class ActionHelperT<T> : ActionHelper {
            protected override Delegate CreateActionImpl(String msg, Action<String, String> call) {
                return new UnityAction<T>(obj => call(msg, obj.ToString()));
            }
        }
    }
}
