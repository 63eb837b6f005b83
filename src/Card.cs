/*
 * Drives one face-down card of the card bonus game. A click asks BonusCardGame to draw its
 * outcome; the card then turns edge-on, shows its face and turns back. After a short pause it
 * hands itself back to the game. open blocks a second click on the same card, and the game's mode
 * blocks clicks on other cards while one is in play.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
    [SerializeField]
    private BonusCardGame manager;

    [SerializeField]
    private UIFont coinFont;

    [SerializeField]
    private UIFont magnificationFont;

    /// <summary>
    /// Face sprite per BonusCardGame.Type, indexed by the enum value, so the order must follow
    /// Coin, Magnification, Next, End.
    /// </summary>
    [HideInInspector] public string[] cardSpriteName = { "bonus_card_score", "bonus_card_score", "bonus_card_next", "bonus_card_miss" };

    public int num;

    public BonusCardGame.Type type;

    public UISprite sprite;

    public UILabel label;

    private bool openend;

    private bool open;

    private float nextTimer;

    /// <summary>
    /// Waits 0.7 s after the flip ends before reporting to the game, so the face stays visible
    /// before a redeal or the result.
    /// </summary>
    private void Update()
    {
        if (openend)
        {
            nextTimer += Time.deltaTime;

            if (nextTimer > 0.7f)
            {
                nextTimer = 0;
                openend = false;
                Next();
            }
        }
    }

    public void Reset()
    {
        sprite.spriteName = "bonus_card";
        label.text = string.Empty;
        open = false;
    }

    public void Open()
    {
        iTween.RotateTo(gameObject, iTween.Hash("y", 90.0f, "islocal", true, "time", 0.2f, "oncomplete", "ChangeRotate", "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Runs when the card is edge-on at 90 degrees, which hides the face swap. Coins show with
    /// digit grouping, e.g. 12000 as 12,000 in an English culture; multipliers show as x2.
    /// </summary>
    public void ChangeRotate()
    {
        sprite.spriteName = cardSpriteName[(int)type];

        if (type == BonusCardGame.Type.Coin)
        {
            label.bitmapFont = coinFont;
            label.text = string.Format("{0:#,0}", num);
        }
        else if (type == BonusCardGame.Type.Magnification)
        {
            label.bitmapFont = magnificationFont;
            label.text = "x" + num.ToString();
        }
        else
        {
            label.text = string.Empty;
        }

        iTween.RotateTo(gameObject, iTween.Hash("y", 0.0f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.linear, "oncomplete", "OpenEnd", "oncompletetarget", gameObject));
    }

    public void OpenEnd()
    {
        openend = true;

        open = true;

        if (type == BonusCardGame.Type.Coin)
        {
            MainManager.instance.PlaySound(MainManager.SoundType.SE_bonusgame_coin);
        }
    }

    public void Next()
    {
        // Set before OpenEnd, so the Result of an End card and the Deal of a Next card stand.
        manager.mode = BonusGameBase.Mode.Stay;
        manager.OpenEnd(this);
    }

    /// <summary>
    /// Lottery runs before the flip, so the face is known when ChangeRotate needs it. mode Open
    /// then keeps other cards from starting until Next sets Stay.
    /// </summary>
    public void OnClick()
    {
        if (open)
        {
            return;
        }

        if (manager.mode == BonusGameBase.Mode.Stay)
        {
            manager.Lottery(this);
            manager.mode = BonusGameBase.Mode.Open;
            Open();
        }
    }
}
