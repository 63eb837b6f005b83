/*
 * Subclasses BillingController to expose its protected OnClickExecute through a public method,
 * logging a fixed marker before running the base behavior.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Cross.Android
{
    public class BillingControllerCustom : BillingController
    {
        public void OnClickExecuteOnCode()
        {
            OnClickExecute();
        }

        protected override void OnClickExecute()
        {
            Debug.Log("1111111111111111111111111");
            base.OnClickExecute();           
        }


    }
}
