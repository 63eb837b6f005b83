using System;
using System.Collections.Generic;
using JALNEDOR.Json;

namespace JALNEDOR
{
    /// <summary>
    /// Reply of GetIncentiveList: every promotion entry.
    /// </summary>
    [Serializable]
    public class IncentiveJson : JsonBase
    {
        public List<IncentiveDto> incentiveList;
    }
}
