/*
 * Runs a prize wheel. It builds the wheel's slices from a static table, spins the board,
 * decelerates it toward a pre-chosen angle, and credits the prize under the pointer. Start fills
 * roulette_list. TouchStart or TwitterSuccsess picks a wheel and calls CreateTarget, which turns
 * that wheel's entries into categoryList plus one RouletteTarget each, then drops them in with
 * FallTween. When every fall tween has ended, rouletteOkFlag enables the start button. CatStart
 * picks the stopping angle and sets rouletteFlag, and Update then spins, highlights and finally
 * calls EnterItem. The spin count and a first-time flag persist in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RouletteManager : MonoBehaviour
{
	// URL
	public const string AndroidURL = "http://appcf.net/UK/S/grehrihd";
	public const string iOSURL     = "";

	/*
	 * モロモロのフラグ
	 */

	/// <summary>
	/// 当選確率を全部均等にするか判定するフラグ
	/// </summary>
	public static bool DispPercentageEqualFlag = true;

	// ルーレットの情報一覧
	public static List<RouletteList> roulette_list = new List<RouletteList>();

	public static bool RouletteBonusFlag = false;

	private const string RouletteBonusCountKey = "RouletteBonusCountKey";

	// ルーレットを回した数
	public static int RouletteBonusCount
	{
		// 取得
		get{ return PlayerPrefs.GetInt( RouletteBonusCountKey, 0 ); }
		// 保存
		set{ PlayerPrefs.SetInt( RouletteBonusCountKey, value ); }
	}

	public const string RouletteTimerKey = "RouletteTimerKey";

	/// <summary>
	/// Seconds, not persisted here. While it is positive with one spin left, TouchStart refuses to
	/// spin and Update shows the time left.
	/// </summary>
	public static float RouletteTimer = 0f;

	public const string FirstRouletTimerKey = "FirstRouletTimerKey";

	/// <summary>
	/// Stored inverted: a missing key or 0 reads as true, and setting false writes 1.
	/// </summary>
	public static bool FirstRouletTimer
	{
		get{ return PlayerPrefs.GetInt( FirstRouletTimerKey, 0 ) == 0; }
		set{ PlayerPrefs.SetInt( FirstRouletTimerKey, value ? 0 : 1 ); }
	}

	/// <summary>
	/// Change3D flips this before applying it, so the first call switches to the 2D layout.
	/// </summary>
	private static bool board3DFlag = true;

	/// <summary>
	/// Set by UnityAdsResult and cleared by EnterItem after each prize. TouchStart builds a wheel
	/// only while it is set; otherwise it opens loginWindow.
	/// </summary>
	private static bool UnityAdsOK = false;

	[System.Serializable]
	public class RouletteList
	{
		/// <summary>
		/// One table row per slice. r_id picks the wheel, id the slice, weight the chance and e_vol
		/// the amount credited.
		/// </summary>
		public int id;
		public int r_id;
		public string name;
		public int weight;
		public int e_cat;
		public int e_id;
		public int e_vol;
	}

	[System.Serializable]
	public class Category
	{
		/// <summary>
		/// Per-slice data for the wheel being shown. percentage holds the raw weight copied from
		/// the table.
		/// </summary>
		public int id = 1;
		public int r_id = 1;
		public int itemId = 1;
		public int itemNum = 1;
		public float percentage;
	}

	public MessageWindow getItemWindow;
	public MessageWindow getItemWindowfirst;
	public UISprite getItemSprite;
	public UISprite getItemSpritefirst;
	public UILabel getItemNumLabel;
	public UILabel getItemNumLabelfirst;
	public BoxCollider startButtonCollider;
	public GameObject baloon;
	public UILabel baloonLabel;
	public List<Category> categoryList = new List<Category>();
	public List<RouletteTarget> targetList = new List<RouletteTarget>();
	public RouletteTarget targetBase;
	public UISprite finger;
	public float rotSpeed = 20.0f;
	public float rotSpeedBuff = 20.0f;
	public float minusSpeed = -0.1f;
	/// <summary>
	/// Frames the slowdown lasts. The rouletteFlag setter sets minusSpeed to -rotSpeed / rotFrame,
	/// for example -20 / 300 ≈ -0.067 degrees per frame, so the board stops after about 300 frames.
	/// </summary>
	public float rotFrame = 300.0f;
	public GameObject board;
	public GameObject lastObj;
	public static string RoulettePrize;
	public int targetNo;
	public int prizeNo;
	public float randomPercentage;
	/// <summary>
	/// Total degrees to turn before slowing down. rotTotal accumulates the rotation applied so far.
	/// </summary>
	public float rotPrizeZ;
	public float rotTotal;
	public bool minusStart;
	public float fingerTime = 0.2f;
	public float fingerMove = 25;
	public float fingerRotZ;
	public float timeMin = 0.05f;
	public float moveMin = 10.0f;
	public bool RouletteFlag;
	public float distance = 65;
	public GameObject FirstRouletTimeobj;

	private Vector3 board3DRot = new Vector3(66.0f, 0, 0);

	private Vector3 cat3DPos = new Vector3(0, -62.0f, -1000);
	private Vector3 cat2DPos = new Vector3(0, -145.0f, -1000);
	private Vector3 finger3DPos = new Vector3(-6.0f, 60f, 0);
	private Vector3 finger2DPos = new Vector3(-6.0f, 220f, 0);
	private Vector3 baloon3DPos = new Vector3(0, -155.0f, 0);
	private Vector3 baloon2DPos = new Vector3(0, -250.0f, 0);

	/// <summary>
	/// Setting true re-derives the deceleration from the current rotSpeed, so rotSpeed must be set
	/// first, as CatStart does.
	/// </summary>
	public bool rouletteFlag
	{
		get { return RouletteFlag; }
		set
		{
			RouletteFlag = value;

			if (value)
			{
				minusSpeed = -rotSpeed / rotFrame;
				rotSpeedBuff = rotSpeed;
			}
		}
	}
		
	/// <summary>
	/// Set once every fall tween has ended and cleared when the wheel stops. It gates the balloon
	/// and the start button.
	/// </summary>
	public bool rouletteOkFlag;

	public bool createFlag;

	private Vector3 pos;
	private Vector3 rot;
	/// <summary>
	/// Number of FallTween animations still running.
	/// </summary>
	private int fallCount;
	public GameObject activeFalseObject;
	public GameObject fillterPanelObject;

	public GameObject rouletteButtonObject;
	public UISprite rouletteButtonSprite;
	public UILabel rouletteButtonLabel;

	public MessageWindow loginWindow;

	public MessageWindow FirstRouletTimerWindow;

	/// <summary>
	/// Fills the same 18 entries for each of wheels 1 to 4, each with weight 1 and a prize of
	/// 1000 × its id, so 1000 up to 18000.
	/// </summary>
	void Start()
	{
		roulette_list.Clear();
		for (int i = 0; i < 18 * 4; i++) 
		{
			RouletteList rouletteInfo = new RouletteList();

			// For example, i = 20 gives id 3, r_id 2 and e_vol 3000.
			rouletteInfo.id = i % 18 + 1;
			rouletteInfo.r_id = i / 18 + 1;
			rouletteInfo.weight = 1;
			rouletteInfo.e_vol = 1000 * (i % 18 + 1);

			roulette_list.Add (rouletteInfo);
		}
	}

	void Update()
	{
		baloon.SetActive(!rouletteFlag && rouletteOkFlag);
		// The button shows only while at least one spin remains.
		rouletteButtonObject.SetActive (RouletteBonusCount > 0);

		if (startButtonCollider != null)
		{
			startButtonCollider.enabled = !rouletteFlag && rouletteOkFlag;
		}

		baloonLabel.text = LocalizationCustom.Get("tx25", LocalizationCustom.LocalizeType.Normal);

		FirstRouletTimeobj.SetActive (false);

		if (RouletteBonusCount > 1)
		{
			rouletteButtonSprite.spriteName = "roulette_icon";
			rouletteButtonLabel.text = LocalizationCustom.Get("tx25", LocalizationCustom.LocalizeType.Normal) + RouletteBonusCount + 
				LocalizationCustom.Get("tx25", LocalizationCustom.LocalizeType.Normal);
		} 
		else if (RouletteBonusCount == 1)
		{
			rouletteButtonSprite.spriteName = "roulette_icon_2";

			if (RouletteTimer > 0f) 
			{
				FirstRouletTimeobj.SetActive (FirstRouletTimer);
				rouletteButtonSprite.color = Color.gray;
				// Formats seconds as h:mm:ss. For example, 3725 gives 1:02:05.
				rouletteButtonLabel.text = string.Format ("{0:0}:{1:00}:{2:00}", (int)(RouletteTimer / 60 / 60) % 60
					, (int)(RouletteTimer / 60) % 60, (int)RouletteTimer % 60);
			}
			else 
			{
				rouletteButtonSprite.color = Color.white;
				rouletteButtonLabel.text = LocalizationCustom.Get ("tx25", LocalizationCustom.LocalizeType.Normal);
			}
		}

		loginWindow.text = LocalizationCustom.Get("tx25", LocalizationCustom.LocalizeType.Normal);

		// Everything below runs only while spinning.
		if (!rouletteFlag)
		{
			return;
		}

		// Each frame turns the board rotSpeed degrees about -z, and rotTotal adds the same amount.
		board.transform.localEulerAngles += Vector3.back * rotSpeed;

		rotTotal += rotSpeed;

		// Zの値の小数点以下一桁を切り捨てる
		double rotate = ToRoundDown(board.transform.localEulerAngles.z, 1);
		// 0になったとき
		if (rotate == 0)
		{
			rotate = 360;
		}

		float percentageMin = 0.0f;
		float percentageMax = 0.0f;
		// 現在の位置の割合
		double nowPercentage = (1 - (rotate / 360));

		var itemPercentage = GetEqualPercentage(1.0f);

		// ターゲット確認
		int old = targetNo;
		// Rebuilds the same cumulative slice bounds as CreateTarget, with the last bound forced to
		// 1. The slice containing nowPercentage is enlarged 1.5 times. Bounds are inclusive, so on
		// a boundary the later slice wins.
		for (int i = 0, max = categoryList.Count; i < max; i++)
		{
			if (categoryList[i] == null) { continue; }

			percentageMin = percentageMax;

			if (DispPercentageEqualFlag)
			{
				percentageMax += itemPercentage;
			}
			else
			{
				percentageMax += categoryList[i].percentage / 100.0f;
			}

			if (i == max - 1)
			{
				percentageMax = 1.0f;
			}

			if (nowPercentage >= percentageMin &&
				nowPercentage <= percentageMax)
			{
				targetList[i].itemObject.transform.localScale = targetBase.itemObject.transform.localScale * 1.5f;
				targetNo = i;
			}
			else
			{
				targetList[i].itemObject.transform.localScale = targetBase.itemObject.transform.localScale;
			}
		}


		// On the first frame past rotPrizeZ, the board turns rotSpeed minus the overshoot. For
		// example, with speed 20, rotTotal 1010 and rotPrizeZ 1000, it turns 10 more degrees.
		// After that, speed drops by minusSpeed every frame.
		if (rotTotal >= rotPrizeZ)
		{
			if (!minusStart)
			{
				minusStart = true;
				board.transform.localEulerAngles += Vector3.back * (rotSpeed - (rotTotal - rotPrizeZ));
			}
			rotSpeed += minusSpeed;
		}

		// When the speed reaches zero, the board is set to the truncated angle and EnterItem
		// credits the slice at targetNo.
		if (rotSpeed <= 0)
		{
			rouletteFlag = false;
			rouletteOkFlag = false;
			rot = board.transform.localEulerAngles;
			rot.z = (float)rotate;
			board.transform.localEulerAngles = rot;
			EnterItem();
		}

		/* 指をくいっと曲げる
		 * */
		if (targetNo != old)
		{
			float clamp = (rotSpeed < 1.0f) ? 1.0f : rotSpeed;

			float fingerTimeBuff = fingerTime / clamp;
			float fingerMoveBuff  = fingerMove / clamp;
			if (fingerTimeBuff < timeMin) { fingerTimeBuff = timeMin; }
			if (fingerMoveBuff < moveMin) { fingerMoveBuff = moveMin; }

			iTween.RotateTo(finger.gameObject,
				iTween.Hash("z", fingerRotZ + fingerMoveBuff, "islocal", true,
					"time", fingerTimeBuff, "easetype", iTween.EaseType.easeOutBack,
					"oncompletetarget", this.gameObject, "oncomplete", "ReturnFinger"));
		}
	}

	/// <summary>
	/// 均等表示の時の比率取得
	/// </summary>
	/// <returns>The equal percentage.</returns>
	/// <param name="defaultValue">Default value.</param>
	private float GetEqualPercentage(float defaultValue)
	{
		// For example, 1.0 over 18 slices gives about 0.0556, and 100 gives about 5.56. The
		// default comes back unchanged when the flag is off or the list is empty.
		float itemPercentage = defaultValue;

		if (DispPercentageEqualFlag && categoryList != null && categoryList.Count > 0)
		{
			itemPercentage /= categoryList.Count;
		}

		return itemPercentage;
	}

	/*
	 * ターゲット移動時の指くいっと戻り
	 * */
	private void ReturnFinger()
	{
		// iTween calls this after each flick. It eases the pointer back to fingerRotZ, which
		// CreateTarget recorded.
		float clamp = (rotSpeed < 1.0f) ? 1.0f : rotSpeed;

		float fingerTimeBuff = fingerTime / clamp;
		if (fingerTimeBuff < timeMin)
		{
			fingerTimeBuff = timeMin;
		}

		iTween.RotateTo (finger.gameObject,
			iTween.Hash ("z", fingerRotZ, "islocal", true,
				"time", fingerTimeBuff, "easetype", iTween.EaseType.easeOutBack));
	}

	void OnValidate()
	{
		// Reassigning true re-runs the setter in the editor, so deceleration follows edited
		// values.
		if (rouletteFlag && rotSpeed > 0)
		{
			rouletteFlag = true;
		}
	}



	/// <summary>
	/// 景品をもらう
	/// </summary>
	private void GetItem(bool sceneLoadFlag)
	{
		// Credits the amount of the slice left under the pointer.
		int itemNum = categoryList[targetNo].itemNum;
		SaveData.instance.data.credit += itemNum;
		Header.GetCoin();
	}

	/// <summary>
	/// 切捨のメソッド
	/// </summary>
	/// <returns>切捨後の値</returns>
	/// <param name="dValue">切捨する値</param>
	/// <param name="iDigits">小数点以下の桁数</param>
	public static double ToRoundDown(double dValue, int iDigits)
	{
		// Truncates toward zero. For example, 123.456 becomes 123.4 and -1.25 becomes -1.2.
		double dCoef = System.Math.Pow(10, iDigits);

		return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
			System.Math.Ceiling(dValue * dCoef) / dCoef;
	}

	void EndAnime()
	{
		// Flattens the panel's y scale, then EndFinish hides it and the filter.
		iTween.ScaleTo(activeFalseObject, iTween.Hash("y", 0, "islocal", true,
															"time", 0.5f, "easetype", iTween.EaseType.easeInBack,
															"oncompletetarget", this.gameObject, "oncomplete", "EndFinish"));
	}

	void EndFinish()
	{
		activeFalseObject.SetActive(false);
		fillterPanelObject.SetActive(false);
	}


	/// <summary>
	/// ターゲットの作成
	/// </summary>
	/// <param name="rouletteNum">ルーレットID</param>
	public void CreateTarget(int rouletteNum)
	{
		// The wheel is built only while createFlag is false, which EnterItem and TwitterSuccsess
		// restore. Otherwise only the fall-in animation replays.
		if (createFlag == false)
		{
			// 生成された
			createFlag = true;

			RouletteTarget item = null;

			// アクティブを付ける
			targetBase.gameObject.SetActive(true);

			fallCount = 0;
			fingerRotZ = finger.transform.localEulerAngles.z;

			// 初期化
			for (int i = 0; i < targetList.Count; i++)
			{
				// Removes the previous wheel's slices before building new ones.
				Destroy(targetList[i].gameObject);
			}
			targetList.Clear();

			// ランダムパラメーター
			if (roulette_list != null && roulette_list.Count > 0)
			{
				categoryList.Clear();

				Category category = null;
				for (int i = 0, max = roulette_list.Count; i < max; i++)
				{
					if (roulette_list[i] == null) { continue; }
					// Keeps only the rows of the requested wheel. A number that matches nothing
					// leaves categoryList empty.
					if (rouletteNum != roulette_list[i].r_id) { continue; }

					category = new Category();
					category.id = roulette_list[i].id;
					category.r_id = roulette_list[i].r_id;
					category.itemId = roulette_list[i].e_id;
					category.itemNum = roulette_list[i].e_vol;
					category.percentage = roulette_list[i].weight;

					categoryList.Add(category);
				}
			}

			// ターゲットの作成
			float fillAmountMin = 0.0f;
			float fillAmountMax = 0.0f;

			float espItemPercentage = GetEqualPercentage(1.0f);

			double rate = 0;

			// Each frame fills from 0 to its cumulative upper edge, and later slices get lower
			// depth so they sit beneath earlier ones. As a result, only the band from
			// fillAmountMin to fillAmountMax of each slice stays visible.
			for (int i = 0, max = categoryList.Count; i < max; i++)
			{
				if (categoryList[i] == null) { continue; }

				item = Instantiate(targetBase);
				item.transform.parent = targetBase.transform.parent;
				item.transform.localPosition = targetBase.transform.localPosition;
				item.transform.localScale = targetBase.transform.localScale;
				item.transform.localEulerAngles = targetBase.transform.localEulerAngles;


				fillAmountMin = fillAmountMax;

				if (DispPercentageEqualFlag)
				{
					fillAmountMax += espItemPercentage;
				}
				else
				{
					fillAmountMax += categoryList[i].percentage / 100.0f;
				}

				if (i == max - 1)
				{
					// 100％になるように調整
					fillAmountMax = 1.0f;
				}

				// 描画の深さを指定
				item.frameSprite.depth = targetBase.frameSprite.depth - i - 1;
				// 割合を赤から入力
				item.frameSprite.fillAmount = fillAmountMax;

				if (i % 2 == 1)
				{
					item.frameSprite.color = new Color(188.0f / 255.0f, 244.0f / 255.0f, 1.0f);
				}

				item.itemNum.text = "x" + categoryList[i].itemNum;

				// Places the icon at the slice's middle angle plus 90 degrees. For example, with
				// 18 equal slices the first middle is 10 degrees, so 100 degrees gives roughly
				// (-11.3, 64.0) at distance 65.
				rate = System.Math.PI * (360.0f * (fillAmountMin + ((fillAmountMax - fillAmountMin) / 2.0f)) + 90.0f) / 180.0;
				pos.x = (float)System.Math.Cos(rate) * distance;
				pos.y = (float)System.Math.Sin(rate) * distance;
				pos.z = 0;

				// 移動
				item.itemObject.gameObject.transform.localPosition = pos;

				item.gameObject.SetActive(true);

				targetList.Add(item);
			}
			// アクティブをはずす
			targetBase.gameObject.SetActive(false);
		}

		for (int i = 0, max = targetList.Count; i < max; i++)
		{
			if (targetList[i] == null) { continue; }
			// Icons and labels fall with a delay that grows 0.1 s per slice.
			FallTween(targetList[i].itemSprite.gameObject, (i + 1) * FallDelay, iTween.EaseType.easeOutBounce);
			FallTween(targetList[i].itemNum.gameObject, (i + 1) * FallDelay, iTween.EaseType.easeOutBounce);
		}
			
		FallTween(this.board.gameObject, 0.0f, iTween.EaseType.easeOutBack);
		FallTween(finger.gameObject, 0.0f, iTween.EaseType.easeOutBack);

		for (int i = 0, max = targetList.Count; i < max; i++)
		{
			if (targetList[i] == null) { continue; }
			targetList[i].itemObject.transform.localScale = targetBase.itemObject.transform.localScale;
		}
	}

	/*
	 * 落下モジュール
	 */
	private const float FallTime = 2.0f;
	private const float FallTop = 400.0f;
	private const float FallDelay = 0.1f;
	/// <summary>
	/// Moves the target up to y 400 and drops it back to its current y over 2 s. fallCount tracks
	/// how many drops are still running.
	/// </summary>
	private void FallTween(GameObject target, float delay, iTween.EaseType easeType)
	{
		fallCount++;
		var toY = target.transform.localPosition.y;

		//スタート位置設定
		pos = target.transform.localPosition;
		pos.y = FallTop;
		target.transform.localPosition = pos;

		iTween.MoveTo(target, iTween.Hash("y", toY, "islocal", true,
			"time", FallTime, "delay", delay,
			"easetype", easeType,
			"oncompletetarget", this.gameObject, "oncomplete", "FallTweenEnd"));
	}

	private void FallTweenEnd() 
	{
		// When the last drop lands, spinning is allowed.
		fallCount--;
		if (fallCount <= 0) 
		{
			rouletteOkFlag = true;
		}
	}

	private void CatStart()
	{
		// Speed is reset before rouletteFlag so the setter derives deceleration from 20.
		rotSpeed = 20.0f;
		rouletteFlag = true;
		RouletteBonusCount--;

		// 当選確率
		randomPercentage = UnityEngine.Random.value * categoryList.Sum(c => c.percentage);
		
		float percentageMax = 0.0f;
		var itemPercentage = GetEqualPercentage(100.0f);
		for (int i = 0, max = categoryList.Count; i < max; i++)
		{
			if (categoryList[i] == null) { continue; }

			percentageMax += categoryList[i].percentage;

			if (i == max - 1)
			{
				percentageMax = 100.0f;
			}

			// randomPercentage is within the weights' total and is checked against their running sums;
			// with the equal flag on, a random angle inside the chosen slice is used.
			if (randomPercentage < percentageMax)
			{
				if (DispPercentageEqualFlag)
				{
					// For example, with 18 equal slices and i = 4, the angle falls between about
					// 22.2% and 27.8% of a turn, which is 80 to 100 degrees.
					rotPrizeZ = ((i * itemPercentage + (UnityEngine.Random.value * itemPercentage)) * 3.6f);
				}
				else
				{
					rotPrizeZ = randomPercentage * 3.6f;
				}

				prizeNo = i;
				break;
			}
		}

		// Adds a fixed 230 degrees plus the board's current angle to the slice angle.
		rotPrizeZ += (230.0f + board.transform.localEulerAngles.z);
		rotTotal = 0;
		minusStart = false;
	}

	private void Change3D() 
	{
		board3DFlag = !board3DFlag;

		if (board3DFlag)
		{
			board.transform.eulerAngles = board3DRot;
			finger.transform.localPosition = finger3DPos;
			baloon.transform.localPosition = baloon3DPos;
		}
		else
		{
			board.transform.eulerAngles = Vector3.zero;
			finger.transform.localPosition = finger2DPos;
			baloon.transform.localPosition = baloon2DPos;
		}
	}

	private void TouchStart()
	{
		// まだタイマー待ち
		if (RouletteBonusCount == 1 && RouletteTimer > 0) 
		{
			FirstRouletTimerWindow.Open ();
			FirstRouletTimer = false;
			return;
		}

		if (UnityAdsOK) 
		{
			activeFalseObject.SetActive(true);
			activeFalseObject.transform.localScale = Vector3.one;
			fillterPanelObject.SetActive(true);

			board.transform.eulerAngles = Vector3.zero;
			lastObj.SetActive(false);

			int rouletteNum = 0;

			// Spins left map to wheels: 4 to 1, 3 to 2, 2 to 3, and 1 to 4, the last also showing
			// lastObj. Any other count leaves 0.
			switch(RouletteBonusCount)
			{
			case 1:
				lastObj.SetActive(true);
				rouletteNum = 4;
				break;
			case 2:
				rouletteNum = 3;
				break;
			case 3:
				rouletteNum = 2;
				break;
			case 4:
				rouletteNum = 1;
				break;
			}

			if (roulette_list != null && roulette_list.Count <= 0) 
			{
			}

			CreateTarget (rouletteNum);
		}
		else
		{
			loginWindow.openFlag = true;
		}
	}

	/*
	 * 動画広告表示結果
	 * */
	private void UnityAdsResult()
	{
		// Marks the ad as watched, retries the start, and closes the prompt.
		UnityAdsOK = true;
		TouchStart ();
		loginWindow.openFlag = false;
	}

	private void TwitterSuccsess()
	{
		activeFalseObject.SetActive(true);
		activeFalseObject.transform.localScale = Vector3.one;
		fillterPanelObject.SetActive(true);

		board.transform.eulerAngles = Vector3.zero;
		// Forces a rebuild, always with wheel 2.
		createFlag = false;

		// 開いてるアウィンドウを閉じる
		getItemWindowfirst.Close ();

		CreateTarget (2);
	}

	private void EnterItem()
	{
		getItemNumLabel.text = "x" + categoryList[targetNo].itemNum;
		getItemWindow.openFlag = true;
		GetItem(false);
		// Each further spin needs UnityAdsOK set again, and the next start rebuilds the wheel.
		UnityAdsOK = false;
		createFlag = false;
	}
}
