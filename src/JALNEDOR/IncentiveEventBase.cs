using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// A listener component: keeps the controller of its last shown judge so Last can mark that
    /// promotion.
    /// </summary>
    public class IncentiveEventBase : MonoBehaviour, IIncentiveEvent
    {
        IncentiveController incentiveController;

        public virtual void OnJudge(bool judge, IncentiveController incentiveController)
        {
            this.incentiveController = judge ? incentiveController : null;
        }

        public void Last()
        {
            if (this.incentiveController != null)
            {
                this.incentiveController.Last();
            }
        }
    }
}
