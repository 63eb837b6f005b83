/*
 * Runs the title screen: it starts the BGM if enabled, then sends a login request with the current
 * coins, level, XP and bank. On success it stores login-bonus data, opens sale offers that
 * qualify, syncs the timers with the server login time and loads the Lobby. When the server marks
 * the user deleted, it fetches recovery data, overwrites local progress and logs in again, which
 * returns to LoginSeccess. On failure it hides the loading panel and shows the no-connection
 * message.
 */
using UnityEngine;
using JALNEDOR.Esccapement;

/// <summary> タイトル画面処理 </summary>
public class Title : MonoBehaviour
{
    #region シリアライズ

    [SerializeField]
    private GameObject loadPanel;

    #endregion

    private bool touch;

    private void Start ()
    {

        if( SaveData.SettingBGM )
        {
            MainManager.instance.mainBGM.Play();
        }

    }

    /// <summary> ログイン処理 </summary>
    public void Login ()
    {
        MainManager.instance.PlaySound( MainManager.SoundType.SE_button );

        // Arguments after the callbacks are name/value pairs. The loading panel stays shown until
        // a callback hides it.
        new JALNEDOR.Json.JsonController<SlotJson.LoginJson>( URL.GameLogin, LoginSeccess, LoginFailed,
            "generate_id", MainManager.User.GenerateId,
            "appVer", Application.version,
            "model", SystemInfo.deviceModel,
            "coin", SaveData.instance.data.credit,
            "level", Leveling.instance.GetLevel(),
            "exp", SaveData.instance.data.currentXP,
            "bank", (int)SaveData.instance.data.betBank );
        loadPanel.SetActive( true );
    }

    private void Update ()
    {
        // Escape, which is also the Android back key, opens the exit window.
        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            MainManager.instance.ExitWindow();
        }
    }

    /// <summary> ログイン完了処理 </summary>
    private void LoginSeccess ( SlotJson.LoginJson loginJson )
    {
        if( loginJson.user.delete_flag == 1 )
        {
            // DateRecover receives the recovery data and repeats the login. The loading panel
            // stays visible on this path.
            new JALNEDOR.Json.JsonController<SlotJson.DetaRecoverJson>( URL.DetaRecovery, DateRecover, LoginFailed,
            "generate_id", MainManager.User.GenerateId );
            LoginBonus.loginFlag = loginJson.user.login_bonus_flag;
            LoginBonus.total_login = loginJson.user.total_login;
            TimeManager.instance.InitTimer(long.Parse(loginJson.user.login_time));

        } else
        {
            LoginBonus.loginFlag = loginJson.user.login_bonus_flag;
            LoginBonus.total_login = loginJson.user.total_login;

            // The first sale opens only if the server offers one, no local one is still counting
            // down, and StarterFlag is set. Its time limit is scaled by 60, so 30 becomes 1800.
            if (loginJson.user.sale_category1_id > 0 && SaveData.instance.data.saleCategory1Time <= 0 && SaveData.StarterFlag)
            {
                SaveData.SaleCategory1ID = loginJson.user.sale_category1_id;

                SaveData.instance.data.saleCategory1SaleID = loginJson.user.sale_category1_sale_id;
                LoginBonus.saleCategory1Time = loginJson.user.sale_category1_time_limit * 60;
                LoginBonus.saleCategory1OpenFlag = true;
            }

            // The second sale also will not reopen when the stored sale ID already equals the
            // offered sale ID.
            if (loginJson.user.sale_category2_id > 0 && SaveData.instance.data.saleCategory2Time <= 0 && SaveData.instance.data.saleCategory2SaleID != loginJson.user.sale_category2_sale_id)
            {
                SaveData.SaleCategory2ID = loginJson.user.sale_category2_id;

                SaveData.instance.data.saleCategory2SaleID = loginJson.user.sale_category2_sale_id;
                LoginBonus.saleCategory2Time = loginJson.user.sale_category2_time_limit * 60;
                LoginBonus.saleCategory2OpenFlag = true;
            }

            // The timers are synced before the Lobby loads.
            TimeManager.instance.InitTimer(long.Parse(loginJson.user.login_time));

            loadPanel.SetActive( false );

            SceneManager2.instance.Load( "Lobby" );
        }
    }

    /// <summary> ログイン失敗時の処理 </summary>
    private void LoginFailed ()
    {
        touch = false;
        loadPanel.SetActive( false );

        // This shows the no-connection notice after the loading panel is hidden.
        MainManager.instance.Noconnection();
    }

    private void DateRecover ( SlotJson.DetaRecoverJson json )
    {
        // Server values replace the local coins, bank, XP and language. The level is recomputed
        // from the restored XP before it is sent.
        SaveData.instance.data.credit = json.userData.coin;
        SaveData.instance.data.betBank = json.userData.bank;
        SaveData.instance.data.currentXP = json.userData.exp;
        SaveData.SettingLanguage = json.userData.language;
        Leveling.instance.ComputeLevelRetry();
        // This is the same request as Login, so its success goes through LoginSeccess again.
        new JALNEDOR.Json.JsonController<SlotJson.LoginJson>( URL.GameLogin, LoginSeccess, LoginFailed,
            "generate_id", MainManager.User.GenerateId,
            "appVer", Application.version,
            "model", SystemInfo.deviceModel,
            "coin", SaveData.instance.data.credit,
            "level", Leveling.instance.GetLevel(),
            "exp", SaveData.instance.data.currentXP,
            "bank", (int)SaveData.instance.data.betBank );

    }

}
