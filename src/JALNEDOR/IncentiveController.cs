/*
 * Asks the shared Incentive.DefaultIncentive whether a promotion applies at this component's
 * configured spot, passing it the serialized event list and the component itself. When the answer
 * is yes, the component keeps the returned entry in IncentiveDto, and Last and OpenUrl act on that
 * kept entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// Judges the default promotion list for its spot, tells its listeners, and keeps the entry
    /// that passed.
    /// </summary>
    public class IncentiveController : MonoBehaviour
    {
        [SerializeField]
        protected int spot;

        [SerializeField]
        protected List<IncentiveEventBase> incentiveEventList = new List<IncentiveEventBase>();

        public IncentiveDto IncentiveDto { get; private set; }

        public bool Judge()
        {
            // Cleared first, so a false result, or a missing default incentive, never leaves
            // behind an entry from an earlier Judge call.
            IncentiveDto = null;
            if (Incentive.DefaultIncentive == null)
            {
                return false;
            }

            IncentiveDto incentiveDto;
            bool judge = Incentive.DefaultIncentive.Judge(spot, out incentiveDto, incentiveEventList, this);
            if (judge)
            {
                IncentiveDto = incentiveDto;
            }
            return judge;
        }

        public void Last()
        {
            if (Incentive.DefaultIncentive != null)
            {
                // IncentiveDto is passed as it stands, and it is null until a Judge call returns
                // true.
                Incentive.DefaultIncentive.Last(IncentiveDto);
            }
        }

        public void OpenUrl()
        {
            if (IncentiveDto != null && !string.IsNullOrEmpty(IncentiveDto.url))
            {
                Application.OpenURL(IncentiveDto.url);
            }
        }
    }
}
