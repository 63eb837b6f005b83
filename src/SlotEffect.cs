using UnityEngine;

/// <summary>
/// Plays one effect at a time. Each Start method only sets flags, and Update runs the effects one
/// by one in a fixed priority order. effectEndAction fires once every flag has cleared.
/// </summary>
public class SlotEffect : MonoBehaviour
{
/*5種類効果********/
	//5種類効果
	[SerializeField]
	private Animator ef_5kind;
	//5kind状態取得
	private AnimatorStateInfo ef_5kindstate;
	//5種類フラグ
	private bool ef_5kindFlag;

/*フリーゲーム数********/
	//フリーゲーム数
	[SerializeField]
	private Animator ef_FreeSpin;
	//フリーゲーム数ラベル
	[SerializeField]
	private UILabel ef_FreeSpinNumLabel;
	//フリーゲーム数状態取得
	private AnimatorStateInfo ef_FreeSpinstate;
	//フリーゲーム数効果フラグ
	private bool ef_FreeSpinFlag;

/*フリーゲーム結果********/
	//フリーゲーム結果
	[SerializeField]
	private Animator ef_FreeSpinWin;
	//フリーゲーム結果ラベル
	[SerializeField]
	private UILabel ef_FreeSpinWinLabel;
	//フリーゲーム結果状態
	private AnimatorStateInfo ef_FreeSpinWinstate;
	//フリーゲーム結果効果フラグ
	private bool ef_FreeSpinWinFlag;
	//配当の仮数
	private double ef_FreeSpinWinNum;

/*bigwin結果********/
	//bigwin
	[SerializeField]
	private Animator ef_BigWin;
	//bigwinラベル
	[SerializeField]
	private UILabel ef_BigWinLabel;
	//bigwin結果テキスト状態
	private AnimatorStateInfo ef_BigWinstate;
	//bigwin結果効果フラグ
	private bool ef_BigWinFlag;
	//配当の仮数
	private double ef_BigWinNum;

/*megawin結果********/
	//megawin
	[SerializeField]
	private Animator ef_MegaWin;
	//megawinラベル
	[SerializeField]
	private UILabel ef_MegaWinLabel;
	//megawin結果テキスト状態
	private AnimatorStateInfo ef_MegaWinstate;
	//megawin結果効果フラグ
	private bool ef_MegaWinFlag;
	//配当の仮数
	private double ef_MegaWinNum;

	//ボーナスゲームコントローラー
	public BonusGameController bonusController;
	//ボーナスゲームフラグ
	[HideInInspector]
	public bool bonusGameFlag;
	//ボーナスゲーム初めのみフラグ
	private bool bonusGameFirstFlag;

	//初めのベッド
	private int bet;

	//BonusGame状態
	private AnimatorStateInfo ef_BonusGamestate;
	//BonusSpinGame
	[SerializeField]
	private Animator ef_BonusSpinGame;
	//BonusSpinGame状態
	private AnimatorStateInfo ef_BonusSpinGamestate;
	//BonusGameフラグ
	private bool ef_BonusGamgeFlag;
	//BonusGame回数ラベル
	[SerializeField]
	private UILabel ef_BonusGamgeNumLabel;

/*BonusGameWin結果********/
	//BonusGameWin
	[SerializeField]
	private Animator ef_BonusGameWin;
	//BonusGameWinラベル
	[SerializeField]
	private UILabel ef_BonusGameWinLabel;
	//BonusGameWin結果テキスト状態
	private AnimatorStateInfo ef_BonusGameWinstate;
	//BonusGameWin結果効果フラグ
	private bool ef_BonusGameWinFlag;
	//配当の仮数
	private double ef_BonusGameWinNum;
	
	//エフェクトを行ったか判定用フラグ
	[HideInInspector]
	public static bool effectPlayFlag = false;
	//エフェクト終了時アクション
	public System.Action effectEndAction;

	//演出終了後の現状値
	private float animationNum;
	//演出終了後の経過時間
	private float animationTime;

