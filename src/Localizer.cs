/*
 * Replaces the text of the UILabel on this object with its entry in the game's localization
 * dictionary, and logs when the text changes.
 */
using UnityEngine;

public class Localizer : MonoBehaviour {
	public void Localize() {
		UILabel label = transform.GetComponent<UILabel>();
		if(label != null) {
			string localized = SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict[label.text];
			if(localized != label.text) {
				Debug.Log(this + "> Localizing \"" + label.text + "\" -> \"" + localized + "\"");
			}
			label.text = localized;
		}
	}
}
