/*
 * Holds inspector-assigned labels, sprites and an animator for a login bonus icon, with no
 * behaviour.
 */
using UnityEngine;

public class LoginBonusIcon : MonoBehaviour {

	public UILabel dayLabel;
	public UILabel coinNumLabel;
	public UISprite coinicon;
	public UISprite coinEffect;
	public UISprite check;
	public UISprite getFrame;
	public Animator animation;

}
