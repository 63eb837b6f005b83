/*
 * Configures a dialog with yes and no buttons and an optional extra button. Set spreads the yes
 * and no buttons wider and shows the extra button with its label and URL, or else narrows them and
 * hides it; Open launches the stored URL.
 */
using UnityEngine;

public class ExitWindow : MonoBehaviour {
	
	public GameObject yesbutton;
	public GameObject nobutton;
    public GameObject button;
    public UILabel buttonLabel;
	
	public string openURL;   
	
	public void Set(bool bt_on, string text, string url){
		if (bt_on == true) {
			yesbutton.transform.localPosition = new Vector3(-135, -50, -10);
			nobutton.transform.localPosition = new Vector3(135, -50, -10);
			button.SetActive(true);
			buttonLabel.text = text;
			
			openURL = url;
		}else{
			yesbutton.transform.localPosition = new Vector3(-100, -50, -10);
			nobutton.transform.localPosition = new Vector3(100, -50, -10);
			button.SetActive(false);
		}
	}
	
	public void Open(){
		Application.OpenURL(openURL);
	}
}
