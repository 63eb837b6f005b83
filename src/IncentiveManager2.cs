/*
 * Registers DefaultSet with Incentive at Start; when Incentive calls it and Judge() returns true,
 * the dialog labels are filled from IncentiveDto and the dialog opens. Yes runs Last and OpenUrl
 * before closing, while No only closes.
 */
using UnityEngine;
using JALNEDOR;

public class IncentiveManager2 : IncentiveController {
    [SerializeField]
    MessageWindow incentiveDialog;
    [SerializeField]
    UILabel titleText;
    [SerializeField]
    UILabel messageText;
    [SerializeField]
    UILabel yesButtonText;
    [SerializeField]
    UILabel noButtonText;

    void Start() {
        Incentive.SetDefaultIncentive(DefaultSet);
    }

    void DefaultSet(IncentiveJson ij) {
        if (Judge()) {
            ShowDilog(this);
        }
    }

    /// <summary>
    /// Copies the title, message and both button captions from the controller's IncentiveDto before
    /// opening the dialog.
    /// </summary>
    void ShowDilog(IncentiveController ic) {
        var incentiveDto = ic.IncentiveDto;
        titleText.text = incentiveDto.title;
        messageText.text = incentiveDto.message;
        yesButtonText.text = incentiveDto.textOk;
        noButtonText.text = incentiveDto.textNg;
        incentiveDialog.Open();
    }

    /// <summary>
    /// Last is called before OpenUrl, and the dialog closes after both.
    /// </summary>
    public void Yes() {
        Last();
        OpenUrl();
        incentiveDialog.Close();
    }

    public void No() {
        incentiveDialog.Close();
    }
}