	/// <summary>
	/// Start5s the kind.
	/// </summary>
	public void Start5kind()
	{
		ef_5kindFlag = true;
		effectPlayFlag = true;
	}

	/// <summary>
	/// Starts the free spin.
	/// </summary>
	/// <param name="num">Number.</param>
	public void StartFreeSpin(int num)
	{
		// The label is set before the flag, so the popup shows the count as soon as Update
		// activates it.
		ef_FreeSpinNumLabel.text = num.ToString();
		ef_FreeSpinFlag = true;
		// This state is read again every frame in Update, so this early read only seeds the field.
		ef_FreeSpinstate = ef_FreeSpin.GetCurrentAnimatorStateInfo(0);
		effectPlayFlag = true;
	}

	/// <summary>
	/// Starts the free spin win.
	/// </summary>
	/// <param name="win">Win.</param>
	public void StartFreeSpinWin(double win)
	{
		ef_FreeSpinWinFlag = true;
		ef_FreeSpinWinNum = win;
		// The label is cleared so the previous payout does not show before the count-up begins.
		ef_FreeSpinWinLabel.text = string.Empty;
		effectPlayFlag = true;
	}

	/// <summary>
	/// Starts the big win.
	/// </summary>
	/// <param name="win">Win.</param>
	public void StartBigWin(double win)
	{
		ef_BigWinFlag = true;
		ef_BigWinNum = win;
		ef_BigWinLabel.text = string.Empty;
		effectPlayFlag = true;
	}

	/// <summary>
	/// Starts the mega win.
	/// </summary>
	/// <param name="win">Win.</param>
	public void StartMegaWin(double win)
	{
		ef_MegaWinFlag = true;
		ef_MegaWinNum = win;
		ef_MegaWinLabel.text = string.Empty;
		effectPlayFlag = true;
	}

	/// <summary>
	/// Starts the bonus game.
	/// </summary>
	public void StartBonusGame(int bet)
	{
		// Setting the first-time flag is what makes Update call the bonus controller once.
		bonusGameFirstFlag = true;
		bonusGameFlag = true;
		// The bet is kept and later handed to bonusController.StartBonusGame.
		this.bet = bet;
		effectPlayFlag = true;
	}

	/// <summary>
	/// Starts the bonus game spin.
	/// </summary>
	/// <param name="num">Number.</param>
	public void StartBonusGameSpin(int num)
	{
		ef_BonusGamgeFlag = true;
		effectPlayFlag = true;
		ef_BonusGamgeNumLabel.text = num.ToString();
	}

