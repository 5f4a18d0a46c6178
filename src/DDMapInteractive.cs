/*
 * Creates a map figure for a folk from a prefab that is loaded once and cached in a static field.
 * The figure's texture is anchored at its bottom edge, uses a placeholder thumbnail chosen by the
 * player's ModelId, and is sized pixel-perfect. Returns null if instantiation fails or the
 * instance lacks the component.
 */
using UnityEngine;

public class DDMapInteractive : MonoBehaviour
{
	public UITexture texture;
	
	public UITexture shadow;
	
	public Collider clickCollider;
	
	static Object mPrefab = null;

	public FolkModel folk;
	
	public Texture2D[] placeholderThumbs;
	
	public static DDMapInteractive CreateInteractive(FolkModel folk)
	{
		if (mPrefab == null)
		{
			// The cache is shared by all calls, so only the first call loads from Resources.
			mPrefab = Resources.Load("Prefabs/Map/DDMapInteractive");
		}
		
		GameObject gameObject = Object.Instantiate (mPrefab) as GameObject;
		if (gameObject != null)
		{
			DDMapInteractive interactive = gameObject.GetComponent<DDMapInteractive>();
			if (interactive != null)
			{
				interactive.folk = folk;
				
				interactive.texture.pivot = UIWidget.Pivot.Bottom;
				interactive.texture.material = null;

				// "A" gives index 0, "B" gives 1, any other non-null id gives 2, and null gives 0.
				// placeholderThumbs therefore needs at least three entries.
				if (interactive.folk.Player.ModelId != null)
				{
					if (interactive.folk.Player.ModelId == "A")
					{
						interactive.texture.mainTexture = interactive.placeholderThumbs[0];
					}
					else if (interactive.folk.Player.ModelId == "B")
					{
						interactive.texture.mainTexture = interactive.placeholderThumbs[1];
					}
					else
					{
						interactive.texture.mainTexture = interactive.placeholderThumbs[2];
					}
				}
				else
				{
					interactive.texture.mainTexture = interactive.placeholderThumbs[0];
				}
				interactive.texture.MakePixelPerfect();
				
				return interactive;
			}
		}
		
		return null;
	}
}
