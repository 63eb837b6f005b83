/*
 * A MonoBehaviour whose Start and Update methods are both empty, so it does nothing at runtime.
 */
using UnityEngine;

public class BitmapFontTextCreator : MonoBehaviour {
    private void Start() {

    }

    private void Update() {
    }
}
