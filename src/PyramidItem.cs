/*
 * Drives one tile of the pyramid bonus game. BonusPyramid.InitTarget calls Reset and then Init to
 * give the tile an outcome and a row. Each frame the tile lights up only while its row is live and
 * it is unopened. It accepts a click under the same test, unless the round is ending. Update
 * reports back with OpenEnd or OpenAllEnd once the pick or reveal animation has played through; an
 * End pick reports at once.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class PyramidItem : MonoBehaviour
{
    [SerializeField]
    private BonusPyramid manager;

    [SerializeField]
    private UISprite icon;

    [SerializeField]
    private UISprite iconbackeffect;

    [SerializeField]
    private UISprite effectback;

    [SerializeField]
    private UILabel numLabel;

    [SerializeField]
    private Animator iconAnimation;

    [SerializeField]
    private GameObject numlabelAnimation;

    [SerializeField]
    private GameObject nextAnimation;

    [SerializeField]
    private GameObject effectAnimation;

    [SerializeField]
    private AnimatedAlpha animealpha;

    private bool animationFlag;

    private bool animationAllFlag;

    /// <summary>
    /// Row index 0–4 of this tile, compared with manager.steps.
    /// </summary>
    private int step;

    /// <summary>
    /// Set once the pick or reveal is done; BonusPyramid.OpenAllLine skips tiles that have it.
    /// </summary>
    public bool openFlag;

    [HideInInspector]
    public BonusPyramid.Type type;

    [HideInInspector]
    public int num;

    /// <summary>
    /// Coin gets its payout on the label and a hex RGBA colour on the back effect, while Next gets
    /// only a colour. End keeps the default Color, all zero, so its back effect is transparent.
    /// </summary>
    public void Init(BonusPyramid.Type type , int num , int step)
    {
        openFlag = false;

        icon.spriteName = "bonus_icon";

        this.type = type;

        this.num = num;

        this.step = step;

        Color color = new Color();

        switch (type)
        {
            case BonusPyramid.Type.Coin:
                // The payout is rounded to tens, e.g. 125 becomes 130, and the label shows it.
                this.num = (int)Round(num, -1, MidpointRounding.AwayFromZero);
                numLabel.text = this.num.ToString();
                ColorUtility.TryParseHtmlString("#FF8E00FF",out color);
                break;
            case BonusPyramid.Type.Next:
                ColorUtility.TryParseHtmlString("#E11DFFFF", out color);
                break;
            case BonusPyramid.Type.End:
                break;
        }

        effectback.color = color;
    }

    public void Reset()
    {
        iconAnimation.enabled = false;
        numlabelAnimation.SetActive(false);
        effectAnimation.SetActive(false);
        nextAnimation.SetActive(false);

        openFlag = false;

        effectback.alpha = 1.0f;

        animealpha.alpha = 1.0f;

        animealpha.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// normalizedTime above 1 means the layer-0 state has played through once; only then is the
    /// open reported. animationFlag is checked first, so a pick takes precedence over a reveal.
    /// </summary>
    private void Update()
    {
        if(manager.mode == BonusGameBase.Mode.Stay && manager.steps == step &&!openFlag)
        {
            iconbackeffect.gameObject.SetActive(true);
            icon.color = Color.white;
        }
        else
        {
            iconbackeffect.gameObject.SetActive(false);
            icon.color = Color.gray;
        }

        if (animationFlag || animationAllFlag)
        {
            if (iconAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
            {
                if (animationFlag)
                {
                    animationFlag = false;
                    OpenEnd();
                }
                else if (animationAllFlag)
                {
                    animationAllFlag = false;
                    OpenAllEnd();
                }
            }
        }
    }

    /// <summary>
    /// Setting mode to Open first locks every other tile. End skips the animation, shows the miss
    /// icon and reports at once. Coin and Next rely on Update to report when the animation ends.
    /// </summary>
    public void OnClick()
    {
        if (manager.mode == BonusGameBase.Mode.Stay && manager.steps == step && !openFlag && !manager.endflag)
        {
            manager.mode = BonusGameBase.Mode.Open;

            switch (type)
            {
                case BonusPyramid.Type.Coin:
                    iconAnimation.enabled = true;
                    numlabelAnimation.SetActive(true);
                    effectAnimation.SetActive(true);
                    break;
                case BonusPyramid.Type.Next:
                    iconAnimation.enabled = true;
                    nextAnimation.SetActive(true);
                    effectAnimation.SetActive(true);
                    break;
                case BonusPyramid.Type.End:
                    icon.spriteName = "bonus_icon_miss";
                    iconbackeffect.gameObject.SetActive(false);
                    OpenEnd();
                    return;
            }

            animationFlag = true;
        }
    }

    /// <summary>
    /// Reveals a tile the player did not pick. It plays the animation without the pick effect, and
    /// for End it swaps in the miss icon before playing.
    /// </summary>
    public void OpenAll()
    {
        iconAnimation.enabled = true;

        switch (type)
        {
            case BonusPyramid.Type.Coin:
                numlabelAnimation.SetActive(true);
                break;
            case BonusPyramid.Type.Next:
                nextAnimation.SetActive(true);
                break;
            case BonusPyramid.Type.End:
                icon.spriteName = "bonus_icon_miss";
                break;
        }

        animationAllFlag = true;
    }

    private void OpenAllEnd()
    {
        openFlag = true;

        manager.OpenAllEnd(this);
    }

    /// <summary>
    /// openFlag is set before the manager call, so OpenAllLine leaves this tile out. mode returns
    /// to Stay before that call, so a Result set by BonusPyramid.OpenEnd stands.
    /// </summary>
    private void OpenEnd()
    {
        openFlag = true;

        manager.mode = BonusGameBase.Mode.Stay;

        if (type == BonusPyramid.Type.Coin)
        {
            MainManager.instance.PlaySound(MainManager.SoundType.SE_bonusgame_coin);
        }

        manager.OpenEnd(this);
    }

    /// <summary>
    /// Tens rounding as in BonusCardGame: decimals -1 scales by 0.1, rounds away from zero and
    /// scales back.
    /// </summary>
    double Round(double value, int decimals, MidpointRounding mode)
    {
        double digit = System.Math.Pow(10, decimals);
        return System.Math.Round(value * digit, mode) / digit;
    }
}
