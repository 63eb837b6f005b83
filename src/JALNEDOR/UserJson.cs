using System;
using JALNEDOR.Json;

namespace JALNEDOR
{
    /// <summary>
    /// Reply of the user Register and Login requests.
    /// </summary>
    [Serializable]
    public class UserJson : JsonBase
    {
        public UserDto user;
    }

    [Serializable]
    public class UserDto
    {
        public string generateId;
        public string publicId;
    }
}
