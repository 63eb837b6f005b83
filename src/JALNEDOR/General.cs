using System;
using System.Collections.Generic;
using JALNEDOR.Json;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// Fetches the general settings list (update prompt, exit-window link, ...).
    /// </summary>
    public class General
    {
        public JsonController<GeneralJson> GetGeneralList(Action<GeneralJson> success, Action failure = null)
        {
            return new JsonController<GeneralJson>(Url.General("GetGeneralList"), success, failure, "appVer", Application.version);
        }
    }

    [Serializable]
    public class GeneralJson : JsonBase
    {
        public List<GeneralDto> generalList;
    }

    /// <summary>
    /// One general entry; what its strings and ints mean depends on its id.
    /// </summary>
    [Serializable]
    public class GeneralDto
    {
        public int id;
        public string string1;
        public string string2;
        public string string3;
        public string string4;
        public string string5;
        public int int1;
        public int int3;
        public int int4;
    }
}
