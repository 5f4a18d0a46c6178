/*
 * Tweens the object's colour over 0.2 s on activation: fromColor when checked, toColor when not.
 */
using UnityEngine;

public class UITextColor : MonoBehaviour {
	
	public Color fromColor = Color.white;
	public Color toColor = Color.white;
	
	void OnActivate (bool isChecked)
	{
		TweenColor.Begin(gameObject, 0.2f, (isChecked) ? fromColor : toColor);
	}

}
