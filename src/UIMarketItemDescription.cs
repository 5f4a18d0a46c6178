/*
 * Shows a detail panel for one item: a title coloured by the same rules as the market tile, its
 * description, and an image loaded through ResourceManager. Enabling the panel shows the
 * DDOverlay; disabling hides it and unloads the current image. SetItemModel stores the models and
 * defers UpdateDisplay to the end of the frame. The image arrives later through OnImageDownload.
 * Subclasses can override UpdateDisplay and reach both description objects.
 */
using System.Collections;
using UnityEngine;

public class UIMarketItemDescription : MonoBehaviour {
	#region private members
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UITexture spriteImage;
	[SerializeField]
	private UILabel description;
	[SerializeField]
	private GameObject WAItemDescription;
	[SerializeField]
	private GameObject TCItemDescription;
	protected ItemModel mItemModel;
	protected InventoryItemModel mInventoryItemModel;
	#endregion

	#region properties
	public ItemModel itemModel { get { return mItemModel; } }
	public InventoryItemModel inventoryItemModel { get { return mInventoryItemModel; } }
	protected GameObject WAItem { get { return WAItemDescription; }}
	protected GameObject TCItem { get { return TCItemDescription; }}
	#endregion

	#region protected methods
	private void OnEnable() {
		DDOverlay.DisplayOverlay();
	}

	
	private void OnDisable() {
		if (spriteImage.mainTexture != null) {
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(spriteImage.mainTexture.name);
		}
		DDOverlay.HideOverlay();
	}
	
	public void SetItemModel(ItemModel itemModel, InventoryItemModel inventoryItemModel) {
		mItemModel = itemModel;
		mInventoryItemModel = inventoryItemModel;
		// StartCoroutine needs this GameObject to be active, so call this after the panel is
		// enabled.
		StartCoroutine(DelayPopulate());
	}
	#endregion
	
	#region private methods
	private IEnumerator DelayPopulate() {
		yield return new WaitForEndOfFrame();

		UpdateDisplay(false);
	}

	protected virtual void UpdateDisplay(bool checkForInventory) {
		if (checkForInventory && mInventoryItemModel == null) {
			mInventoryItemModel = SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.GetInventoryItem(itemModel.GetType(), itemModel.Id);
		}

		string color = string.Empty;
		
		if (mItemModel.IsArmour()||mItemModel.IsWeapon()) {
			if (mItemModel.PurchasePrice.HasCreditCost && !mItemModel.PurchasePrice.HasCashCost) {
				color = "[75ff45]";
			}
		}
		
		if (mItemModel.Hidden) {
			color = "[00ffff]";
		}

		title.text = color + mItemModel.Name;
		description.text = mItemModel.Description;

		// load image
		if (spriteImage.mainTexture != null) {
			// The previous texture is unloaded by name before a new load, so repeated updates do
			// not leave files loaded.
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(spriteImage.mainTexture.name);
		}
		SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mItemModel.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", new ResourceDownloadModel.ResourceDownloadCallbackDelegate(OnImageDownload));

	}
	
	
	public void OnImageDownload(Texture2D texture, object data, bool final) {
		// A null texture leaves the current image in place, and the final flag is not read.
		if (texture == null) return;
		
		spriteImage.material = null;
		spriteImage.mainTexture = texture;
		spriteImage.MakePixelPerfect();
	}
	#endregion

}
