namespace JALNEDOR.Json
{
    /// <summary>
    /// How a JsonController request ended.
    /// </summary>
    public enum JsonConnectionStatus
    {
        Success,
        Failure,
        JsonLack,
        WWWError,
        TimeOut,
        JsonDeserializationFailure,
    }
}
