/*
 * Builds a grid of payline thumbnails from a template. It picks an atlas by reel count and visible
 * rows, clones the template once for each entry in paylineList, numbers the clones from 1, and
 * then hides the template.
 */
using System.Collections.Generic;
using UnityEngine;

public class PayLine : MonoBehaviour {
    [SerializeField]
    private Slot slot;
    [SerializeField]
    private PayLineBase paylineBase;
    [SerializeField]
    private UIAtlas payline3_3;
    [SerializeField]
    private UIAtlas payline5_3;
    [SerializeField]
    private UIAtlas payline5_4;

    [SerializeField]
    private List<int> paylineList;

    public void InitLine() {
        // Visible rows are the reel height minus the indent at the top and bottom, so 5 - 2*1 = 3.
        // Layouts other than 3x3, 5x3 and 5x4 leave the template's atlas unchanged.
        int height = (slot.reelHeight - (slot.reelIndent * 2));
        if(slot.numberOfReels == 3) {
            if(height == 3){
                paylineBase.sprite.atlas = payline3_3;
            }
        }
        else if(slot.numberOfReels == 5) {
            if(height == 3) {
                paylineBase.sprite.atlas = payline5_3;
            }
            else if(height == 4) {
                paylineBase.sprite.atlas = payline5_4;
            }
        }
        for(int i = 0; i < paylineList.Count; i++) {
            var paylineObject = Instantiate(paylineBase.gameObject).GetComponent<PayLineBase>();
            // A 5-reel, 3-row slot with list value 7 uses sprite "line_5x3_7".
            paylineObject.sprite.spriteName = "line_" + slot.numberOfReels + "x" + height + "_" + paylineList[i];
            paylineObject.transform.parent = paylineBase.transform.parent;
            paylineObject.transform.localScale = Vector3.one;
            // Clones are laid out ten per row. Index 13 is column 3 of row 1, so it is named
            // "Block4_1" and placed 229.5 right of and 65 below the template.
            paylineObject.name = "Block" + (i % 10 + 1) + "_" + i / 10;
            paylineObject.transform.localPosition = new Vector3(paylineBase.transform.localPosition.x + 76.5f * (i % 10), paylineBase.transform.localPosition.y - 65f * (i / 10));
            paylineObject.gameObject.SetActive(true);

            paylineObject.numLabel.text = (i + 1).ToString();
        }
        paylineBase.gameObject.SetActive(false);
    }
}
