/*
 * Weapon choice button for the hunt. UpdateStats swaps in a weapon: it unloads the previous image,
 * loads the new one, and shows name, damage range, condition and upgrade class, tinting red at
 * zero condition or below. A global finger-down handler raycasts from the main camera and raises
 * OnWeaponTap only when this button's collider is hit and the weapon has condition left. The
 * button starts at scale zero and Visible tweens it in or out.
 */
using UnityEngine;
using System;

public class DDHuntWeaponButton : MonoBehaviour 
{
	public delegate void OnWeaponTapDelegate(DDHuntWeaponButton weaponButton);
	public event OnWeaponTapDelegate OnWeaponTap;
	
	public UISprite backgroundSprite;
	public BoxCollider buttonCollider;
	public UILabel damageLabel;
	public UILabel conditionLabel;
	public UILabel nameLabel;
	public UILabel classLabel;
	public UITexture iconTexture;
	public TweenScale scaleTweener;
	
	public float minDamage;
	public float maxDamage;
	
	public InventoryWeaponModel currentWeapon;
	
	private bool mVisible;
	
	// Use this for initialization
	void Start () 
	{	
		// FingerGestures.OnFingerDown is a static event, so it is subscribed here and removed in
		// OnDestroy to stop calls reaching a destroyed button.
		FingerGestures.OnFingerDown += HandleFingerGesturesOnFingerDown;
		
		transform.transform.localScale = Vector3.zero;
		mVisible = false;
	}
	
	void OnDestroy()
	{
		FingerGestures.OnFingerDown -= HandleFingerGesturesOnFingerDown;	
		
		if(currentWeapon != null)
		    ResourceManager.Instance.UnloadFile(currentWeapon.Item.Image, true, OnLoadWeaponImage);
	}
	
	void HandleFingerGesturesOnFingerDown (int fingerIndex, Vector2 fingerPos)
	{
		if(currentWeapon != null && currentWeapon.Condition > 0)
		{
			Ray fingerRay = Camera.main.ScreenPointToRay(fingerPos);
			RaycastHit fingerHit;
		
			if(Physics.Raycast (fingerRay, out fingerHit))
			{
				// is this object the one that the user was tapping on?
				if(fingerHit.collider == buttonCollider)
				{
					// Raised without a null check, so a handler must be attached before the button
					// can be tapped.
					OnWeaponTap(this);
				}
			}
		}
	}
	
	public void UpdateStats(InventoryWeaponModel weapon)
	{
		if(currentWeapon != null)
		{
			ResourceManager.Instance.UnloadFile(currentWeapon.Item.Image, false, null);
			
		}
		currentWeapon = weapon;
		
		ResourceManager.Instance.LoadFile(weapon.Item.Image, 
			String.Empty, 
			"Textures/Market", 
			OnLoadWeaponImage, null, false);
		
		nameLabel.text = weapon.Item.Name;
		
		// Example: HuntDamage 100 at upgrade level 3 gives factor 0.9 + 0.3 = 1.2, so min 90 × 1.2
		// = 108 and max 110 × 1.2 = 132. The label shows "108-132" after truncation to int.
		minDamage = weapon.Item.Attributes.HuntDamage.Value * 0.9f;
		maxDamage = weapon.Item.Attributes.HuntDamage.Value * 1.1f;
		
		float upgradeFactor = 0.9f + weapon.UpgradeLevel * 0.1f;
		minDamage *= upgradeFactor;
		maxDamage *= upgradeFactor;
		
		damageLabel.text = ((int)minDamage).ToString () + "-" + ((int)maxDamage);
		conditionLabel.text = weapon.Condition.ToString () + "%";
		
		if(weapon.Condition <= 0)
		{
			backgroundSprite.color = Color.red;
			iconTexture.color = Color.red;
		}
		else
		{
			backgroundSprite.color = Color.white;
			iconTexture.color = Color.white;
		}
		
		classLabel.text = ClassText(weapon.UpgradeLevel);
	}
	
	void OnLoadWeaponImage(Texture2D texture, object storedData, bool final)
	{
        iconTexture.material = null;
		iconTexture.mainTexture = texture;
		
		iconTexture.MakePixelPerfect();
	}
	
	public void Visible(bool show)
	{
		// The tween plays only when the requested state differs, so repeated calls with the same
		// value do nothing.
		if(mVisible != show)
		{
			mVisible = show;
			scaleTweener.Play(show);
		}
	}
	
	private string ClassText(int upgradeLevel)
	{
		// Each result begins with an NGUI bracketed colour code followed by the roman numeral;
		// levels outside 1 to 6 show "error".
		switch(upgradeLevel){
		case 1 :
			return "[A7A7A7]I"; //grey color
		case 2 :
			return "[F9FF01]II"; //yello-ish color
		case 3 :
			return "[9EFF00]III";
		case 4 :
			return "[FC8D3C]IV";
		case 5 :
			return "[CF71F7]V";
		case 6 :
			return "[CF71F7]VI";
		default :
			return "error";
		}
	}
}
