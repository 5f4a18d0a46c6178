/*
 * Holds one equipment upgrade row's widgets and its equipment and upgrade models. A click sends
 * OnUpgradeCellClick upward with this cell, which DDHavenViewPanel uses to open the upgrade popup.
 */
using UnityEngine;

public class DDHavenUpgradeCell : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel bonusLabel;
	public UISlider progressBar;
	public UILabel progressLabel;
	public GameObject upgradeButton;
	public UIButtonMessage upgradeButtonMessage;
	public UISlicedSprite background;
	public UITexture icon;
	public EquipmentModel equipment;
	public HavenUpgradeModel upgrade;
	private void OnUpgradeClick(GameObject sender)
	{
		base.SendMessageUpwards("OnUpgradeCellClick", this, SendMessageOptions.DontRequireReceiver);
	}
}
