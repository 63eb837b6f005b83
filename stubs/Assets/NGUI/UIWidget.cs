// Stand-in for the NGUI asset's widgets (UIWidget, UILabel, UISprite) and the assets they point at
// (UIAtlas, UIFont): they only hold their state; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] private Color mColor = Color.white;
	[SerializeField] private Pivot mPivot = Pivot.Center;
	[SerializeField] private int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>The colour's alpha, as in NGUI.</summary>
	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>Snaps the widget to whole pixels (there is no art to take a native size from).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((float)System.Math.Round(p.x), (float)System.Math.Round(p.y), p.z);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";
	[SerializeField] private Font mTrueTypeFont;
	[SerializeField] private UIFont mFont;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; } }
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }

	/// <summary>Rebuilds the label's geometry after a change of font or pivot: nothing to rebuild here.</summary>
	public void Reflesh()
	{
	}
}

public class UISprite : UIWidget
{
	[SerializeField] private string mSpriteName = "";
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private float mFillAmount = 1f;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}

/// <summary>A sprite sheet; sprites are picked from it by name.</summary>
public class UIAtlas : MonoBehaviour
{
}

/// <summary>A bitmap font.</summary>
public class UIFont : MonoBehaviour
{
}
