using System;

namespace JALNEDOR.Json
{
    /// <summary>
    /// Fields every server reply carries. A reply counts only when error is empty and eof is true.
    /// </summary>
    [Serializable]
    public class JsonBase
    {
        public string error;
        public bool eof;
    }
}
