/*
 * Holds the sprite and number label for one payline entry, which PayLine clones.
 */
using UnityEngine;

public class PayLineBase : MonoBehaviour {
    public UISprite sprite;
    public UILabel numLabel;
}
