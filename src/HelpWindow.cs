/*
 * Shows one help page at a time and wraps at both ends. Start builds the payline chart through
 * PayLine.InitLine.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpWindow : MonoBehaviour {
    [SerializeField]
    private List<GameObject> pageList;
    [SerializeField]
    private PayLine payline;
    private int pageNo;

    private void Start() {
        payline.InitLine();
    }

    private void Update() {

    }

    /// <summary>
    /// With three pages, NextPage from page 2 wraps to 0, and BackPage from page 0 wraps to 2. Each
    /// call activates only the current page.
    /// </summary>
    public void NextPage() {
        if(pageNo >= (pageList.Count - 1)) {
            pageNo = 0;
        }
        else {
            pageNo += 1;
        }

        for(int i = 0; i < pageList.Count; i++) {
            pageList[i].SetActive(i == pageNo);
        }
    }

    public void BackPage() {
        if(pageNo <= 0) {
            pageNo = (pageList.Count - 1);
        }
        else {
            pageNo -= 1;
        }

        for(int i = 0; i < pageList.Count; i++) {
            pageList[i].SetActive(i == pageNo);
        }
    }
}
