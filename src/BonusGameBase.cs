/*
 * Shows the result of a bonus round and pays it out. Init stores the bet, resets the win, and
 * records where the coin and multiplier widgets start. Update counts the coin label up toward the
 * win each frame. Result moves the coin widget into the result window and opens it. OpenFinish,
 * when the multiplier is above 1, slides the multiplier window onto the coin window, then
 * multiplies the win and restarts the count-up. End puts the widgets back, awards the coin, and
 * sets mode to End, which BonusGameController polls for.
 */
using UnityEngine;

public class BonusGameBase : MonoBehaviour {
    [SerializeField]
    protected UILabel getCoin;
    [SerializeField]
    protected GameObject getCoinPosition;
    [SerializeField]
    protected UILabel getMagnification;//賭け金*◯
    [SerializeField]
    protected UILabel discription;//ロケット発射中!

    [SerializeField]
    protected Slot slot;
    [SerializeField]
    protected BonusGameController contoroller;

    /// <summary>
    /// Init shares Start's value, so the two names are interchangeable. In this class only Start
    /// and End are ever assigned.
    /// </summary>
    public enum Mode {
        Start,
        Init = Start,
        Deal,
        Stay,
        Open,
        Result,
        End,
    }

    [HideInInspector]
    public Mode mode = Mode.Start;
    [SerializeField]
    protected MessageWindow resultWindow;
    [SerializeField]
    private GameObject coinWindowParent;
    [SerializeField]
    private GameObject coinParent;
    [SerializeField]
    private GameObject magnificationWindowParent;
    [SerializeField]
    private GameObject magnificationParent;
    [SerializeField]
    private GameObject magnificationEffect;
    [SerializeField]
    private GameObject magnificationScale;
    [SerializeField]
    private GameObject closeButton;
    /// <summary>
    /// These are captured in Init and restored in End, so End depends on Init having run first for
    /// this round.
    /// </summary>
    private Vector3 oldPositionCoin;
    private Vector3 oldPositionCoinLabel;
    private Vector3 oldPositionMagnification;
    private Vector3 oldPositionMagnificationLabel;
    private Vector3 oldPositionMagnificationWindow;

    [HideInInspector]
    public int bet = 1;
    /// <summary>
    /// Set by StartMagnificationAnimation and cleared in Update once the count-up reaches the
    /// multiplied win.
    /// </summary>
    protected bool magnificationAnimation;

    /// <summary>
    /// The displayed, fractional amount that climbs toward coin. coin holds the actual win in whole
    /// coins.
    /// </summary>
    protected float coinAnimation;
    protected int coin;
    protected int magnification = 1;

    private SlotGameCallbacks slotcallbacks;

    /// <summary>
    /// magnification is reset to 0 here, not 1. Update and the result methods treat any value of 1
    /// or less as "no multiplier".
    /// </summary>
    public void Init(int bet) {
        this.bet = bet;
        mode = Mode.Start;
        coin = 0;
        magnification = 0;
        oldPositionCoin = getCoinPosition.transform.position;
        oldPositionCoinLabel = getCoin.transform.position;

        // The multiplier widgets are optional. Without getMagnification, their positions are not
        // recorded.
        if(getMagnification != null) {
            oldPositionMagnification = getMagnification.transform.position;
            oldPositionMagnificationWindow = magnificationWindowParent.transform.position;
        }

        // The callbacks component is kept only if SlotManager has one. End checks for it before
        // adding to the bonus total.
        if(GameObject.Find("SlotManager").GetComponent<SlotGameCallbacks>()) {
            slotcallbacks = GameObject.Find("SlotManager").GetComponent<SlotGameCallbacks>();
        }

        gameObject.SetActive(true);
    }

    public void Update() {
        if(getCoin != null) {
            // The count rises by coin/1.5 per second, so it reaches the target in about 1.5
            // seconds. For example, a win of 300 climbs at 200 per second. "{0:#,0}" adds
            // thousands separators and drops decimals, so 1234.6 shows as "c1,235".
            coinAnimation += (coin / 1.5f) * Time.deltaTime;
            if(coinAnimation >= coin) {
                coinAnimation = coin;
            }
            getCoin.text = "c" + string.Format("{0:#,0}", coinAnimation);
        }

        if(getMagnification != null) {
            // A multiplier of 3 shows "x3". At 1 or below the label is blanked.
            if(magnification > 1) {
                getMagnification.text = "x" + magnification;
            }
            else {
                getMagnification.text = string.Empty;
            }
        }

        // During the multiplier phase, this block advances coinAnimation by the same step as the
        // block above, so the count climbs at twice the rate. The count-up sound plays every frame
        // until the target is reached. Then the close button reappears and the sound stops.
        if(magnificationAnimation) {
            MainManager.instance.PlaySound(MainManager.SoundType.SE_countup_ef);

            coinAnimation += (coin / 1.5f) * Time.deltaTime;
            if(coinAnimation >= coin) {
                coinAnimation = coin;
                magnificationAnimation = false;
                closeButton.SetActive(true);

                MainManager.instance.StopSound(MainManager.SoundType.SE_countup_ef);
            }
            getCoin.text = "c" + string.Format("{0:#,0}", coinAnimation);
        }
    }

