/*
 * Packs textures into shared 1024x1024 atlases kept per group name and points NGUI UITexture
 * widgets at their cell through a UV rect. AddTexture takes either a loaded Texture2D or a path
 * that ResourceManager loads and hands to a callback. A name already packed in the group is reused
 * and its use count raised. Placement tries a free cell, then a cell with zero users, then a new
 * atlas. Pixel writes collect in dirtyAtlas and are uploaded in LateUpdate; removals lower counts,
 * may destroy atlases and schedule a delayed asset unload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynamicTexturePacker : SingletonMonoBehaviour<DynamicTexturePacker> {

	/// <summary>
	/// Group name to its atlases in creation order.
	/// </summary>
	private Dictionary<string, List<AtlasProperties>> atlasDictionary;

	private List<Texture2D> dirtyAtlas;

	/// <summary>
	/// One atlas cell: pos is its pixel offset from the atlas's bottom-left corner, size is the
	/// texture drawn there, and isUsedCount is the number of requests sharing it; a count of zero
	/// makes the cell reusable.
	/// </summary>
	private class TextureProperties {
		public string textureName;
		public Vector2 pos;
		public Vector2 size;
		public int isUsedCount;
	}

	/// <summary>
	/// allocatedSize is the cell size fixed at creation, sizeCount is the number of cells along x
	/// and y, and maxCount is their product; only atlases with isReadable set get new pixels.
	/// </summary>
	private class AtlasProperties {
		public Texture2D atlas;
		public Material material;
		public List<TextureProperties> containedTextures;
		public int maxCount;
		public Vector2 sizeCount;
		public Vector2 allocatedSize;
		public bool isReadable;
	}

	/// <summary>
	/// Request context passed to ResourceManager as storedData and read back in the load callback.
	/// </summary>
	private class TextureNamePackage {
		public UITexture uiTexture;
		public string groupName;
		public Vector2 allocationSize;
	}

	/// <summary>
	/// Uploads each written atlas once per frame, however many SetPixels calls hit it; mipmaps are
	/// not rebuilt, as the atlases are created without them.
	/// </summary>
	private void LateUpdate() {
		int i = 0;
		int j = dirtyAtlas.Count;

		while( i < j )
		{
			dirtyAtlas[ i ].Apply( false );
			i++;
		}

		dirtyAtlas.Clear();
	}

	protected override void Init() {
		atlasDictionary = new Dictionary<string, List<AtlasProperties>>();

		dirtyAtlas = new List<Texture2D>();
	}

	public void WriteTexture(Texture2D atlasTexture, Texture2D texture, Vector2 offset) {
		atlasTexture.SetPixels( ( int ) offset.x, ( int ) offset.y, texture.width, texture.height, texture.GetPixels( 0, 0, texture.width, texture.height ) );

		// Listed once, so LateUpdate applies each atlas a single time; the new pixels show only
		// after that.
		if( !dirtyAtlas.Contains( atlasTexture ) )
		{
			dirtyAtlas.Add( atlasTexture );
		}
	}

	private void AssignTexture(UITexture uiTexture, Texture2D texture, TextureProperties textureProp, Material material) {
		if (uiTexture == null) {
			return;
		}
		// Example: pos (256,256) and size (200,100) in a 1024 atlas give the rect (0.25, 0.25,
		// 0.195, 0.098).
		Rect uvRect = new Rect(
			textureProp.pos.x / texture.width,
			textureProp.pos.y / texture.height,
			textureProp.size.x / texture.width,
			textureProp.size.y / texture.height
		);

		uiTexture.material = material;
		uiTexture.mainTexture = texture;
		uiTexture.uvRect = uvRect;
		uiTexture.MakePixelPerfect();

	}

	private AtlasProperties CreateNewAtlas(Vector2 textureSize) {
		AtlasProperties newAtlasProp = new AtlasProperties();
		newAtlasProp.allocatedSize = textureSize;
		newAtlasProp.containedTextures = new List<TextureProperties>();
		newAtlasProp.atlas = new Texture2D( 1024, 1024, TextureFormat.RGBA32, false );

		// Example: cells of 300x200 give sizeCount (3,5), from floor(1024/300) and
		// floor(1024/200), and maxCount 15.
		newAtlasProp.sizeCount = new Vector2( Mathf.FloorToInt( 1024f / textureSize.x ), Mathf.FloorToInt( 1024f / textureSize.y ) );
		newAtlasProp.maxCount = ( int ) ( newAtlasProp.sizeCount.x * newAtlasProp.sizeCount.y );

		newAtlasProp.material = new Material( Shader.Find( "Unlit/Transparent Colored" ) );

		newAtlasProp.isReadable = true;

		return newAtlasProp;
	}

	/// <summary>
	/// The first matching name in any atlas wins; a hit raises the use count and assigns the
	/// widget. An unknown group gets an empty list here, which AddTexture needs before it indexes
	/// atlasDictionary.
	/// </summary>
	private bool ContainsTexure(UITexture uiTexture, string name, string groupName) {
		if( atlasDictionary.ContainsKey( groupName ) == false )
		{
			atlasDictionary.Add( groupName, new List<AtlasProperties>() );
			return false;
		}

		List<AtlasProperties> atlasList = atlasDictionary[ groupName ];

		int atlasIdx = 0;
		int atlasMax = atlasList.Count;

		while( atlasIdx < atlasMax )
		{
			List<TextureProperties> textureProperties = atlasList[ atlasIdx ].containedTextures;

			int containIdx = 0;
			int containMax = textureProperties.Count;

			while( containIdx < containMax )
			{
				TextureProperties textureProp = textureProperties[ containIdx ];

				if (textureProp.textureName == name) {
					textureProp.isUsedCount++;
					AssignTexture (uiTexture, atlasList[ atlasIdx ].atlas, textureProp, atlasList[ atlasIdx ].material);
					return true;
				}

				containIdx++;
			}

			atlasIdx++;
		}

		return false;
	}

	/// <summary>
	/// Walks the group's readable atlases in order. In one that is not yet full it takes the next
	/// free cell; in a full one it takes the first cell with zero users. If no atlas yields a cell,
	/// a new atlas sized by allocationSize takes the texture at the origin.
	/// </summary>
	public void AddTexture( UITexture uiTexture, Texture2D texture, string groupName, Vector2 allocationSize ) {
		if( ContainsTexure( uiTexture, texture.name, groupName ) == false )
		{
			List<AtlasProperties> atlasList = atlasDictionary[ groupName ];

			int atlasIdx = 0;
			int atlasMax = atlasList.Count;

			// loop all atlas containing this group
			while( atlasIdx < atlasMax )
			{
				// test if the atlas is still readble
				if( atlasList[ atlasIdx ].isReadable )
				{
					List<TextureProperties> textures = atlasList[ atlasIdx ].containedTextures;

					// check if have space...
					if (textures.Count < atlasList[ atlasIdx ].maxCount)
					{
						AtlasProperties atlasProps = atlasList[atlasIdx];
						// Cells fill a column before moving right. Example: with 256x256 cells
						// sizeCount.y is 4, so Count 5 lands at column floor(5/4)=1, row 5%4=1,
						// pixel (256,256).
						Vector2 atlasPosition = new Vector2(Mathf.FloorToInt(textures.Count / atlasProps.sizeCount.y) * atlasProps.allocatedSize.x, (textures.Count % atlasProps.sizeCount.y) * atlasProps.allocatedSize.y);

						// prepair data
						TextureProperties textureProperties = new TextureProperties();
						textureProperties.isUsedCount = 1;
						textureProperties.pos = atlasPosition;
						textureProperties.textureName = texture.name;
						textureProperties.size = new Vector2( texture.width, texture.height );

						// write texture with given data into specific position of the atlas
						WriteTexture( atlasList[ atlasIdx ].atlas, texture, atlasPosition );
						AssignTexture(uiTexture, atlasList[ atlasIdx ].atlas, textureProperties, atlasProps.material);

						// add texture also into dictionary for recognize overlaps
						textures.Add(textureProperties);

						return;
					}
					else
					{
						// if not, test if we can overwrite unused textures
						int texIdx = 0;
						// A reused cell keeps its pos; only its name, count and size change.
						int texMax = textures.Count;

						while (texIdx < texMax)
						{
							if (textures[texIdx].isUsedCount == 0)
							{
								// prepair data
								textures[texIdx].textureName = texture.name;
								textures[texIdx].isUsedCount++;
								textures[texIdx].size = new Vector2( texture.width, texture.height );

								// write texture with given data into specific position of the atlas
								WriteTexture( atlasList[ atlasIdx ].atlas, texture, textures[ texIdx ].pos );
								AssignTexture(uiTexture, atlasList[ atlasIdx ].atlas, textures[ texIdx ], atlasList[ atlasIdx ].material);

								return;
							}

							texIdx++;
						}
					}
				}

				atlasIdx++;
			}

			AtlasProperties newAtlasProp = CreateNewAtlas( allocationSize );
			newAtlasProp.atlas.name = "Atlas_" + groupName;

			DebugUtils.PrintTextureMemoryInfo( newAtlasProp.atlas, true );

			TextureProperties newTextureProperties = new TextureProperties();
			newTextureProperties.isUsedCount = 1;
			newTextureProperties.pos = Vector2.zero;
			newTextureProperties.textureName = texture.name;
			newTextureProperties.size = new Vector2( texture.width, texture.height );

			newAtlasProp.containedTextures.Add( newTextureProperties );

			WriteTexture( newAtlasProp.atlas, texture, Vector2.zero );

			atlasList.Add( newAtlasProp );

			AssignTexture(uiTexture, newAtlasProp.atlas, newTextureProperties, newAtlasProp.material);
		}
	}

	public void AddTexture(UITexture uiTexture, Texture2D texture, string groupName) {
		Vector2 allocationSize = new Vector2( texture.width, texture.height );
		AddTexture( uiTexture, texture, groupName, allocationSize );
	}
	
	public void AddTexture(UITexture uiTexture, string path, string groupName) {
		AddTexture (uiTexture, path, groupName, string.Empty);
	}

	public void AddTexture(UITexture uiTexture, string path, string groupName, string placeholderName) {
		// The name is the text after the last '/' and the folder is the text before it, so
		// 'ui/icons/star' gives 'star' and 'ui/icons'. Without a '/', the whole path is the name
		// and the folder is empty.
		string name = path.Substring( path.LastIndexOf( '/' ) + 1 );

		if( ContainsTexure( uiTexture, name, groupName ) == false )
		{
			TextureNamePackage package = new TextureNamePackage();
			package.uiTexture = uiTexture;
			package.groupName = groupName;

			// Loads only when the name is not packed yet, since a hit was already assigned by
			// ContainsTexure.
			ResourceManager.Instance.LoadFile( name, placeholderName, path.Substring( 0, Mathf.Max( path.LastIndexOf( '/' ), 0 ) ), OnTextureDownloaded, package );
		}
	}

	private void OnTextureDownloaded(Texture2D texture, object storedData, bool final) {
		if( texture != null )
		{
			TextureNamePackage package = ( TextureNamePackage ) storedData;

			// When the name is already packed, AddTexture only raises its count, so decrementing
			// first keeps the count unchanged. RewriteTexture then copies the delivered pixels
			// into every readable cell of that name, which that path of AddTexture does not do.
			RemoveTexture( texture.name, package.groupName, false );
			AddTexture( package.uiTexture, texture, package.groupName );
			RewriteTexture( texture, package.groupName );

			// After the last delivery the loaded file is released, its pixels now living in the
			// atlas.
			if( final )
			{
				ResourceManager.Instance.UnloadFile( texture.name, false );
			}
		}
	}

	private void OnTextureDownloadedWithAllocation(Texture2D texture, object storedData, bool final) {
		if( texture != null )
		{
			TextureNamePackage package = ( TextureNamePackage ) storedData;

			RemoveTexture( texture.name, package.groupName, false );
			// Unlike OnTextureDownloaded, a new atlas here uses the requested allocation size.
			AddTexture( package.uiTexture, texture, package.groupName, package.allocationSize );
			RewriteTexture( texture, package.groupName );

			if( final )
			{
				ResourceManager.Instance.UnloadFile( texture.name, false );
			}
		}
	}

	private void RewriteTexture(Texture2D texture, string groupName) {
		if( atlasDictionary.ContainsKey( groupName ) == false )
		{
			return;
		}

		foreach( AtlasProperties atlasProps in atlasDictionary[ groupName ] )
		{
			if( atlasProps.isReadable )
			{
				foreach( TextureProperties textureProp in atlasProps.containedTextures )
				{
					if( textureProp.textureName == texture.name )
					{
						WriteTexture( atlasProps.atlas, texture, textureProp.pos );
					}
				}
			}
		}
	}

	public void AddTexture(UITexture uiTexture, string path, string groupName, Vector2 allocationSize ) {
		string name = path.Substring( path.LastIndexOf( '/' ) + 1 );

		if( ContainsTexure( uiTexture, name, groupName ) == false )
		{
			TextureNamePackage package = new TextureNamePackage();
			package.uiTexture = uiTexture;
			package.groupName = groupName;
			package.allocationSize = allocationSize;

			ResourceManager.Instance.LoadFile( name, string.Empty, path.Substring( 0, Mathf.Max( path.LastIndexOf( '/' ), 0 ) ), OnTextureDownloadedWithAllocation, package );
		}
	}
	
	/// <summary>
	/// Lowers the count of every cell with this name across the group's atlases. A later scan can
	/// destroy atlases left without users, and the group is dropped once its list is empty.
	/// </summary>
	public void RemoveTexture(string textureName, string groupName, bool unloadImmediately = false) {
		if (atlasDictionary.ContainsKey(groupName)) {
			List<AtlasProperties> atlasList = atlasDictionary[ groupName ];
			int idx = 0;
			int max = atlasList.Count;

			while (idx < max)
			{
				List<TextureProperties> textures = atlasList[idx].containedTextures;
				int subIdx = 0;
				int subMax = textures.Count;

				while (subIdx < subMax)
				{
					TextureProperties props = textures[subIdx];
					if (props.textureName == textureName)
					{
						props.isUsedCount--;
					}
					subIdx++;
				}

				idx++;
			}

			// Scanning runs from the end so that removing an atlas does not shift those still to
			// visit. An atlas is destroyed when none of its cells has a positive count.
			for (int i = atlasList.Count - 1; i > 0; i--)
			{
				List<TextureProperties> textures = atlasList[i].containedTextures;
				bool areEmpty = true;

				int j = 0;
				int jMax = textures.Count;
				
				while (j < jMax)
				{
					TextureProperties props = textures[j];
					if (props.isUsedCount > 0)
					{
						areEmpty = false;
					}
					
					j++;
				}

				if (areEmpty)
				{
					GameObject.Destroy(atlasList[i].atlas);
					DebugUtils.PrintTextureMemoryInfo(atlasList[i].atlas, false);
					atlasList[i].atlas = null;
					atlasList.Remove(atlasList[i]);
				}
			}

			UnloadUnusedAssets( unloadImmediately );

			if (atlasList.Count == 0)
			{
				atlasDictionary[groupName] = null;
				atlasDictionary.Remove(groupName);
			}
		}
	}

	public void RemoveTexture(Texture2D texture, string groupName, bool unloadImmediately = false) {
		RemoveTexture (texture.name, groupName, unloadImmediately);
	}

	/// <summary>
	/// Destroys every atlas of the group whatever its use counts, then removes the group and
	/// schedules an unload.
	/// </summary>
	public void RemoveGroup(string groupName, bool unloadImmediately = false) {
		if( atlasDictionary.ContainsKey( groupName ) )
		{
			List<AtlasProperties> atlasList = atlasDictionary[ groupName ];

			for (int i = atlasList.Count - 1; i >= 0; i--)
			{
				GameObject.Destroy(atlasList[ i ].atlas);
				DebugUtils.PrintTextureMemoryInfo(atlasList[i].atlas, false);
				atlasList[i].atlas = null;
			}

			atlasList.Clear();

			if (atlasList.Count == 0)
			{
				atlasDictionary[groupName] = null;
				atlasDictionary.Remove(groupName);
			}

			UnloadUnusedAssets( unloadImmediately );
		}
	}

	public void MakeUnreadable( string groupName  )
	{
		if (atlasDictionary.ContainsKey(groupName)) {
			List<AtlasProperties> atlasList = atlasDictionary[ groupName ];

			for (int i = atlasList.Count - 1; i > 0; i--)
			{
				if( atlasList[ i ].isReadable )
				{
					// Apply(false, true) uploads the atlas and frees its CPU copy, after which
					// SetPixels no longer works. isReadable is therefore cleared, which keeps
					// placement and RewriteTexture away from it.
					atlasList[ i ].atlas.Apply( false, true );
					atlasList[ i ].isReadable = false;
				}
			}
		}
	}

	/// <summary>
	/// Set while an unload coroutine waits; requests arriving during that wait are dropped, not
	/// queued.
	/// </summary>
	private bool mUnloadingResources = false; 

	private void UnloadUnusedAssets( bool unloadImmediately ) {
		// Coroutines cannot start on an inactive GameObject, so the request is skipped in that
		// case.
		if( gameObject.active )
		{
			StartCoroutine( DelayedUnloadUnusedAssets( unloadImmediately ) );
		}
	}

	private IEnumerator DelayedUnloadUnusedAssets( bool unloadImmediately ) {
		if( mUnloadingResources == true )
		{
			yield break;
		}

		mUnloadingResources = true;

		// Waiting to the end of the frame lets this frame's Destroy calls take effect. The
		// three-second wait lets several removals share one Resources.UnloadUnusedAssets call.
		if( unloadImmediately )
		{
			yield return new WaitForEndOfFrame();
		}
		else
		{
			yield return new WaitForSeconds( 3 );
		}

		Resources.UnloadUnusedAssets();

		Debug.Log( "UNLOADING UNUSED ASSETS" );

		mUnloadingResources = false;
	}
}