	/// <summary>
	/// Starts the bonus game win.
	/// </summary>
	/// <param name="win">Win.</param>
	public void StartBonusGameWin(double win)
	{
		ef_BonusGameWinFlag = true;
		ef_BonusGameWinNum = win;
		ef_BonusGameWinLabel.text = string.Empty;
		effectPlayFlag = true;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// The order of this else-if chain is the play order. While a higher effect's flag is set,
		// no lower effect advances. The end action at the bottom runs only when every flag above
		// it is false.
		if (ef_5kindFlag)
		{
			//5種類効果音再生
			if (!ef_5kind.gameObject.activeSelf)
				MainManager.instance.PlaySound(MainManager.SoundType.SE_bonus_ef);
			

			//5種類効果オブジェクトを有効化
			ef_5kind.gameObject.SetActive(true);
			//5種類効果の状態を取得
			ef_5kindstate = ef_5kind.GetCurrentAnimatorStateInfo(0);
			//演出が終わったら非アクティブ化
			if (ef_5kindstate.normalizedTime >= 1)
			{
				// normalizedTime of 1 or more means the current animator state has played through
				// once. The object is hidden and the flag cleared so the next effect in the chain
				// can run.
				ef_5kind.gameObject.SetActive(false);
				ef_5kindFlag = false;
			}
		}
		else if (ef_BigWinFlag)
		{
			//bigwin効果音再生
			if (!ef_BigWin.gameObject.activeSelf)
				MainManager.instance.PlaySound(MainManager.SoundType.SE_win_ef);
			

			//bigwin効果オブジェクトを有効化
			ef_BigWin.gameObject.SetActive(true);
			//bigwin効果の状態を取得
			ef_BigWinstate = ef_BigWin.GetCurrentAnimatorStateInfo(0);

			//配当があるなら
			if (ef_BigWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Win"))
			{
				// animationNum is one counter shared by all four payout effects, so each effect
				// resets it to 0 when it closes. The count-up adds half the payout each second, so
				// it reaches the total in about two seconds. For example, a 1000 payout at 60 fps
				// adds about 8.3 per frame.
				if (animationNum < ef_BigWinNum)
				{
					//配当カウントアップ
					animationNum += (float)ef_BigWinNum / 2 * Time.deltaTime;
					// "{0:#,0}" adds group separators and drops decimals, so 12345 shows as
					// "c12,345". The separator character depends on the current culture.
					ef_BigWinLabel.text = "c" + string.Format("{0:#,0}", (int)(animationNum));
					//カウントアップ効果音再生
					MainManager.instance.PlaySound(MainManager.SoundType.SE_countup_ef);
					//クリックしたら表示を最後にする
					if (Input.GetMouseButtonDown (0))
					{
						// A click jumps straight to the full payout. On the next frame the hold
						// branch runs, which stops the count-up sound and starts the one-second
						// timer.
						animationNum = (float)ef_BigWinNum;
						ef_BigWinLabel.text = "c" + string.Format("{0:#,0}", (ef_BigWinNum));
					}
				}
				else if (animationNum >= ef_BigWinNum)
				{
					//配当表示
					ef_BigWinLabel.text = "c" + string.Format("{0:#,0}", (ef_BigWinNum));

					//総計が終わったら時間加算
					animationTime += Time.deltaTime;
					//カウントアップ効果音停止
					MainManager.instance.StopSound(MainManager.SoundType.SE_countup_ef);

					//時間経過かクリックしたら
					if (animationTime > 1 || Input.GetMouseButtonDown (0))
					{
						//演出終わり
						ef_BigWin.SetTrigger("Effect Close");
						// The animator stays in the Win state until its close transition ends, so
						// the payout counter is kept, and cleared only on close, so the label does not
						// count up again meanwhile. Update keeps polling until the Close state ends.
						animationTime = 0.0f;
					}
				}
			}
			//演出が終わったら非アクティブ化
			else if (ef_BigWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Close") && ef_BigWinstate.normalizedTime >= 1)
			{
				// The counter is cleared on close, so the next payout effect starts from zero.
				animationNum = 0;
				ef_BigWin.gameObject.SetActive(false);
				ef_BigWinFlag = false;
			}
		}
		else if (ef_MegaWinFlag)
		{
			//megawin効果音再生
			if (!ef_MegaWin.gameObject.activeSelf)
				MainManager.instance.PlaySound(MainManager.SoundType.SE_megawin_ef);

			//megawin効果オブジェクトを有効化
			ef_MegaWin.gameObject.SetActive(true);
			//megawin効果の状態を取得
			ef_MegaWinstate = ef_MegaWin.GetCurrentAnimatorStateInfo(0);

			//配当があるなら
			if (ef_MegaWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Win"))
			{
				if (animationNum < ef_MegaWinNum)
				{
					//配当カウントアップ
					animationNum += (float)ef_MegaWinNum / 2 * Time.deltaTime;
					ef_MegaWinLabel.text = "c" + string.Format("{0:#,0}", (int)(animationNum));
					//カウントアップ効果音再生
					MainManager.instance.PlaySound(MainManager.SoundType.SE_countup_ef);
					//クリックしたら表示を最後にする
					if (Input.GetMouseButtonDown (0))
					{
						animationNum = (float)ef_MegaWinNum;
						ef_MegaWinLabel.text = "c" + string.Format("{0:#,0}", (ef_MegaWinNum));
					}
				}
				else if (animationNum >= ef_MegaWinNum)
				{
					//配当表示
					ef_MegaWinLabel.text = "c" + string.Format("{0:#,0}", (ef_MegaWinNum));

					//総計が終わったら時間加算
					animationTime += Time.deltaTime;
					//カウントアップ効果音停止
					MainManager.instance.StopSound(MainManager.SoundType.SE_countup_ef);

					//時間経過かクリックしたら
					if (animationTime > 1 || Input.GetMouseButtonDown (0))
					{
						//演出終わり
						ef_MegaWin.SetTrigger("Effect Close");
						animationTime = 0.0f;
					}
				}
			}
			//演出が終わったら非アクティブ化
			else if (ef_MegaWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Close") && ef_MegaWinstate.normalizedTime >= 1)
			{
				animationNum = 0;
				ef_MegaWin.gameObject.SetActive(false);
				ef_MegaWinFlag = false;
			}
		}
		else if (ef_FreeSpinWinFlag)
		{
			//win効果音再生
			if (!ef_FreeSpinWin.gameObject.activeSelf)
				MainManager.instance.PlaySound(MainManager.SoundType.SE_win_ef);
			
			
			//win効果オブジェクトを有効化
			ef_FreeSpinWin.gameObject.SetActive(true);
			//win効果の状態を取得
			ef_FreeSpinWinstate = ef_FreeSpinWin.GetCurrentAnimatorStateInfo(0);
			
			//配当があるなら
			if (ef_FreeSpinWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Win"))
			{
				// With a zero or negative payout, this test is false on the first frame. The label
				// then shows the final value at once, and only the one-second hold runs.
				if (animationNum < ef_FreeSpinWinNum)
				{
					//配当カウントアップ
					animationNum += (float)ef_FreeSpinWinNum / 2 * Time.deltaTime;
					//カウントアップ効果音再生
					MainManager.instance.PlaySound(MainManager.SoundType.SE_countup_ef);
					// The count-up value is truncated toward zero with an int cast, so the label
					// never shows more than has been counted.
					ef_FreeSpinWinLabel.text = "c" + string.Format("{0:#,0}", (int)(animationNum));
					//クリックしたら表示を最後にする
					if (Input.GetMouseButtonDown (0))
					{
						animationNum = (float)ef_FreeSpinWinNum;
						ef_FreeSpinWinLabel.text = "c" + string.Format("{0:#,0}", (ef_FreeSpinWinNum));
					}

				}
				else if (animationNum >= ef_FreeSpinWinNum)
				{
					//配当表示
					ef_FreeSpinWinLabel.text = "c" + string.Format("{0:#,0}", (ef_FreeSpinWinNum));

					//総計が終わったら時間加算
					animationTime += Time.deltaTime;
					//カウントアップ効果音停止
					MainManager.instance.StopSound(MainManager.SoundType.SE_countup_ef);

					//時間経過かクリックしたら
					if (animationTime > 1 || Input.GetMouseButtonDown (0))
					{
						//演出終わり
						ef_FreeSpinWin.SetTrigger("Effect Close");
						animationTime = 0.0f;
					}
				}
			}
				//演出が終わったら非アクティブ化
			else if (ef_FreeSpinWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Close") && ef_FreeSpinWinstate.normalizedTime >= 1)
			{
				animationNum = 0;
				ef_FreeSpinWin.gameObject.SetActive(false);
				ef_FreeSpinWinFlag = false;
			}
		}
		else if (ef_BonusGameWinFlag)
		{
			//win効果音再生
			if (!ef_BonusGameWin.gameObject.activeSelf)
				MainManager.instance.PlaySound(MainManager.SoundType.SE_win_ef);
			
			
			//win効果オブジェクトを有効化
			ef_BonusGameWin.gameObject.SetActive(true);
			//win効果の状態を取得
			ef_BonusGameWinstate = ef_BonusGameWin.GetCurrentAnimatorStateInfo(0);
			
			//配当があるなら
			if (ef_BonusGameWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Win"))
			{
				if (animationNum < ef_BonusGameWinNum)
				{
					//配当カウントアップ
					animationNum += (float)ef_BonusGameWinNum / 2 * Time.deltaTime;
					//カウントアップ効果音再生
					MainManager.instance.PlaySound(MainManager.SoundType.SE_countup_ef);
					ef_BonusGameWinLabel.text = "c" + string.Format("{0:#,0}", (int)(animationNum));
					//クリックしたら表示を最後にする
					if (Input.GetMouseButtonDown (0))
					{
						animationNum = (float)ef_BonusGameWinNum;
						ef_BonusGameWinLabel.text = "c" + string.Format("{0:#,0}", (ef_BonusGameWinNum));
					}
				}
				else if (animationNum >= ef_BonusGameWinNum)
				{
					//配当表示
					ef_BonusGameWinLabel.text = "c" + string.Format("{0:#,0}", (ef_BonusGameWinNum));

					//総計が終わったら時間加算
					animationTime += Time.deltaTime;
					//カウントアップ効果音停止
					MainManager.instance.StopSound(MainManager.SoundType.SE_countup_ef);

					//時間経過かクリックしたら
					if (animationTime > 1 || Input.GetMouseButtonDown (0))
					{
						//演出終わり
						ef_BonusGameWin.SetTrigger("Effect Close");
						animationTime = 0.0f;
					}
				}
			}
				//演出が終わったら非アクティブ化
			else if (ef_BonusGameWinstate.nameHash == Animator.StringToHash("Base Layer.Effect Close") && ef_BonusGameWinstate.normalizedTime >= 1)
			{
				animationNum = 0;
				ef_BonusGameWin.gameObject.SetActive(false);
				ef_BonusGameWinFlag = false;
			}
		}
		else if (ef_BonusGamgeFlag)
		{
			//効果オブジェクトを有効化
			ef_BonusSpinGame.gameObject.SetActive(true);
			//効果の状態を取得
			ef_BonusSpinGamestate = ef_BonusSpinGame.GetCurrentAnimatorStateInfo(0);
			//演出が終わったら非アクティブ化
			if (ef_BonusSpinGamestate.normalizedTime >= 1)
			{
				// This popup plays no sound of its own. It ends when its animation completes once.
				ef_BonusSpinGame.gameObject.SetActive(false);
				ef_BonusGamgeFlag = false;
			}
		}
		else if (ef_FreeSpinFlag)
		{
			//効果音再生
			if (!ef_FreeSpin.gameObject.activeSelf)
				MainManager.instance.PlaySound(MainManager.SoundType.SE_bonus_ef);

			//効果オブジェクトを有効化
			ef_FreeSpin.gameObject.SetActive(true);
			//効果の状態を取得
			ef_FreeSpinstate = ef_FreeSpin.GetCurrentAnimatorStateInfo(0);
			//演出が終わったら非アクティブ化
			if (ef_FreeSpinstate.normalizedTime >= 1)
			{
				// The free-spin notice is low in the chain, so it shows only after all pending
				// payout popups have closed.
				ef_FreeSpin.gameObject.SetActive(false);
				ef_FreeSpinFlag = false;
			}
		}
		else if (bonusGameFlag)
		{
			// StartBonusGame on the controller must be called only once, so the first-time flag is
			// cleared right after the call.
			if (bonusGameFirstFlag)
			{
				//効果音再生
				MainManager.instance.PlaySound(MainManager.SoundType.SE_bonus_ef);

				//BonusGame開始
				bonusController.StartBonusGame(bet, EndBonusGame);

				//フラグをfalseに
				bonusGameFirstFlag = false;
			}
		}
		else if (effectPlayFlag)
		{
			effectPlayFlag = false;
			// Throws if no end action has been assigned. It fires only once per batch of effects,
			// because the flag is cleared first.
			effectEndAction();
		}

	}

	/// <summary>
	/// Ends the bonus game.
	/// </summary>
	public void EndBonusGame()
	{
		// This is the callback handed to bonusController. Clearing the flag lets Update reach the
		// end-action branch.
		bonusGameFlag = false;
	}
}
