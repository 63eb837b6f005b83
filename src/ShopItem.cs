/*
 * Holds the coin, percent and price labels for one shop entry. ShopManager fills coinLabel.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {
    public UILabel coinLabel;
    public UILabel percentLabel;
    public UILabel priceLabel;
}
