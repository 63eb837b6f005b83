/*
 * One wheel slice. Each frame it zeroes the icon's world rotation so the icon stays upright.
 */
using UnityEngine;

public class RouletteTarget : MonoBehaviour 
{
    public GameObject itemObject;
	public UISprite itemSprite;
	public UILabel itemNum;
	public UISprite frameSprite;

	void Start () {	}
	
	private Vector3 rot;
	void Update () 
	{
		// ターゲットが回らないように
        itemObject.gameObject.transform.eulerAngles = Vector3.zero;
	}
}
