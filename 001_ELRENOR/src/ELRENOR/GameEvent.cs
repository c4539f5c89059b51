using System;
using UnityEngine.Events;

namespace ELRENOR{

    /// <summary>
    /// This is a simple unity event which has no parameters
    /// </summary>    
    [Serializable]
    public class GameEvent : UnityEngine.Events.UnityEvent, IEmitable {

        public void Invoke()
        {
            base.Invoke();
        }

        /// <summary>
        /// The GameEvent System builds a list of available events as drop-down options by finding all fiels with a type that inherits from GameEventBase.
        /// One of the pieces of metadata stored per found event is the PayloadType. This is important information for our tool, as any receivers should only connect
        /// methods with a matching signature and payload type to our event.
        /// </summary>
        public Type PayloadType {
            get {
                return typeof(void);
            }
        }

        protected void Emit() {
#if !UNITY_EDITOR
            if (ELRENOR.GodData.Instance != null && ELRENOR.GodData.Instance.debugData != null && ELRENOR.GodData.Instance.debugData.debugLogGameEvent) {
                DevelopmentUtils.TraceCallbackHierarchy(this.PayloadType, this.PayloadType.Name +" Event()" , GodData.Instance.debugData.debugLogsGameEventFull, GodData.Instance.debugData.debugLogsGameEventDepth);
            }

#endif
            this.Invoke();
        }


        /// <summary>
        /// Call this method to register with our event. Internally, the method routes the registration to the GameEventSystem; e.g.:
        /// <c>
        /// // We are working on this script here:
        /// private class DirectCall : MonoBehaviour {
        ///     // We are getting notified when this event is called
        ///     private void Awake() {
        ///         buttonPress2Event.AddListener(OnMyMethod);
        ///     }
        /// }
        /// </c>
        /// </summary>
        public void AddListener(UnityAction action) {
            GameEventSystem.Instance.Register(this, action);
        }

        public void AddListener(UnityAction action, object context)
        {
            using (GameEventSystem.Context(context))
            {
                AddListener(action);
            }
        }

        /// <summary>
        /// Call this method to register with our event. Internally, the method routes the registration to the GameEventSystem; e.g.:
        /// <c>
        /// // We are working on this script here:
        /// private class DirectCall : MonoBehaviour {
        ///     // We are getting notified when this event is called
        ///     private void Awake() {
        ///         buttonPress2Event.AddListener(OnMyMethod);
        ///     }
        /// }
        /// </c>
        /// </summary>
        public void RemoveListener(UnityAction call) {
            GameEventSystem.Instance.Unregister(this, call);     
        }


        /// <summary>
        /// This function is only meant to be called by the GameEventSystem. Use AddListener instead.
        /// </summary>
        [ObsoleteAttribute("This function is only meant to be called by the GameEventSystem. Use AddListener instead.", false)]
        public void DirectAddListener(UnityAction action) {
            base.AddListener(action);
        }

        /// <summary>
        /// This function is only meant to be called by the GameEventSystem. Use RemoveListener instead.
        /// </summary>
        [ObsoleteAttribute("This function is only meant to be called by the GameEventSystem. Use RemoveListener instead.", false)]
        public void DirectRemoveListener(UnityAction action) {
            base.RemoveListener(action);
        }

    }

