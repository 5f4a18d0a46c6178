/*
 * Holds a settings login cell whose title, description and button text are write-only properties
 * that go straight to their labels.
 */
using UnityEngine;

public class DDSettingsLoginCell : MonoBehaviour {
	public UILabel _titleLabel;
	public UILabel _descriptionLabel;
	public UILabel _buttonLabel;
	
	// Events & Handlers ============
	private void Start () { }
	
	// Accessors ==============
	public string Title { set { _titleLabel.text = value; } }
	public string Description { set { _descriptionLabel.text = value; } }
	public string Button { set { _buttonLabel.text = value; } }
}
