using UnityEngine;

/// <summary>
/// The coin recovery offer after a game over in a slot; MainManager.GetTotalBetGame fills it in.
/// </summary>
public class CoinRecoverWindow : MonoBehaviour
{
    public MessageWindow window;
    public UISprite sprite;
    public UILabel getCoinLabel;
    public UILabel priceLabel;
    public GameObject getSubObject;
    public GameObject getSucssesObject;
    public Cross.Android.BillingController billingController;
}
