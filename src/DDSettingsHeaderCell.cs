/*
 * Holds a settings header cell whose Title can only be set.
 */
using UnityEngine;

public class DDSettingsHeaderCell : MonoBehaviour {
	public UILabel _title;
	
	// Events & Handlers ============
	private void Start () { }
	
	// Accessors ==============
	public string Title { set { _title.text = value; } }
}
