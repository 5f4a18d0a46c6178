/*
 * Packs a downloaded sale image into the "SaleItem" atlas and records the image's name in a list
 * shared by all sale cells. Disabling the cell removes that name and unloads the file.
 */
using System.Collections.Generic;
using UnityEngine;
public class DDNewsCellSale : DDNewsCell {
	
	public UITexture _mainImage;
	/// <summary>
	/// The list is static, so names from every sale cell gather here until each cell is disabled.
	/// </summary>
	static BetterList<string> mSaleTextures = new BetterList<string>();
	
	protected override void UpdateDisplay ()
	{
		
	}
	
	public void OnImageDownload( Texture2D texture, object data, bool final )
	{		
		if( texture == null || !final )
		{
			return;
		}
		
		SingletonMonoBehaviour<DynamicTexturePacker>.Instance.AddTexture( _mainImage, texture, "SaleItem");
		// we added it to the atlas, we don't want to waste the space holding the original.
		ResourceManager.Instance.UnloadFile(texture.name,false);
		mSaleTextures.Add(texture.name);
		
		_mainImage.material = null;
        _mainImage.mainTexture = texture;
	}
	
	void CellClicked()
	{
		
	}
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
		//unload image 
		if (mMessage != null && _mainImage.mainTexture != null)
		{
			mSaleTextures.Remove(_mainImage.mainTexture.name);
			ResourceManager.Instance.UnloadFile(_mainImage.mainTexture.name, false);
			return;
		}
	}
}
