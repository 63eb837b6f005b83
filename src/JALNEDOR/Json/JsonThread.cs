using UnityEngine;

namespace JALNEDOR.Json
{
    /// <summary>
    /// Runs the JsonController coroutines on the kept "Json Thread" object.
    /// </summary>
    public class JsonThread : MonoBehaviour
    {
    }
}
