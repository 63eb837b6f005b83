/*
 * Shows and hides a UI window with an iTween scale or slide animation, then runs callbacks.
 * Setting openFlag (or calling Open or Close) records the requested state and captures the
 * window's rest scale and position on the first change. It then hides the companion objects and
 * starts the tween for the chosen type. iTween later calls OpenTweenComplete or CloseTweenComplete
 * by name on this object; these clear the effect filter, invoke the registered CallMethod lists,
 * show or hide the companion objects, and either arm the auto-close timer or deactivate the
 * window. Update counts that timer down and calls Close when it runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cross;

public class MessageWindow : MonoBehaviour
{
	public void Start()
	{
	}
	/// <summary>
	/// Picks the animation used by openFlag. None, and any value without its own case, skips the
	/// tween and runs the completion handler at once.
	/// </summary>
	public enum TweenType
	{
		None,
		Scale,
		Slide_Right,
		Slide_Up,
		Slide_Left,
		Slide_Down,
		OpenY
	}

	// 画面外の座標
	private const float OutScreenX = 480.0f;
	/// <summary>
	/// Slide types add these offsets to the rest position or subtract them from it. For example,
	/// Slide_Right opens from defaultPosition.x + 480 and closes toward that same point.
	/// </summary>
	private const float OutScreenY = 800.0f;

	/// <summary>
	/// The object that is animated and toggled. If it is left empty, openFlag and
	/// GetWindowActiveInHierarchy fall back to this component's own GameObject.
	/// </summary>
	public GameObject window;

	/// <summary>
	/// タイトル
	/// </summary>
	public UILabel titleLabel;
	public string titleJp;
	public string titleEn;

	/// <summary>
	/// メッセージ
	/// </summary>
	public UILabel textMesh;

	/// <summary>
	/// 透過フィルター
	/// </summary>
	public GameObject fillter;
	/// <summary>
	/// 修正後の透過フィルター
	/// </summary>
	public GameObject endMyFillter;

	/// <summary>
	/// ポップアップ演出のタイプ
	/// </summary>
	/// 
	public TweenType openTweenType;
	/// <summary>
	/// Chosen separately from openTweenType, so a window can open by scaling and close by sliding.
	/// </summary>
	public TweenType closeTweenType;

	/// <summary>
	/// アニメーション完了時に呼ぶメソッドのリスト
	/// </summary>
	public List<CallMethod> openFinishMethodList = new List<CallMethod>();
	/// <summary>
	/// Each list is run in order after its tween ends. Null entries are skipped.
	/// </summary>
	public List<CallMethod> closeFinishMethodList = new List<CallMethod>();
	/// <summary>
	/// 同時に出たり消えたりするオブジェクトのリスト
	/// </summary>
	public List<GameObject> tweenInvisibleObjects;

	/// <summary>
	/// ポップアップアニメーション時間
	/// </summary>
	public float tweenTime = 0.5f;

	/// <summary>
	///  起動時のスケール
	/// </summary>
	private Vector3 defaultScale;
	/// <summary>
	/// Captured once, at the first real state change. They are the rest pose that every later tween
	/// starts from or returns to, and CloseTweenComplete restores them.
	/// </summary>
	private Vector3 defaultPosition;
	/// <summary>
	/// The last requested state. It can differ from window.activeSelf because the window is
	/// deactivated only after the close tween finishes.
	/// </summary>
	private bool openFlagValue;

	/// <summary>
	/// Stays true until the first state change records the rest pose.
	/// </summary>
	private bool first = true;

	private Vector3 pos;

	/// <summary>
	/// 自動的に閉じるまでの時間
	/// </summary>
	public float autoCloseTime = 0.0f;

	/// <summary>
	/// 自動的に閉じるまでのタイマー
	/// </summary>
	private float autoCloseTimer = 0.0f;

	// Update is called once per frame
	void Update()
	{
		UpdateAutoClose();

		if (titleLabel != null && !string.IsNullOrEmpty(titleJp) && !string.IsNullOrEmpty(titleEn))
		{
		}
	}

	/// <summary>
	/// Reads and writes textMesh directly, so textMesh must be assigned.
	/// </summary>
	public string text
	{
		set
		{
			textMesh.text = value;
		}
		get
		{
			return textMesh.text;
		}
	}

	/// <summary>
	/// Setting this does nothing when no filter is assigned. Otherwise it toggles the filter only
	/// when the state actually changes.
	/// </summary>
	public bool fillterFlag
	{
		set
		{
			if (fillter == null)
			{
				return;
			}

			if (fillter.gameObject.activeSelf != value)
			{
				fillter.gameObject.SetActive(value);
			}
		}
		get { return fillter.gameObject.activeSelf; }
	}


	/// <summary>
	/// ウィンドウが表示されているかのフラグ
	/// </summary>
	public bool GetWindowActiveInHierarchy()
	{
		// Same fallback as openFlag, so this query works before any window is assigned.
		if (window == null)
		{
			window = this.gameObject;
		}

		return window.activeInHierarchy;
	}

	/// <summary>
	/// ウィンドウが表示されているかのフラグ
	/// </summary>
	public bool openFlag
	{
		set
		{
			if (window == null)
			{
				window = this.gameObject;
			}

			openFlagValue = value;

			// A no-op when the window is already in the requested state, though openFlagValue has
			// still been updated.
			if (window.activeSelf == value) { return; }

			// 演出用透過パネルをON
			if (endMyFillter != null)
			{
				// Stays on for the whole animation. Whichever completion handler runs turns it
				// off.
				endMyFillter.gameObject.SetActive(true);
			}

			// While a tween is still on the window, the request stops here, after the filter is
			// switched on. The recorded flag changes, but no new animation starts.
			if (window.GetComponent<iTween>() != null) { return; }

			Hashtable hash = new Hashtable();

			// Runs before any tween moves the window, so the transform at the first change becomes
			// the rest pose.
			if (first)
			{
				first = false;
				defaultScale = window.transform.localScale;
				defaultPosition = window.transform.localPosition;
			}

			// Companion objects stay hidden while the window moves. OpenTweenComplete shows them
			// again.
			for (int i = 0; i < tweenInvisibleObjects.Count; ++i)
			{
				if (tweenInvisibleObjects[i] == null) { continue; }

				tweenInvisibleObjects[i].gameObject.SetActive(false);
			}

			if (value == true)
			{
				switch (openTweenType)
				{
				case TweenType.Scale:
					// Grows from 0.1 to the rest scale with an overshooting ease.
					window.gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
					hash.Add("scale", defaultScale);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeOutBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "OpenTweenComplete");
					iTween.ScaleTo(window, hash);
					break;
				case TweenType.Slide_Right:
					// The window starts one offset to the right and eases back. For example, a
					// rest x of 0 starts at 480 and moves to 0.
					pos = defaultPosition; pos.x += OutScreenX;
					window.gameObject.transform.localPosition = pos;
					hash.Add("x", defaultPosition.x);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeOutBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "OpenTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.Slide_Left:
					pos = defaultPosition; pos.x -= OutScreenX;
					window.gameObject.transform.localPosition = pos;
					hash.Add("x", defaultPosition.x);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeOutBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "OpenTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.Slide_Up:
					pos = defaultPosition; pos.y += OutScreenY;
					window.gameObject.transform.localPosition = pos;
					hash.Add("y", defaultPosition.y);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeOutBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "OpenTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.Slide_Down:
					pos = defaultPosition; pos.y -= OutScreenY;
					window.gameObject.transform.localPosition = pos;
					hash.Add("y", defaultPosition.y);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeOutBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "OpenTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.OpenY:
					// Starts flattened to a tiny, non-zero height and stretches y scale to exactly
					// 1.0.
					window.gameObject.transform.localScale = new Vector3(1.0f, 0.00001f, 1.0f);
					hash.Add("y", 1.0f);
					hash.Add("time", tweenTime);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.linear);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "OpenTweenComplete");
					iTween.ScaleTo(window, hash);
					break;
				default:
					// Completes synchronously, before the window is activated further down.
					OpenTweenComplete();
					break;
				}
			}
			else
			{
				switch (closeTweenType)
				{
				case TweenType.Scale:
					// Every close starts from the rest pose and moves away from it, the reverse of
					// the matching open.
					window.gameObject.transform.localScale = defaultScale;
					hash.Add("scale", new Vector3(0.1f, 0.1f, 0.1f));
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeInBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "CloseTweenComplete");
					iTween.ScaleTo(window, hash);
					break;
				case TweenType.Slide_Right:
					window.gameObject.transform.localPosition = defaultPosition;
					hash.Add("x", defaultPosition.x + OutScreenX);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeInBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "CloseTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.Slide_Left:
					window.gameObject.transform.localPosition = defaultPosition;
					hash.Add("x", defaultPosition.x - OutScreenX);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeInBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "CloseTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.Slide_Up:
					window.gameObject.transform.localPosition = defaultPosition;
					hash.Add("y", defaultPosition.y + OutScreenY);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeInBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "CloseTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.Slide_Down:
					window.gameObject.transform.localPosition = defaultPosition;
					hash.Add("y", defaultPosition.y - OutScreenY);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.easeInBack);
					hash.Add("time", tweenTime);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "CloseTweenComplete");
					iTween.MoveTo(window, hash);
					break;
				case TweenType.OpenY:
					hash.Add("y", 0.00001f);
					hash.Add("time", tweenTime);
					hash.Add("islocal", true);
					hash.Add("easetype", iTween.EaseType.linear);
					hash.Add("oncompletetarget", this.gameObject);
					hash.Add("oncomplete", "CloseTweenComplete");
					iTween.ScaleTo(window, hash);
					break;
				default:
					// With no close animation, this deactivates the window immediately.
					CloseTweenComplete();
					break;
				}
			}



			// Activation comes after the tween is set up, so the window first appears in its start
			// pose. On close, the window stays active until CloseTweenComplete runs.
			if (value == true)
			{
				if (window.activeSelf != true)
				{
					window.SetActive(true);
				}

				fillterFlag = true;
			}
		}
		get
		{
			// When no window was assigned, the flag is seeded from the fallback object's current
			// active state.
			if (window == null)
			{
				window = this.gameObject;
				openFlagValue = window.activeSelf;
			}

			return openFlagValue;
		}
	}

	/// <summary>
	/// Reached through iTween's oncomplete by name, or called directly for None.
	/// </summary>
	void OpenTweenComplete()
	{
		if (endMyFillter != null)
		{
			endMyFillter.SetActive(false);
		}

		for (int i = 0; i < openFinishMethodList.Count; ++i)
		{
			if (openFinishMethodList[i] == null) { continue; }
			openFinishMethodList[i].Call();
		}

		for (int i = 0; i < tweenInvisibleObjects.Count; ++i)
		{
			if (tweenInvisibleObjects[i] == null) { continue; }

			tweenInvisibleObjects[i].gameObject.SetActive(true);
		}

		// Starts the countdown. A zero autoCloseTime leaves the timer at 0, so UpdateAutoClose
		// does nothing.
		autoCloseTimer = autoCloseTime;
	}

	/// <summary>
	/// Called by iTween by name; the window is deactivated only here, after the close animation, and
	/// put back in its rest pose.
	/// </summary>
	void CloseTweenComplete()
	{
		fillterFlag = false;

		if (endMyFillter != null)
		{
			endMyFillter.SetActive(false);
		}

		for (int i = 0; i < closeFinishMethodList.Count; ++i)
		{
			if (closeFinishMethodList[i] == null) { continue; }
			closeFinishMethodList[i].Call();
		}

		for (int i = 0; i < tweenInvisibleObjects.Count; ++i)
		{
			if (tweenInvisibleObjects[i] == null) { continue; }

			tweenInvisibleObjects[i].gameObject.SetActive(false);
		}

		window.SetActive(false);
		// Back to the rest pose, so an open of another type does not start where this close ended.
		window.transform.localPosition = defaultPosition;
		window.transform.localScale = defaultScale;
	}

	public void Open()
	{
		// Both wrappers go through the openFlag setter, with all of its guards.
		openFlag = true;
    }

	public void Close()
	{
		openFlag = false;
	}

	/// <summary>
	/// 自動的に閉じるまでの時間を更新
	/// </summary>
	void UpdateAutoClose()
	{
		// Counts down only while the timer is positive. For example, with autoCloseTime 3, Close
		// is called once about 3 seconds of frame time have passed after the open finished.
		if (autoCloseTimer > 0.0f)
		{
			autoCloseTimer -= Time.deltaTime;
			if (autoCloseTimer < 0.0f)
			{
				autoCloseTimer = 0.0f;
				Close();
			}
		}
	}
}
