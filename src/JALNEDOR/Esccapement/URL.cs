namespace JALNEDOR.Esccapement
{
    /// <summary>
    /// Addresses of the game's own server requests, on the user server of the Url settings.
    /// </summary>
    public static class URL
    {
        public static readonly string GameLogin = Url.User("GameLogin");
        public static readonly string GameLogOut = Url.User("GameLogOut");
        public static readonly string DetaRecovery = Url.User("DetaRecovery");
        public static readonly string InsertLogSlot = Url.User("InsertLogSlot");
        public static readonly string InsertLogRecoup = Url.User("InsertLogRecoup");
        public static readonly string InsertLogBuyBank = Url.User("InsertLogBuyBank");
        public static readonly string InsertLogAction = Url.User("InsertLogAction");
    }
}
