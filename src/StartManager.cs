/*
 * Counts frames and loads the Title scene on the second Update, and only then.
 */
using UnityEngine;

public class StartManager : MonoBehaviour {
    int frame;
    private void Update() {
        frame++;

        if(frame == 2) {
            SceneManager2.instance.Load("Title");
        }
    }
}