    /// <summary>
    /// A win of zero or less is raised to the bet. The coin widget is reparented into the result
    /// window, centered, moved to local (0, -20), and scaled to 1.7 over 0.5 seconds. With a
    /// multiplier, the close button stays hidden until the multiplied count-up ends in Update.
    /// </summary>
    protected void Result() {
        if(coin <= 0) {
            coin = bet;
        }

        getCoinPosition.transform.SetParent(coinWindowParent.transform);
        getCoin.pivot = UIWidget.Pivot.Center;
        getCoin.transform.localPosition = Vector3.zero;
        getCoinPosition.transform.localScale = Vector3.one;
        getCoin.Reflesh();
        iTween.MoveTo(getCoinPosition.gameObject, iTween.Hash("x", 0, "y", -20, "islocal", true, "easetype", iTween.EaseType.linear, "time", 0.5f));
        iTween.ScaleTo(getCoin.gameObject, iTween.Hash("x", 1.7f, "y", 1.7f, "z", 1.7f, "islocal", false, "easetype", iTween.EaseType.linear, "time", 0.5f));

        if(magnification > 1) {
            getMagnification.pivot = UIWidget.Pivot.Center;
            getMagnification.transform.localPosition = Vector3.zero;
            getMagnification.transform.SetParent(magnificationEffect.transform.parent);
            getMagnification.Reflesh();

            closeButton.SetActive(false);
            iTween.MoveTo(getMagnification.gameObject, iTween.Hash("x", 0f, "y", -105f, "islocal", true, "easetype", iTween.EaseType.linear, "time", 0.5f));
        }

        resultWindow.Open();
    }

    /// <summary>
    /// Both tweens wait 1 second and run for 0.5. When the scale reaches zero, iTween calls
    /// StartMagnificationAnimation by name on this object.
    /// </summary>
    public void OpenFinish() {
        if(magnification > 1) {
            magnificationWindowParent.SetActive(true);
            magnificationEffect.SetActive(true);

            iTween.MoveTo(magnificationWindowParent, iTween.Hash("x", coinWindowParent.transform.position.x, "y", coinWindowParent.transform.position.y, "islocal", false, "time", 0.5f, "delay", 1f));
            iTween.ScaleTo(magnificationScale, iTween.Hash("x", 0f, "y", 0f, "islocal", true, "time", 0.5f, "delay", 1f, "oncomplete", "StartMagnificationAnimation", "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// This method is reached only through iTween's oncomplete string, so renaming it breaks the
    /// multiplier step. For example, a win of 500 with magnification 3 becomes 1500, and the count
    /// resumes from 500.
    /// </summary>
    private void StartMagnificationAnimation() {
        magnificationAnimation = true;
        coin = coin * magnification;
    }

    /// <summary>
    /// The awarded coin already includes the multiplier if that step ran. Setting mode to End lets
    /// BonusGameController hide this object and fire its end callback.
    /// </summary>
    public void End() {
        getCoinPosition.transform.SetParent(coinParent.transform);
        getCoin.pivot = UIWidget.Pivot.Right;
        getCoinPosition.transform.position = oldPositionCoin;
        getCoin.transform.position = oldPositionCoinLabel;
        getCoin.transform.localScale = Vector3.one;
        getCoinPosition.transform.localScale = Vector3.one;
        getCoin.alpha = 1;

        slot.refs.credits.awardWin(coin);
        if(slotcallbacks) {
            slotcallbacks.total_bonus_get += coin;
        }

        magnificationEffect.SetActive(false);
        if(magnification > 1) {
            magnificationScale.transform.localScale = Vector3.one;
            getMagnification.transform.SetParent(magnificationParent.transform);
            getMagnification.pivot = UIWidget.Pivot.Right;
            getMagnification.transform.position = oldPositionMagnification;
            magnificationWindowParent.transform.position = oldPositionMagnificationWindow;
        }

        mode = Mode.End;
        resultWindow.Close();
    }
}