    /// <summary>
    ///  This is a simple unity event which has one parameter, the type of the parameter can be set in the opened class
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class GameEvent<T> : UnityEngine.Events.UnityEvent<T>, IEmitable {

        public void Invoke(T p) {
            base.Invoke(p);
        }

        /// <summary>
        /// The GameEvention system builds a list of available events as drop-down options by finiding all fields with a type that inherits from GameEventBase.
        /// One of the pieces of matadata stored per found event is the PayloadType. This is important information for our tool, as any receiver should only connect
        /// methods with a matching signature to our event.
        /// </summary>
        public Type PayloadType {
            get {
                return typeof(T);
            }
        }

        protected void Emit(T p) {
#if !UNITY_EDITOR
            if (ELRENOR.GodData.Instance != null && ELRENOR.GodData.Instance.debugData!=null && ELRENOR.GodData.Instance.debugData.debugLogGameEvent) {
                DevelopmentUtils.TraceCallbackHierarchy(p.GetType(),this.PayloadType.Name +" Event("+p.ToString()+")", GodData.Instance.debugData.debugLogsGameEventFull, GodData.Instance.debugData.debugLogsGameEventDepth);
            }
#endif
                base.Invoke(p);
        }


        /// <summary>
        /// Call this method to register with our event. Internally, the method routes the registration to the GameEventSystem; e.g.:
        /// <c>
        /// // We are working on this script here:
        /// private class DirectCall : MonoBehaviour {
        ///     // We are getting notified when this event is called
        ///     private void Awake() {
        ///         myPrimaryTestEvent.AddListener(OnMyMethod);
        ///     }
        /// }
        /// </c>
        /// </summary>
        public void AddListener(UnityAction<T> action) {
            GameEventSystem.Instance.RegisterPayload<T>(this, action);
        }

        public void AddListener(UnityAction<T> action, object context)
        {
            using (GameEventSystem.Context(context))
            {
                AddListener(action);
            }
        }

        /// <summary>
        /// Call this method to register with our event. Internally, the method routes the registration to the GameEventSystem; e.g.:
        /// <c>
        /// // We are working on this script here:
        /// private class DirectCall : MonoBehaviour {
        ///     // We are getting notified when this event is called
        ///     private void Awake() {
        ///         myPrimaryTestEvent.AddListener(OnMyMethod);
        ///     }
        /// }
        /// </c>
        /// </summary>
        public void RemoveListener(UnityAction<T> call) {
            GameEventSystem.Instance.Unregister(this, call);         
        }

        /// <summary>
        /// This function is only ment to be called by the GameEventSystem. Use Add instead.
        /// </summary>
        [ObsoleteAttribute("This function is only meant to be called by the GameEventSystem. Use AddListener instead.", false)]
        public void DirectAddListener(UnityAction<T> action) {
            base.AddListener(action);
        }

        /// <summary>
        /// This function is only ment to be called by the GameEventSystem. Use Remove instead.
        /// </summary>
        [ObsoleteAttribute("This function is only meant to be called by the GameEventSystem. Use Remove instead.", false)]
        public void DirectRemoveListener(UnityAction<T> action) {
            base.RemoveListener(action);
        }
    }

    /// <summary>
    /// A game event which passes a single Unity.Object instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class UnityObjectEvent : GameEvent<UnityEngine.Object> {
    }
    
    /// <summary>
    /// A game event which passes a single GameObject instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class GameObjectEvent : GameEvent<UnityEngine.GameObject> {
    }

    /// <summary>
    /// A game event which passes a single Transform instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>
    [Serializable]
    public class TransformEvent : GameEvent<UnityEngine.Transform> {
    }


    /// <summary>
    /// A game event which passes a single String instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class StringEvent : GameEvent<string> {
    }

    /// <summary>
    /// A game event which passes a single String instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class StringArrayEvent : GameEvent<string[]> {
    }


    /// <summary>
    /// A game event which passes a single Bool instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class BoolEvent : GameEvent<bool> {
    }


    /// <summary>
    /// A game event which passes a single Integer instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class IntEvent : GameEvent<int> {
    }

    /// <summary>
    /// A game event which passes a single Integer array as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class IntArrayEvent : GameEvent<int[]> {
    }

    /// <summary>
    /// A game event which passes a single float array as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class FloatEvent : GameEvent<float> {
    }

    /// <summary>
    /// A game event which passes a single Color instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class ColorEvent : GameEvent<UnityEngine.Color> {
    }

    /// <summary>
    /// A game event which passes a single Vector2 instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>            
    [Serializable]
    public class Vector2Event : GameEvent<UnityEngine.Vector2> {
    }

    /// <summary>
    /// A game event which passes a single Vector3 instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>        
    [Serializable]
    public class Vector3Event : GameEvent<UnityEngine.Vector3> {
    }

    /// <summary>
    /// A game event which passes a single Vector4 instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class Vector4Event : GameEvent<UnityEngine.Vector4> {
    }

    /// <summary>
    /// A game event which passes a single Quaternion instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>    
    [Serializable]
    public class QuaternionEvent : GameEvent<UnityEngine.Quaternion> {
    }

    /// <summary>
    /// A game event which passes a single ShakeParameters instance as a parameter to its receivers.
    /// This Event comes with the ability to perform a type check on the payload.
    /// </summary>            
    [Serializable]
    public class ShakeEvent : GameEvent<ShakeParameters> {
    }
}
