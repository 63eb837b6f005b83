/*
 * Holds string constants in four groups: thirty-four "tx" keys, seven "im" keys, six "shop" keys
 * and four language names. The class derives from MonoBehaviour but declares no fields, methods or
 * Unity callbacks, so the constants are read through the type, as in LocalizeEnum.Label3, with no
 * component instance.
 */
using UnityEngine;


public class LocalizeEnum : MonoBehaviour {
	/// <summary>
	/// Each label value is "tx" followed by the number in its name, so Label12 is "tx12". Const
	/// values are copied into calling code at compile time, so changing one means rebuilding every
	/// assembly that reads it.
	/// </summary>
	public const string Label1 = "tx1";
	public const string Label2 = "tx2";
	public const string Label3 = "tx3";
	public const string Label4 = "tx4";
	public const string Label5 = "tx5";
	public const string Label6 = "tx6";
	public const string Label7 = "tx7";
	public const string Label8 = "tx8";
	public const string Label9 = "tx9";
	public const string Label10 = "tx10";
	public const string Label11 = "tx11";
	public const string Label12 = "tx12";
	public const string Label13 = "tx13";
	public const string Label14 = "tx14";
	public const string Label15 = "tx15";
	public const string Label16 = "tx16";
	public const string Label17 = "tx17";
	public const string Label18 = "tx18";
	public const string Label19 = "tx19";
	public const string Label20 = "tx20";
	public const string Label21 = "tx21";
	public const string Label22 = "tx22";
	public const string Label23 = "tx23";
	public const string Label24 = "tx24";
	public const string Label25 = "tx25";
	public const string Label26 = "tx26";
	public const string Label27 = "tx27";
	public const string Label28 = "tx28";
	public const string Label29 = "tx29";
	public const string Label30 = "tx30";
	public const string Label31 = "tx31";
	public const string Label32 = "tx32";
	public const string Label33 = "tx33";
	public const string Label34 = "tx34";

	/// <summary>
	/// Image values follow the same pattern with "im", from "im1" to "im7".
	/// </summary>
	public const string Image1 = "im1";
	public const string Image2 = "im2";
	public const string Image3 = "im3";
	public const string Image4 = "im4";
	public const string Image5 = "im5";
	public const string Image6 = "im6";
	public const string Image7 = "im7";

	/// <summary>
	/// Shop values put the number after "shop", so Shop4 is "shop4".
	/// </summary>
	public const string Shop1 = "shop1";
	public const string Shop2 = "shop2";
	public const string Shop3 = "shop3";
	public const string Shop4 = "shop4";
	public const string Shop5 = "shop5";
	public const string Shop6 = "shop6";

	/// <summary>
	/// Unlike the keys above, each language constant's value is the same as its own name.
	/// </summary>
	public const string Japanese = "Japanese";
	public const string English = "English";
	public const string Chinese = "Chinese";
	public const string Taiwan = "Taiwan";
}
