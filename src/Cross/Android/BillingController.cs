using UnityEngine;

namespace Cross.Android
{
    /// <summary>
    /// A buy button: a tap shows the purchase filter and starts the purchase of BillingProductId.
    /// </summary>
    public class BillingController : MonoBehaviour
    {
        [SerializeField]
        private BillingProductId billingProductId;

        public BillingProductId BillingProductId
        {
            get { return billingProductId; }
            set { billingProductId = value; }
        }

        public void OnClick()
        {
            OnClickExecute();
        }

        protected virtual void OnClickExecute()
        {
            MainManager.instance.PurchaseFillterOn();
            MainManager.instance.Purchase(billingProductId.ToString());
        }
    }
}
