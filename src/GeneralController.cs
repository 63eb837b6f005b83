/*
 * Fetches a list of entries once through General.GetGeneralList and dispatches each by its id: id
 * 1 may open a message window, id 2 configures the exit window. Entries with other ids are
 * ignored. The language setting picks between paired strings, Japanese taking the first of each
 * pair.
 */
using UnityEngine;
using JALNEDOR;

public class GeneralController : MonoBehaviour {
    /// <summary>
    /// Set to true before the request is made; if it is already true, for example from the
    /// inspector, nothing is fetched.
    /// </summary>
    public bool Shown;
    public ExitWindow exitWindow;
    public UILabel titleLabel;
    public UILabel textLabel;
    public GameObject yesButton;
    public GameObject lateButton;
    public MessageWindow window;

    void Start() {
        if (Shown) {
            return;
        }
        Shown = true;
        var general = new General();
        // A null or empty list does nothing; entries are handled in order, so with repeated id 2
        // entries the last Set call is the final one.
        general.GetGeneralList(json => {
            if (json.generalList == null || json.generalList.Count == 0) {
                return;
            }
            for (int i = 0; i < json.generalList.Count; i++) {
                var generalDto = json.generalList[i];
                switch (generalDto.id) {
                    case 1:
                        DataSet(generalDto.string1, generalDto.string2,
                                generalDto.string3, generalDto.string4,
                                generalDto.string5, generalDto.int1,
                                generalDto.int3,
                                generalDto.int4);
                        break;
                    case 2:
                        // The flag is true only when int1 is 1; Japanese uses string1 and string3,
                        // other languages string2 and string4.
                        exitWindow.Set(generalDto.int1 == 1,
                                       SaveData.SettingLanguage == SaveData.Language.Japanese ? generalDto.string1 : generalDto.string2,
                                       SaveData.SettingLanguage == SaveData.Language.Japanese ? generalDto.string3 : generalDto.string4);
                        break;
                }
            }
        });
    }

    /// <summary>
    /// Opens the window only when int1 is 1 and string1.CompareVersion(Application.version) returns
    /// 1. The text comes from string2 or string3 and the title from string4 or string5, by
    /// language.
    /// </summary>
    public void DataSet(string string1, string string2,
                        string string3, string string4,
                        string string5, int int1,
                        int int3, int int4) {
        if (int1 == 1
            && string1.CompareVersion(Application.version) == 1) {
            textLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? string2 : string3;
            titleLabel.text = SaveData.SettingLanguage == SaveData.Language.Japanese ? string4 : string5;
            // With int4 equal to 1, the late button is hidden and the yes button is moved to local
            // position (0, -90).
            if (int4 == 1) {
                yesButton.transform.localPosition = new Vector3(0, -90);
                lateButton.SetActive(false);
            }
            window.Open();
        }
    }
}
