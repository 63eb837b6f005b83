/*
 * Shows the saved BGM, SE, notification and language settings on their buttons and flips them on
 * tap. Each Change method inverts or advances the stored value, then reruns the matching Init
 * method to redraw it. The BGM redraw also starts or stops the main BGM to match. A language
 * change broadcasts OnLocalize to the scene root and the MainManager object, which Start looks up
 * by name.
 */
using UnityEngine;

/// <summary>	セッティング画面処理	</summary>
public class Setting :MonoBehaviour
{
    #region シリアライズ

    [SerializeField]
    private UISprite bgmButtonSprite;
    [SerializeField]
    private UILabel bgmButtonLabel;

    [SerializeField]
    private UISprite seButtonSprite;
    [SerializeField]
    private UILabel seButtonLabel;


    [SerializeField]
    private UISprite notifictionButtonSprite;
    [SerializeField]
    private UILabel notifictionButtonLabel;

    [SerializeField]
    private UISprite languageButtonSprite;

    [SerializeField]
    private UILabel registerIdLabel;

    #endregion

    GameObject sceneParent;
    GameObject mainManagerObject;

    private void Start ()
    {
        InitBGMButton();
        InitSEButton();
        InitNotifictionButton();
        InitLanguageButton();

        InitRegisterIdLabel();

        // The root object is found by the current scene name plus " Parent", and ChangeLanguage
        // needs it for its broadcast.
        sceneParent = GameObject.Find(Application.loadedLevelName + " Parent");
        mainManagerObject = GameObject.Find("MainManager");
    }
    
    /// <summary>	BGM設定処理	</summary>
    private void InitBGMButton ()
    {
        // "bt_1" is the on look and "bt_3" the off look, and the other toggles use the same pair.
        bgmButtonSprite.spriteName = SaveData.SettingBGM ? "bt_1" : "bt_3";
        bgmButtonLabel.text = SaveData.SettingBGM ? "ON" : "OFF";

        // Stop and Play run only on a state change, so a track that is already playing is not
        // restarted.
        if( !SaveData.SettingBGM )
        {
            if( MainManager.instance.mainBGM.isPlaying )
            {
                MainManager.instance.mainBGM.Stop();
            }
        } else
        {
            if( !MainManager.instance.mainBGM.isPlaying )
            {
                MainManager.instance.mainBGM.Play();
            }
        }
    }

    /// <summary>	SE設定処理	</summary>
    private void InitSEButton ()
    {
        // The SE flag is read and written directly on SaveData.instance.data, not through a static
        // property like the others.
        seButtonSprite.spriteName = SaveData.instance.data.settingSE ? "bt_1" : "bt_3";
        seButtonLabel.text = SaveData.instance.data.settingSE ? "ON" : "OFF";
    }

    /// <summary>	プッシュ通知設定処理	</summary>
    private void InitNotifictionButton ()
    {
        notifictionButtonSprite.spriteName = SaveData.SettingNotification ? "bt_1" : "bt_3";
        notifictionButtonLabel.text = SaveData.SettingNotification ? "ON" : "OFF";
    }


    private void InitLanguageButton ()
    {
        string spriteName = string.Empty;

        // Japanese picks the jp icon, value 1 picks the en icon, and any other value leaves the
        // sprite name empty.
        switch( SaveData.SettingLanguage )
        {
            case SaveData.Language.Japanese:
                spriteName = "setting_icon_jp";
                break;
            case 1:
                spriteName = "setting_icon_en";
                break;
            default:
                break;
        }

        languageButtonSprite.spriteName = spriteName;
    }


    /// <summary> 端末ID表示処理 </summary>
    private void InitRegisterIdLabel ()
    {
        registerIdLabel.text = SaveData.RegisterId;
    }

    /// <summary>	BGM切り替え処理	</summary>
    public void ChangeBGM ()
    {
        SaveData.SettingBGM = !SaveData.SettingBGM;
        InitBGMButton();
    }

    public void ChangeSE()
    {
        SaveData.instance.data.settingSE = !SaveData.instance.data.settingSE;
        InitSEButton();
    }

    /// <summary>	プッシュ通知切り替え処理	</summary>
    public void ChangeNotifiction ()
    {
        SaveData.SettingNotification = !SaveData.SettingNotification;
        InitNotifictionButton();
    }
    public void ChangeLanguage()
    {
        // Values at or above 2 wrap back to Japanese, so repeated taps alternate between two
        // languages.
        SaveData.SettingLanguage++;
        if (SaveData.SettingLanguage >= 2)
        {
            SaveData.SettingLanguage = SaveData.Language.Japanese;
        }
        // Every language other than Japanese loads the English table.
        string language = SaveData.SettingLanguage == SaveData.Language.Japanese ? LocalizeEnum.Japanese : LocalizeEnum.English;
        LocalizationCustom.SetLanguage(language, LocalizationCustom.LocalizeType.Normal);
        // DontRequireReceiver lets objects without an OnLocalize handler be skipped silently.
        sceneParent.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        mainManagerObject.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        InitLanguageButton();
    }
}
