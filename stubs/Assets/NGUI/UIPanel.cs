// Stand-in for the NGUI asset's panel, button, input field, scale tween, AnimatedAlpha and NGUITools:
// the members the game uses, holding state (no rendering, no input of their own: the host sends
// "OnClick" to a tapped object).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] private float mAlpha = 1f;

	/// <summary>Alpha of everything the panel draws, 0 to 1.</summary>
	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

public class UIButton : MonoBehaviour
{
	/// <summary>The object whose sprite shows the button's state; this object when unset.</summary>
	public GameObject tweenTarget;

	[SerializeField] private string mNormalSprite;

	private void Awake()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
	}

	/// <summary>The sprite shown in the normal state; setting it also shows it on the target.</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sp = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
			if (sp != null) sp.spriteName = value;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;

	[SerializeField] private string mDefaultText = "";

	/// <summary>The hint shown in the (empty) field's label.</summary>
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value;
			if (label != null) label.text = value;
		}
	}
}

/// <summary>Scales its object from `from` to `to` over `duration` seconds once played; when done it
/// sends `callWhenFinished` to `eventReceiver` (when both are set).</summary>
public class TweenScale : MonoBehaviour
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private float factor;
	private bool playing;

	public void ResetToBeginning()
	{
		factor = 0f;
		transform.localScale = from;
	}

	public void PlayForward()
	{
		playing = true;
		enabled = true;
	}

	private void Update()
	{
		if (!playing) return;
		factor = duration > 0f ? factor + Time.deltaTime / duration : 1f;
		if (factor > 1f) factor = 1f;
		transform.localScale = new Vector3(from.x + (to.x - from.x) * factor, from.y + (to.y - from.y) * factor,
			from.z + (to.z - from.z) * factor);
		if (factor < 1f) return;
		playing = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, null, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Puts its `alpha` (animated by an Animator) on the widget or panel of its object every frame.</summary>
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	private void Update()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.alpha = alpha;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.alpha = alpha;
	}
}

public static class NGUITools
{
	/// <summary>The first T on the object or on one of its parents, else null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}
