/*
 * Shows a count on a badge label and can show or hide the badge object.
 */
using UnityEngine;

public class UINotificationBadge : MonoBehaviour 
{
	public UILabel numberIcon;
	
	public void SetIcon(int numActive)
	{
		numberIcon.text = numActive.ToString();
	}
	
	private void Display(bool enable)
	{
		NGUITools.SetActive(gameObject, enable);
	}
}
