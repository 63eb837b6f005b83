/// <summary>
/// Login-bonus and sale values from the last server login, kept for the Lobby.
/// </summary>
public class LoginBonus
{
    public static int loginFlag;
    public static int total_login;
    public static float saleCategory1Time;
    public static bool saleCategory1OpenFlag;
    public static float saleCategory2Time;
    public static bool saleCategory2OpenFlag;
}
