/*
 * Holds a target GameObject, a method name and a string argument, serializable for inspector
 * setup, and delivers them through Unity's SendMessage. Every Call overload funnels into
 * Call(object), which does nothing when the target is missing or the name is empty.
 */
using System;
using UnityEngine;

namespace Cross {
    /// <summary>引数を含む、SendMessage 情報を扱うクラス</summary>
    [System.Serializable]
    public class CallMethod {
        public GameObject target;
        public string methodName;
        public string stringParam;

        public CallMethod() {
        }

        public CallMethod(GameObject target, string methodName) {
            Set(target, methodName, string.Empty);
        }

        public CallMethod(GameObject target, string methodName, string stringParam) {
            Set(target, methodName, stringParam);
        }

        void Set(GameObject target, string methodName, string stringParam) {
            this.target = target;
            this.methodName = methodName;
            this.stringParam = stringParam;
        }

        public void Call() {
            Call(this.stringParam);
        }

        public void Call(string stringParam) {
            // The cast selects the object overload, so this call does not recurse into itself.
            Call((object)stringParam);
        }

        public void Call(object value) {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            // DontRequireReceiver keeps a target without a matching method from raising an error.
            target.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
    
    }
}
