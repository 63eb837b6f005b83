using UnityEngine;

/// <summary>
/// One hidden item of the pick round (BonusSelect16Item). A tap uses one of the manager's touches
/// and flips the item; the rest are flipped by OpenAll once the touches are used up.
/// </summary>
public class SelectItem : MonoBehaviour
{
    [SerializeField]
    private BonusSelect16Item manager;

    [SerializeField]
    private UISprite icon;

    [SerializeField]
    private UILabel numLabel;

    /// <summary>
    /// Indexed by (int)Type: Coin, Magnification, TouchUp.
    /// </summary>
    [HideInInspector] public string[] iconSpriteName = { "bonus_select_coin", "bonus_select_magnification", "bonus_select_touchup" };

    public bool openFlag;

    [HideInInspector]
    public BonusSelect16Item.Type type;

    [HideInInspector]
    public int num;

    private bool allFlag;

    public void Init(BonusSelect16Item.Type type, int bet, float num)
    {
        openFlag = false;

        this.type = type;

        // A coin item is worth bet x num; a multiplier or a touch-up keeps its own count.
        if (type == BonusSelect16Item.Type.Coin)
        {
            this.num = (int)(bet * num);
        }
        else
        {
            this.num = (int)num;
        }
    }

    public void Reset()
    {
        openFlag = false;
        allFlag = false;

        icon.spriteName = "bonus_select";
        icon.color = Color.white;
        numLabel.text = string.Empty;
        transform.localEulerAngles = Vector3.zero;
    }

    public void OnClick()
    {
        // One item turns at a time, and only while touches are left.
        if (manager.mode == BonusGameBase.Mode.Stay && !openFlag && manager.touchcount > 0)
        {
            manager.mode = BonusGameBase.Mode.Open;
            manager.touchcount--;
            allFlag = false;
            Open();
        }
    }

    public void OpenAll()
    {
        allFlag = true;
        icon.color = Color.gray;
        Open();
    }

    private void Open()
    {
        // Turns the item edge-on, shows its face at 90 degrees, then turns it back.
        iTween.RotateTo(gameObject, iTween.Hash("y", 90.0f, "islocal", true, "time", 0.2f, "oncomplete", "ChangeRotate", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
    }

    private void ChangeRotate()
    {
        icon.spriteName = iconSpriteName[(int)type];

        switch (type)
        {
            case BonusSelect16Item.Type.Coin:
                numLabel.text = string.Format("{0:#,0}", num);
                break;
            case BonusSelect16Item.Type.Magnification:
                numLabel.text = "x" + num;
                break;
            case BonusSelect16Item.Type.TouchUp:
                numLabel.text = "+" + num;
                break;
        }

        iTween.RotateTo(gameObject, iTween.Hash("y", 0.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", allFlag ? "OpenAllEnd" : "OpenEnd", "oncompletetarget", gameObject));
    }

    private void OpenEnd()
    {
        openFlag = true;

        // Back to Stay before the manager runs, so a touch-up's extra touches can be used.
        manager.mode = BonusGameBase.Mode.Stay;

        if (type == BonusSelect16Item.Type.Coin)
        {
            MainManager.instance.PlaySound(MainManager.SoundType.SE_bonusgame_coin);
        }

        manager.OpenEnd(this);
    }

    private void OpenAllEnd()
    {
        openFlag = true;

        manager.OpenAllEnd();
    }
}
