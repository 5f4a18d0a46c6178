/*
 * Runs an avatar dressing screen built on NGUI. At start it sorts every clothing model for the
 * player's body model into category and placement lists, copies worn and owned clothing into local
 * sets, and composites the avatar picture through DynamicTextureCombiner. Category buttons and the
 * closet/shop toggle rebuild a scrolling table from pooled header and item cells. Picking an item
 * opens an info panel: trying it on changes the preview set, owned items also change the set that
 * gets saved, and unowned ones go into a cart whose cash and gem totals are shown. PreDismiss
 * saves that set through PlayerManager, and its change event then reloads the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DDAvatar : MonoBehaviour
{
	public GameObject clothingHeaderCellPrefab;
	public GameObject clothingCellPrefab;
	
	public UIDraggablePanel clothingContents;
	public UIGrid clothingGrid;
	
	public UITable clothingTable;
	public GameObject tableWidthReference;
	
	/// <summary>
	/// True lists owned items ("Wear"), false lists unowned, non-hidden items ("Try On"); it also
	/// hides the buy button in SetInfoButtons.
	/// </summary>
	bool closetSelected = false;
	
	/// <summary>
	/// Category callbacks ignore input until this is true; Start waits on it before building the
	/// first list.
	/// </summary>
	bool mDictsBuilt = false;
	
	public UILabel headerLabel;
	/// <summary>
	/// Holds a category id; SelectCategory switches on it and it keys AvatarCategoryDict for the
	/// header text.
	/// </summary>
	string mCurrentCategory;
	public UITexture avatarRoot;
	
	#region Info Panel
	[SerializeField] GameObject infoPanel;
	[SerializeField] UILabel infoNameLabel;
	[SerializeField] UITexture infoItemIcon;
	[SerializeField] UISprite infoItemFrame;
	
	[SerializeField] GameObject itemOnBtn;
	[SerializeField] GameObject itemOffBtn;
	[SerializeField] GameObject itemBuyBtn;
	[SerializeField] UILabel itemCostLabel;
	[SerializeField] UISprite costGemsIcon;
	[SerializeField] UISprite costCashIcon;
	
	/// <summary>
	/// Item shown in the info panel; OnCloseInfo sets it to null, which makes SetInfoButtons return
	/// early.
	/// </summary>
	AvatarClothingModel mClothingItem;
	#endregion
	
	#region Total Panel
	[SerializeField] UILabel currentCashLabel;
	[SerializeField] UILabel currentGemsLabel;
	
	[SerializeField] UILabel cartCashLabel;
	[SerializeField] UILabel cartGemsLabel;
	#endregion
	
	#region Private Lists for Fast Sorting
	/// <summary>
	/// Cells for the current rebuild in display order; a header's index here is kept so its count
	/// label can be written once its items are counted.
	/// </summary>
	BetterList<GameObject> mGridChildren = new BetterList<GameObject>();
	
	/// <summary>
	/// Pools reused across rebuilds: SelectCategory takes cells from the front and deactivates the
	/// leftovers, and OnDestroy destroys them all.
	/// </summary>
	BetterList<GameObject> mHeaderCellPool = new BetterList<GameObject>();
	BetterList<GameObject> mSimpleCellPool = new BetterList<GameObject>();
	#endregion
	
	#region Clothing Dictionaries
	/// <summary>
	/// mClothingReset is what gets saved: it starts as the worn clothing and follows try-on and
	/// remove only for wardrobe items. mClothingSet is the preview shown on the avatar,
	/// mClothingOwned the wardrobe plus this session's purchases, and mClothingTagged the cart of
	/// tried-on unowned items.
	/// </summary>
	AvatarClothingSet mClothingReset = new AvatarClothingSet();
	AvatarClothingSet mClothingSet = new AvatarClothingSet();
	AvatarClothingSet mClothingOwned = new AvatarClothingSet();
	AvatarClothingSet mClothingTagged = new AvatarClothingSet();
	
	/// <summary>
	/// Filled by BuildDicts; an item whose placement matches no case lands only in its category
	/// list, which SelectCategory does not display except for Special.
	/// </summary>
	BetterList<AvatarClothingModel> HeadDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> UpperDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> LowerDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> AccessoryDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> SpecialDict = new BetterList<AvatarClothingModel>();
	
	BetterList<AvatarClothingModel> HeadEyewearDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> HeadFacialDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> HeadHairDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> HeadHatDict = new BetterList<AvatarClothingModel>();
	
	BetterList<AvatarClothingModel> UpperGlovesDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> UpperJacketDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> UpperShirtDict = new BetterList<AvatarClothingModel>();
	
	BetterList<AvatarClothingModel> LowerPantsDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> LowerShoesDict = new BetterList<AvatarClothingModel>();
	
	BetterList<AvatarClothingModel> AccBackAccDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> AccFaceAccDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> AccHeadAccDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> AccLowBodyDict = new BetterList<AvatarClothingModel>();
	BetterList<AvatarClothingModel> AccUppBodyDict = new BetterList<AvatarClothingModel>();
	#endregion
	
	#region Texture Deletion
	BetterList<UITexture> avatarTextures = new BetterList<UITexture>();
	BetterList<UITexture> itemInfoTextures = new BetterList<UITexture>();
	
	[SerializeField] Shader itemTextureShader;
	#endregion
	
	/// <summary>
	/// Runs as a coroutine so layout can settle before the clip range is read.
	/// </summary>
	IEnumerator Start()
	{
		LoadingOverlay.Show();
		
		// Runs synchronously, so mDictsBuilt is already true when the wait loop below is reached.
		BuildDicts();
		
		// Two end-of-frame waits let the reference object's transform be laid out before it is
		// measured.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Clip is centred at x 0, 30 units below the reference, as wide as its scale and 210
		// shorter: a reference scale of 400×800 gives a 400×590 clip.
		clothingContents.panel.clipRange = new Vector4(0, tableWidthReference.transform.localPosition.y - 30, 
			tableWidthReference.transform.localScale.x, 
			tableWidthReference.transform.localScale.y - 210);
		
		clothingContents.gameObject.transform.localPosition = new Vector3(tableWidthReference.transform.localPosition.x,
			clothingContents.gameObject.transform.localPosition.y,
			clothingContents.gameObject.transform.localPosition.z);
		
		// Paired with the unsubscriptions in OnDestroy.
		PlayerManager.Instance.OnChangeAvatarClothing += OnSaveAvatarClothing;
		PlayerManager.Instance.OnPurchaseAvatarClothing += OnPurchaseAvatarClothing;
		
		// Worn clothing seeds both the preview and the saved set, so Reset returns to what the
		// player had on.
		foreach (AvatarClothingModel clothing in PlayerManager.Instance.CurrentPlayer.WornClothing) {
			mClothingSet[clothing] = PlayerManager.Instance.CurrentPlayer.WornClothing[clothing];
			mClothingReset[clothing] = PlayerManager.Instance.CurrentPlayer.WornClothing[clothing];
		}
		
		foreach (AvatarClothingModel owned in PlayerManager.Instance.CurrentPlayer.Wardrobe) {
			mClothingOwned[owned] = PlayerManager.Instance.CurrentPlayer.Wardrobe[owned];
		}
		
		DisplayAvatar(mClothingSet);
		updateCurrency();
		
		while (!mDictsBuilt) {
			yield return new WaitForEndOfFrame();
		}
		
		// Builds the initial list as if the Head button were checked; SetBounds then runs a
		// second, delayed reposition.
		OnCatHead(true);
		
		StartCoroutine(SetBounds());
	}
	
	void OnDestroy()
	{
		ClearDisplayedClothes(true);
		// Cancelling the pending combines keeps a late result from reaching this destroyed
		// component.
		SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CancelCombine(OnCombineItem);
		
		ClearAvatarClothes(true);
		SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CancelCombine(OnCombineAvatar);
		
		PlayerManager.Instance.OnChangeAvatarClothing -= OnSaveAvatarClothing;
		PlayerManager.Instance.OnPurchaseAvatarClothing -= OnPurchaseAvatarClothing;
		
		for (int i = 0; i < mSimpleCellPool.size; ++i) {
			NGUITools.DestroyImmediate(mSimpleCellPool[i]);
		}
		
		mSimpleCellPool.Clear();
		
		for (int i = 0; i < mHeaderCellPool.size; ++i) {
			NGUITools.DestroyImmediate(mHeaderCellPool[i]);
		}
		
		mHeaderCellPool.Clear();
	}
	
	void PreDismiss()
	{
		SaveAndExit();
	}
	
	IEnumerator SetBounds()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.1f);
		
		StartCoroutine(reset());
	}
	
	/// <summary>
	/// Cash fills the cash label and Credits the gems label.
	/// </summary>
	void updateCurrency()
	{
		currentCashLabel.text = UnityHelper.Truncate(PlayerManager.Instance.CurrentPlayer.Cash);
		currentGemsLabel.text = UnityHelper.Truncate(PlayerManager.Instance.CurrentPlayer.Credits);
	}
	
	/// <summary>
	/// Appends to the member lists without clearing them, so it is meant to run once.
	/// </summary>
	void BuildDicts()
	{
		mDictsBuilt = false;
		BetterList<AvatarClothingModel> NoneDict = new BetterList<AvatarClothingModel>();
		
		foreach (AvatarClothingModel temp in SingletonMonoBehaviour<GameDataManager>.Instance.AvatarClothingDict.Values) {
			// Only clothing made for the player's body model is kept.
			if (temp.ModelId != PlayerManager.Instance.CurrentPlayer.ModelId) {
				continue;
			}
			
			switch (temp.Category.Id) {
			case "Head":
				HeadDict.Add(temp);
				
				switch (temp.Placement.Id) {
				case "Eyewear":
					HeadEyewearDict.Add(temp);
					break;
				case "Facial":
					HeadFacialDict.Add(temp);
					break;
				case "Hair":
					HeadHairDict.Add(temp);
					break;
				case "Hat":
					HeadHatDict.Add(temp);
					break;
				}
				break;
			case "Upper":
				UpperDict.Add(temp);
				
				switch (temp.Placement.Id) {
				case "Gloves":
					UpperGlovesDict.Add(temp);
					break;
				case "Jacket":
					UpperJacketDict.Add(temp);
					break;
				case "Shirt":
					UpperShirtDict.Add(temp);
					break;				
				}
				break;
			case "Lower":
				LowerDict.Add(temp);
				
				switch (temp.Placement.Id) {
				case "Pants":
					LowerPantsDict.Add(temp);
					break;
				case "Shoes":
					LowerShoesDict.Add(temp);
					break;
				
				}
				break;
			case "Accessories":
				AccessoryDict.Add(temp);
				
				switch (temp.Placement.Id) {
				case "BackAcc":
					AccBackAccDict.Add(temp);
					break;
				case "FaceAcc":
					AccFaceAccDict.Add(temp);
					break;
				case "HeadAcc":
					AccHeadAccDict.Add(temp);
					break;
				case "LowerBodyAcc":
					AccLowBodyDict.Add(temp);
					break;
				case "UpperBodyAcc":
					AccUppBodyDict.Add(temp);
					break;
				}
				break;
			case "Special":
				SpecialDict.Add(temp);
				break;
			default:
				NoneDict.Add(temp);
				break;
			}
		}
		
		mDictsBuilt = true;

	}
	

	#region Avatar Display/Changing

	/// <summary>
	/// The widget's texture comes from the combiner and is destroyed here; OnDestroy passes true so
	/// it is freed immediately.
	/// </summary>
	void ClearAvatarClothes(bool unloadImmediately = false)
	{
		if (avatarRoot != null && avatarRoot.mainTexture != null) {
			if (unloadImmediately) {
				DestroyImmediate(avatarRoot.mainTexture);
			}
			else {
				Destroy(avatarRoot.mainTexture);	
			}
			
			avatarRoot.material = null;
			avatarRoot.mainTexture = null;
			avatarRoot.enabled = false;
		}
	}
	
	/// <summary>
	/// The combined picture arrives through OnCombineAvatar rather than being returned.
	/// </summary>
	void DisplayAvatar(AvatarClothingSet clothingSet)
	{
		ClearAvatarClothes();
		
		string[] textureNames;
		// The set orders its layer names on top of the base model image.
		clothingSet.OrderedTextureNames(PlayerManager.Instance.CurrentPlayer.BaseModelImageName, out textureNames, false);
		
		SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CombineTextures(textureNames, 
			PlayerManager.Instance.CurrentPlayer.SilhouetteImageName,
			OnCombineAvatar);
	}
	
	/// <summary>
	/// May be called more than once per request (isFinal flag); each call destroys the previous
	/// texture before showing the new one.
	/// </summary>
	void OnCombineAvatar(Texture2D combinedTexture, bool isFinal)
	{
		if (avatarRoot != null) {
			if (avatarRoot.mainTexture != null) {
				Destroy(avatarRoot.mainTexture);
				avatarRoot.material = null;
				avatarRoot.mainTexture = null;
				avatarRoot.enabled = false;				
			}
			
			avatarRoot.enabled = true;
			avatarRoot.material = null;
			avatarRoot.mainTexture = combinedTexture;
			// Sizes the widget to the new texture.
			avatarRoot.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// storedData is expected to be the UITexture to fill; a null response leaves it unchanged.
	/// </summary>
	void OnLoadAvatarTexture(Texture2D response, object storedData, bool final)
	{
		if (response == null) {
			return;
		}
		
		UITexture itemTexture = storedData as UITexture;
		itemTexture.material = null;
		itemTexture.mainTexture = response;
		itemTexture.MakePixelPerfect();
	}

	#endregion
	
	#region Navigation Button Callbacks
	
	/// <summary>
	/// Toggle callbacks fire on uncheck too, so only the checked call acts.
	/// </summary>
	void OnCatHead(bool isChecked)
	{
		if (isChecked && mDictsBuilt) {
			mCurrentCategory = "Head";
			headerLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarCategoryDict[mCurrentCategory].Name;
			SelectCategory();
		}
	}
	
	void OnCatUpper(bool isChecked)
	{
		if (isChecked && mDictsBuilt) {
			mCurrentCategory = "Upper";
			headerLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarCategoryDict[mCurrentCategory].Name;
			SelectCategory();
		}
	}
	
	void OnCatLower(bool isChecked)
	{
		if (isChecked && mDictsBuilt) {
			mCurrentCategory = "Lower";
			headerLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarCategoryDict[mCurrentCategory].Name;
			SelectCategory();
		}
	}
	
	void OnCatAcc(bool isChecked)
	{
		if (isChecked && mDictsBuilt) {
			mCurrentCategory = "Accessories";
			headerLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarCategoryDict[mCurrentCategory].Name;
			SelectCategory();
		}
		
	}
	
	void OnCatSpecial(bool isChecked)
	{
		if (isChecked && mDictsBuilt) {
			mCurrentCategory = "Special";
			headerLabel.text = SingletonMonoBehaviour<GameDataManager>.Instance.AvatarCategoryDict[mCurrentCategory].Name;
			SelectCategory();
		}
	}
	#endregion
	
	#region Category Selection
	
	/// <summary>
	/// Rebuilds the table for mCurrentCategory and the closet/shop mode: all pooled cells are
	/// activated, filled in order, then the unused tail is deactivated.
	/// </summary>
	void SelectCategory()
	{
		// Any open info panel is closed, since its item may not be in the new list.
		OnCloseInfo(null);
		
		BetterList<BetterList<AvatarClothingModel>> filters = new BetterList<BetterList<AvatarClothingModel>>();
		
		// Order of the lists here is the order of sections on screen.
		switch (mCurrentCategory) {
		case "Head":
			filters.Add(HeadHatDict);
			filters.Add(HeadHairDict);
			filters.Add(HeadEyewearDict);
			filters.Add(HeadFacialDict);
			break;
		case "Upper":
			filters.Add(UpperShirtDict);
			filters.Add(UpperJacketDict);
			filters.Add(UpperGlovesDict);
			break;
		case "Lower":
			filters.Add(LowerPantsDict);
			filters.Add(LowerShoesDict);
			break;
		case "Accessories":
			filters.Add(AccHeadAccDict);
			filters.Add(AccFaceAccDict);
			filters.Add(AccBackAccDict);
			filters.Add(AccUppBodyDict);
			filters.Add(AccLowBodyDict);
			break;
		case "Special":
			filters.Add(SpecialDict);
			break;
		}
		
		for (int i = 0; i < mHeaderCellPool.size; ++i) {
			NGUITools.SetActive(mHeaderCellPool[i], true);
		}
		
		for (int i = 0; i < mSimpleCellPool.size; ++i) {
			NGUITools.SetActive(mSimpleCellPool[i], true);
		}
		
		// mGridChildren is refilled from scratch; the pools keep their objects.
		mGridChildren.Clear();
		clothingContents.ResetPosition();
		
		int listIndex = 0;
		int headerIndex = 0;
		int simpleIndex = 0;
		
		foreach (BetterList<AvatarClothingModel> clothingDict in filters) {
			int headerCell = 0;
			
			// A header is made for every non-empty placement list, even if the filter below leaves
			// it with zero items.
			if (clothingDict.size > 0) {
				if (headerIndex >= mHeaderCellPool.size) {
					GameObject headerCellGO = NGUITools.AddChild(clothingTable.gameObject, clothingHeaderCellPrefab);
					mHeaderCellPool.Add(headerCellGO);
					// Names are the zero-padded position, so name order matches display order:
					// position 9 becomes "000009" and sorts before "000010".
					headerCellGO.name = listIndex.ToString("000000");
					mGridChildren.Add(headerCellGO);	
				}
				else {
					mHeaderCellPool[headerIndex].name = listIndex.ToString("000000");
					mGridChildren.Add(mHeaderCellPool[headerIndex]);
				}
				
				headerIndex++;
				
				// Index of this section's header, kept so the count can be written after its
				// items.
				headerCell = mGridChildren.size - 1;
				listIndex++;
				
				int items = 0;
				
				foreach (AvatarClothingModel clothingModel in clothingDict) {
					// Closet mode lists only owned items, hidden or not; shop mode lists only
					// unowned items not marked Hidden.
					if (closetSelected) {
						if (mClothingOwned[clothingModel]) {
							if (simpleIndex >= mSimpleCellPool.size) {
								GameObject cellGO = NGUITools.AddChild(clothingTable.gameObject, clothingCellPrefab);
								mSimpleCellPool.Add(cellGO);
								cellGO.name = listIndex.ToString("000000");
								SetCellInfo(cellGO, clothingModel);
								mGridChildren.Add(cellGO);
							}
							else {
								mSimpleCellPool[simpleIndex].name = listIndex.ToString("000000");
								SetCellInfo(mSimpleCellPool[simpleIndex], clothingModel);
								mGridChildren.Add(mSimpleCellPool[simpleIndex]);
							}
							
							simpleIndex++;
							listIndex++;
							items++;
						}
					}
					else if (!mClothingOwned[clothingModel] && !clothingModel.Hidden) {
						if (simpleIndex >= mSimpleCellPool.size) {
							GameObject cellGO = NGUITools.AddChild(clothingTable.gameObject, clothingCellPrefab);
							mSimpleCellPool.Add(cellGO);
							cellGO.name = listIndex.ToString("000000");
							SetCellInfo(cellGO, clothingModel);
							mGridChildren.Add(cellGO);
						}
						else {
							mSimpleCellPool[simpleIndex].name = listIndex.ToString("000000");
							SetCellInfo(mSimpleCellPool[simpleIndex], clothingModel);
							mGridChildren.Add(mSimpleCellPool[simpleIndex]);
						}
						
						simpleIndex++;
						listIndex++;
						items++;
					}
					
				}
				
				// Header text is the first item's placement name plus the count: three hats with
				// one owned gives "Hats [1]" in closet mode.
				if (mGridChildren[headerCell] != null) {
					mGridChildren[headerCell].GetComponentInChildren<UILabel>().text = clothingDict[0].Placement.Name 
						+ " [" + items.ToString() + "]";
				}
			}
		}
		
		// Pooled cells past the last used index stay in the pool but are hidden.
		for (int i = headerIndex; i < mHeaderCellPool.size; ++i) {
			NGUITools.SetActive(mHeaderCellPool[i], false);
		}
		
		for (int i = simpleIndex; i < mSimpleCellPool.size; ++i) {
			NGUITools.SetActive(mSimpleCellPool[i], false);
		}
		
		StartCoroutine(reset());
	}
	
	/// <summary>
	/// Fills a pooled or new cell with one clothing model.
	/// </summary>
	void SetCellInfo(GameObject cell, AvatarClothingModel clothingModel)
	{
		if (cell != null) {
			// Parks the cell off to the side until the table repositions it.
			cell.transform.position = new Vector3(-500, 0, 0);
			cell.GetComponentInChildren<UILabel>().text = clothingModel.Name;
			
			cell.GetComponent<DDAvatarClothingSimpleCell>().newIcon.active = false;
			cell.GetComponent<DDAvatarClothingSimpleCell>().thisModel = clothingModel;
			
			// Points the cell's drag handler at this list so dragging a cell scrolls it.
			cell.GetComponentInChildren<UIDragPanelContents>().draggablePanel = clothingContents;
		}
	}
	
	void SetHeaderInfo(GameObject headerCell, BetterList<AvatarClothingModel> clothingDict)
	{
	}
	
	/// <summary>
	/// Waits two frames so activations and label changes settle, repositions the table, then hides
	/// the loading overlay half a second later.
	/// </summary>
	IEnumerator reset()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		clothingTable.Reposition();
		yield return new WaitForSeconds(0.5f);
		LoadingOverlay.Hide();
	}
	#endregion
	
	void OnPurchaseClick(GameObject sender)
	{		
		// Buys the item in the info panel; the result comes back through OnPurchaseAvatarClothing.
		PlayerManager.Instance.PurchaseAvatarClothing(mClothingItem);
	}
	
	void OnPurchaseAll()
	{
		PlayerManager.Instance.PurchaseAvatarClothing(mClothingTagged);
	}
	
	/// <summary>
	/// Sums the cart: credit-only items add CreditPrice to gems, others add Price to cash, so a
	/// 200-cash shirt and a 5-credit hat show "200" and "5".
	/// </summary>
	void UpdateTotalCost()
	{
		int totalCash = 0;
		int totalGems = 0;
		
		foreach (AvatarClothingModel clothing in mClothingTagged) {
			if (clothing.CreditOnly) {
				totalGems += clothing.CreditPrice;
			}
			else {
				totalCash += clothing.Price;
			}
		}
		
		cartCashLabel.text = totalCash.ToString();
		cartGemsLabel.text = totalGems.ToString();
	}
	
	/// <summary>
	/// Handles PlayerManager's purchase event.
	/// </summary>
	void OnPurchaseAvatarClothing(BetterList<AvatarClothingModel> clothingList)
	{	
		foreach (AvatarClothingModel clothing in clothingList) {
			Debug.Log("OnPurchaseAvatarClothing: " + clothing.Name);
			mClothingOwned[clothing] = true;
			
			// A purchased item that is on in the preview becomes the saved choice for its
			// placement.
			if (mClothingSet[clothing]) {
				mClothingReset.SetAllClothingAtPlacement(clothing.Placement, false);
				mClothingReset[clothing] = true;
			}
			
			mClothingTagged[clothing] = false;
		}
		
		itemBuyBtn.SetActiveRecursively(false);
		
		// Rebuilding moves bought items out of the shop list and into the closet list.
		SelectCategory();
		updateCurrency();
		UpdateTotalCost();
	}
	
	/// <summary>
	/// Only dismisses the panel; saving is done by SaveAndExit through PreDismiss.
	/// </summary>
	void OnSaveClick(GameObject sender)
	{
		NavigationPanel.Navigate(GetComponent<UIPanel>(), NavigationButton.NavigationType.DismissPanel, true);
		
	}
	
	/// <summary>
	/// Saves mClothingReset, not the preview, so tried-on unowned items are not saved.
	/// </summary>
	void SaveAndExit()
	{		
		DisplayAvatar(mClothingReset);
		PlayerManager.Instance.ChangeAvatarClothing(mClothingReset);
	}
	
	/// <summary>
	/// Handles the change event raised after saving and leaves the screen.
	/// </summary>
	void OnSaveAvatarClothing(AvatarClothingSet clothingSet)
	{
		LoadingOverlay.Show();
		
		// Coming from "more" returns there and clears the return panel; any other value goes to
		// "profile".
		if (PlayerManager.Instance.ReturnPanel == "more") {
			PlayerManager.Instance.SetTransitionPanel("more");
			PlayerManager.Instance.SetReturnPanel("none");
		}
		else {
			PlayerManager.Instance.SetTransitionPanel("profile");
		}
		SceneManager.Instance.LoadLevel("MainScene", false, 1f);
	}
	
	/// <summary>
	/// The mode check skips a rebuild when the closet is already shown.
	/// </summary>
	void OnSelectCloset(bool isChecked)
	{
		if (isChecked && !closetSelected) {
			closetSelected = true;
			SelectCategory();
		}
	}
	
	void OnSelectShop(bool isChecked)
	{
		if (isChecked && closetSelected) {
			closetSelected = false;
			SelectCategory();
		}
		
	}
	
	/// <summary>
	/// Fills the info panel for a clicked item; the buy button is turned on here and SetInfoButtons
	/// may turn it off again in closet mode.
	/// </summary>
	void OnSelectItem(AvatarClothingModel itemModel)
	{
		mClothingItem = itemModel;
		infoNameLabel.text = itemModel.Name;
		
		DisplayItem(itemModel);
		itemBuyBtn.SetActiveRecursively(true);
		
		// Credit-only items show their credit price with the gem icon, others their cash price
		// with the cash icon.
		if (!itemModel.CreditOnly) {
			itemCostLabel.text = UnityHelper.Truncate(itemModel.Price);
			costCashIcon.enabled = true;
			costGemsIcon.enabled = false;
		}
		else {
			itemCostLabel.text = UnityHelper.Truncate(itemModel.CreditPrice);
			costCashIcon.enabled = false;
			costGemsIcon.enabled = true;
		}
		
		SetInfoButtons();
		
		infoPanel.SendMessage("OnShow");
		
		// Crops the icon by placement name; see SetCategorySilhouette.
		SetCategorySilhouette(itemModel.Placement.Name);
	}
	
	/// <summary>
	/// Shows Off when the item is on in the preview and On otherwise.
	/// </summary>
	void SetInfoButtons()
	{
		if (mClothingItem == null) {
			return;
		}
		
		bool hasItemEquipped = mClothingSet[mClothingItem];
		
		if (closetSelected) {
			itemBuyBtn.SetActiveRecursively(false);
		}
		
		itemOffBtn.SetActiveRecursively(hasItemEquipped);
		
		// The On button is activated before its label is looked up, since GetComponentInChildren
		// skips inactive objects; its real state is set just after.
		itemOnBtn.SetActiveRecursively(true);
		
		itemOnBtn.GetComponentInChildren<UILabel>().text = closetSelected ? "Wear" : "Try On";
		
		itemOnBtn.SetActiveRecursively(!hasItemEquipped);
	}
	
	void OnCloseInfo(GameObject sender)
	{
		mClothingItem = null;
		infoPanel.SendMessage("OnHide");
	}
	
	/// <summary>
	/// Takes off everything at the item's placement in the preview.
	/// </summary>
	void OnItemRemove(GameObject sender)
	{
		AvatarPlacementModel avatarPlacement = mClothingItem.Placement;
		mClothingSet.SetAllClothingAtPlacement(avatarPlacement, false);
		
		// Only wardrobe items change the saved set.
		if (PlayerManager.Instance.CurrentPlayer.Wardrobe[mClothingItem]) {
			mClothingReset.SetAllClothingAtPlacement(avatarPlacement, false);
			mClothingReset[mClothingItem] = false;
		}
		itemOnBtn.SetActiveRecursively(true);
		itemOffBtn.SetActiveRecursively(false);
		DisplayAvatar(mClothingSet);
		
		// Clears the whole placement from the cart, so no unowned item stays priced for a slot now
		// empty.
		mClothingTagged.SetAllClothingAtPlacement(avatarPlacement, false);
		mClothingTagged[mClothingItem] = false;
		UpdateTotalCost();
	}
	
	/// <summary>
	/// Puts the info-panel item on in the preview, one item per placement, unless something worn
	/// hides that placement.
	/// </summary>
	void OnTryClick(GameObject sender)
	{
		AvatarPlacementModel avatarPlacement = mClothingItem.Placement;
		
		BetterList<AvatarClothingModel> concealingClothing;
		
		if (mClothingSet.IsPlacementConcealed(avatarPlacement, out concealingClothing)) {
			string extraText = "This clothing is concealed by:\n";
			
			// Joins the concealing names with newlines, none after the last: two items give
			// "A\nB".
			for (int i = 0; i < concealingClothing.size; ++i) {
				extraText += concealingClothing[i].Name;
				
				if (i < concealingClothing.size - 1) {
					extraText += "\n";
				}
			}
			
			GenericPopup.Show("Clothing Concealed", extraText, null);
			return;
		}
		
		
		mClothingSet.SetAllClothingAtPlacement(avatarPlacement, false);
		mClothingSet[mClothingItem] = true;
		
		// Wearing this item also hides any placements it covers.
		mClothingSet.ConcealPlacementsByClothing(mClothingItem);
		
		// Owned items change the saved set the same way; unowned ones are added to the cart below.
		if (PlayerManager.Instance.CurrentPlayer.Wardrobe[mClothingItem]) {
			mClothingReset.SetAllClothingAtPlacement(avatarPlacement, false);
			mClothingReset[mClothingItem] = true;
			mClothingReset.ConcealPlacementsByClothing(mClothingItem);
		}
		itemOnBtn.SetActiveRecursively(false);
		itemOffBtn.SetActiveRecursively(true);
		DisplayAvatar(mClothingSet);
		
		mClothingTagged.SetAllClothingAtPlacement(avatarPlacement, false);
		
		if (!PlayerManager.Instance.CurrentPlayer.Wardrobe[mClothingItem]) {
			mClothingTagged[mClothingItem] = true;
		}
		
		UpdateTotalCost();
	}
	
	/// <summary>
	/// Copies the saved set back into the preview, redraws, and empties the cart.
	/// </summary>
	void OnReset(GameObject sender)
	{
		mClothingReset.CopyTo(mClothingSet);
		SetInfoButtons();
		
		DisplayAvatar(mClothingSet);
		
		// A new set replaces the cart rather than clearing the old one.
		mClothingTagged = new AvatarClothingSet();
		UpdateTotalCost();
	}
	
	#region Item Display

	/// <summary>
	/// Same as ClearAvatarClothes, for the info-panel icon.
	/// </summary>
	void ClearDisplayedClothes(bool unloadImmediately = false)
	{
		if (infoItemIcon != null && infoItemIcon.mainTexture != null) {
			if (unloadImmediately) {
				DestroyImmediate(infoItemIcon.mainTexture);
			}
			else {
				Destroy(infoItemIcon.mainTexture);	
			}
			
			infoItemIcon.material = null;
			infoItemIcon.mainTexture = null;
			infoItemIcon.enabled = false;
		}
	}
	
	/// <summary>
	/// Combines the item's layers over the player's silhouette image; the result arrives in
	/// OnCombineItem.
	/// </summary>
	void DisplayItem(AvatarClothingModel clothingItem)
	{
		ClearDisplayedClothes();
		
		string[] textureNames;
		clothingItem.OrderedTextureNames(PlayerManager.Instance.CurrentPlayer.SilhouetteImageName, out textureNames);
		
		SingletonMonoBehaviour<DynamicTextureCombiner>.Instance.CombineTextures(textureNames, 
			PlayerManager.Instance.CurrentPlayer.SilhouetteImageName,
			OnCombineItem);
	}
	
	/// <summary>
	/// Like OnCombineAvatar, but without resizing the widget.
	/// </summary>
	void OnCombineItem(Texture2D combinedTexture, bool isFinal)
	{
		if (infoItemIcon != null) {
			if (infoItemIcon.mainTexture != null) {
				Destroy(infoItemIcon.mainTexture);
				infoItemIcon.material = null;
				infoItemIcon.mainTexture = null;
				infoItemIcon.enabled = false;				
			}
			
			infoItemIcon.enabled = true;
			infoItemIcon.material = null;
			infoItemIcon.mainTexture = combinedTexture;
		}
	}
	
	/// <summary>
	/// Sets which part of the icon shows: Hair or Facial shows u 0.3–0.7, v 0.5–0.9; Shoes shows u
	/// 0.2–0.8, v 0–0.6; any other placement shows the whole texture.
	/// </summary>
	void SetCategorySilhouette(string category)
	{
		Rect uvRect;
		uvRect = new Rect();
		
		if (category == "Hair" || category == "Facial") {
			uvRect.x = 0.3f;
			uvRect.y = 0.5f;
			uvRect.width = 0.4f;
			uvRect.height = 0.4f;
		}
		else if (category == "Shoes") {
			uvRect.x = 0.2f;
			uvRect.y = 0;
			uvRect.width = 0.6f;
			uvRect.height = 0.6f;	
		}
		else {
			uvRect.x = 0;
			uvRect.y = 0;
			uvRect.width = 1;
			uvRect.height = 1;
		}
		
		infoItemIcon.uvRect = uvRect;
	}
	
	#endregion
	
	/// <summary>
	/// Signature for cell click events, taking the cell's index.
	/// </summary>
	public delegate void OnCellClickDelegate(int index);
}

/// <summary>
/// One category button that reports its index when clicked and swaps its background when selected.
/// </summary>
public class DDAvatarCategoryCell : MonoBehaviour
{
	public int index;
	public AvatarCategoryModel category;
	public UILabel label;
	public UIDragPanelContents panelContents;
	
	bool mSelected;
	public GameObject selectedBackground;
	public GameObject unselectedBackground;
	
	void OnCategoryClick(GameObject sender)
	{
		// Invoking the event with no subscriber throws a NullReferenceException, so a listener
		// must be attached first.
		OnCellClick(index);
	}
	
	public event DDAvatar.OnCellClickDelegate OnCellClick;
	
	public bool Selected
	{
		get {
			return mSelected;
		}
		// Keeps exactly one of the two backgrounds active to match the selection.
		set {
			mSelected = value;
			NGUITools.SetActive(selectedBackground, mSelected);
			NGUITools.SetActive(unselectedBackground, !mSelected);
		}
	}
}
