using UnityEngine;
using Font = UnityEngine.Font;

/// <summary>
/// Localize the specified widget on enable.
/// </summary>

[AddComponentMenu("NGUI/UI/LocalizeCustom")]
[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class UILocalizeCustom : MonoBehaviour
{
    /// <summary>
    /// The key to look up in the localization file.
    /// </summary>
    #region フィールド
    public string key;
    #endregion
    #region 非公開フィールド
    private bool mStarted;
    #endregion
    #region 公開フィールド
    ///* 日本語対応のフォント
    public Font notJapaneseFont;
    public Font japaneseFont;
    #endregion
    #region 非公開フィールド（インスペクタで編集可能）
    [SerializeField]
    private LocalizationCustom.LocalizeType localizeType;
    public bool reSize = true;
    #endregion

    /// <summary>
    /// Null or empty values are ignored, so a missing translation leaves the current text or sprite
    /// unchanged.
    /// </summary>
    public string value { set { if (string.IsNullOrEmpty(value)) return; 

        UIWidget widget = GetComponent<UIWidget>();
        UILabel lbl = widget as UILabel;
        UISprite sp = widget as UISprite;

        if (lbl != null)
        {
            UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);

            ///* 言語に応じて使用するフォントを切り替える。
            if(notJapaneseFont != null && japaneseFont != null)
            {
                // Fonts switch only when both are assigned; otherwise the label keeps its current
                // font.
                if (!LocalizationCustom.Japanese(localizeType))
                {
                    lbl.trueTypeFont = notJapaneseFont;
                    lbl.Reflesh();
                }
                else
                {
                    lbl.trueTypeFont = japaneseFont;
                    lbl.Reflesh();
                }
            }

            string textValue = value;

            // Replace full-width commas with ASCII commas.
            textValue = textValue.Replace("，", ",");

            // If this is an input field, set the default text instead
            if (input != null && input.label == lbl)
            {
                input.defaultText = textValue;
            }
            else
            {
                lbl.text = textValue;
            }
        }
        else if (sp != null) {
            // If this sprite is a button's target, also update its normal sprite
            UIButton btn = NGUITools.FindInParents<UIButton>(sp.gameObject);
            // Only a button whose tween target is this sprite gets its normal sprite updated, so
            // hover and press return to the localized image.
            if (btn != null && btn.tweenTarget == sp.gameObject)
            {
                btn.normalSprite = value;
            }

            sp.spriteName = value;
            // Turn reSize off to keep a size set by the layout instead of the sprite's native
            // pixel size.
            if (reSize)
            {
                sp.MakePixelPerfect();
            }
        }
    } }
    #region 非公開メソッド
    private void OnEnable()
    {
        // On the first enable, OnEnable runs before Start, so this flag makes that pass localize
        // once in Start, then again on each re-enable.
        if (mStarted) OnLocalize();
    }

    private void Start()
    {
        mStarted = true;
        OnLocalize();
    }
    #endregion
    #region 公開メソッド

    public void OnLocalize()
    {
        // If no key has been specified, use the label's text as the key phrase.
        if (string.IsNullOrEmpty(key))
        {
            // The label text is stored as the key, so later calls still look up the original
            // phrase after the text is replaced.
            UILabel lbl = GetComponent<UILabel>();
            if (lbl != null) key = lbl.text;
        }

        // If we have a translation for this phrase, update the widget value
        if (!string.IsNullOrEmpty(key)) value = LocalizationCustom.Get(key, this.localizeType);
    }
    #endregion
}
