/*
 * Remembers the sprite its SpriteRenderer shows at Start and restores it whenever the object is
 * disabled.
 */
using UnityEngine;

public class ResetAnimationSprite : MonoBehaviour {

    public Sprite original;

    // Use this for initialization
    void Start () {
        original = transform.GetComponent<SpriteRenderer>().sprite;
    }

    void OnDisable()
    {
        if(original != null)
            transform.GetComponent<SpriteRenderer>().sprite = original;
    }
}
