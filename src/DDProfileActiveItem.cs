/*
 * Shows one active buff as a row in the profile's buff grid. SetBuff names the row and starts
 * loading its icon. Update counts down to expiry every frame. OnDestroy unloads the icon image.
 */
using UnityEngine;

public class DDProfileActiveItem : MonoBehaviour 
{
	public UILabel nameLabel;
	public UILabel durationLabel;
	public UITexture iconTexture;
	
	private BuffModel mBuff;
	
	private void OnDestroy()
	{
		if (mBuff != null)
		{
			// Only a row that received a buff has an image to unload.
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mBuff.Item.Image, false, null);
		}
	}
	
	private void Update()
	{
		if (mBuff != null)
		{
			if (mBuff.IsActive)
			{
				// Remaining time against local time. With 1 h 5 min 9 s left, this shows
				// "1:05:09".
				System.TimeSpan  timer = mBuff.Expiration - System.DateTime.Now;
				durationLabel.text = timer.Hours.ToString() + ":" + timer.Minutes.ToString("00") + ":" + timer.Seconds.ToString("00");
			}
			else
			{
				durationLabel.text = "Expired";
			}
		}
	}
	
	public void SetBuff(BuffModel buff)
	{
		mBuff = buff;
		nameLabel.text = buff.Item.Name;
		
		// The stored data is iconTexture, which OnLoadBuffItem receives back. The other two paths
		// are a placeholder image and a folder.
		SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(buff.Item.Image,"Textures/Market/Placeholder/itm_placeholder", "Textures/Market",OnLoadBuffItem,iconTexture, false);
	}
	
	private void OnLoadBuffItem(Texture2D responce,object storedData,bool final)
	{
		if (responce != null)
		{
			UITexture texture = (UITexture)storedData;
			texture.material = null;
			texture.mainTexture = responce;
			// A null texture leaves the icon unchanged. A loaded one is resized to its pixel size.
			texture.MakePixelPerfect();
		}
	}
}
