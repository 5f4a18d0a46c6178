/*
 * Queues requests to stack several named images into one texture, each request handled by a
 * TextureCombiner. A combiner finds every name in ResourceManager's BucketList and downloads the
 * file into the temporary cache when it is missing or older than the resource. It then decodes the
 * layers one by one, in order, and alpha-blends each over the last within a region set by a UV
 * rect. Update drives the queue: a queued combiner's placeholder goes to its callback with isFinal
 * false once loaded, while only the head combiner builds its result, delivered with isFinal true
 * as the head is removed. A static counter caps downloads across all combiners at five.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Security.Cryptography;
using System;
using System.IO;

public class DynamicTextureCombiner : SingletonMonoBehaviour<DynamicTextureCombiner> {
	
	/// <summary>
	/// isFinal is false for a placeholder and true for the combined result, which is null when no
	/// layer could be loaded.
	/// </summary>
	public delegate void OnCombineTextures(Texture2D combinedTexture, bool isFinal);

	/// <summary>
	/// Selects the whole image; cropping with it copies every pixel unchanged.
	/// </summary>
	public static Rect UNIT_UVRECT = new Rect(0, 0, 1, 1);

	public class TextureCombiner {
		/// <summary>
		/// One exists per requested name, plus one for the placeholder. LoadTexture fills resource,
		/// and ProcessTextureWhenReady polls itemState to learn when the file is on disk.
		/// </summary>
		private class TextureQueueItem {
			public string textureName = string.Empty;
			public ResourceModel resource = null;
			public TextureItemState itemState = TextureItemState.LoadingFile;
		}
		
		public enum CombinerState {NotStarted, InProgress, Finished};
		public enum PlaceholderStateEnum { NotRequested, NotReady, Ready, Used };
		
		private const int MAX_SIMULTANEOUS_DOWNLOADS = 5;
		
		private MonoBehaviour mParent;
		private OnCombineTextures mMainCallback;
		private Texture2D mCombinedTexture;
		/// <summary>
		/// A single scratch texture that LoadImage refills for every layer; CleanUp destroys it.
		/// </summary>
		private Texture2D mLoadedTexture;
		/// <summary>
		/// Row-major result pixels, mWidth per row. It stays null until the first layer is written,
		/// and DequeueNextTexture uses that null to tell whether anything loaded.
		/// </summary>
		private Color[] mCombinedColors;
		private Rect mUVRect;
		
		/// <summary>
		/// Crop size and origin come from the first layer; every later layer is read at these same
		/// pixel coordinates whatever its own size.
		/// </summary>
		private int mWidth = 0;
		private int mHeight = 0;
		private int mXStart = 0;
		private int mYStart = 0;
		private bool mCancelled = false;
		
		private CombinerState mState = CombinerState.NotStarted;
		
		private BetterList<TextureQueueItem> mTextureQueue = new BetterList<TextureQueueItem>();
		
		private TextureQueueItem mPlaceholderItem = null;
		private Texture2D mPlaceholderTexture = null;
		private PlaceholderStateEnum mPlaceholderState = PlaceholderStateEnum.NotRequested;
		
		/// <summary>
		/// Seconds waited before each layer of the combine is processed.
		/// </summary>
		private float mInterval = 0;

		private delegate void ErrorDelegate();
		private delegate void SuccessDelegate(TextureQueueItem textureItem, byte[] textureBytes);

		/// <summary>
		/// Only records the request: every item starts in LoadingFile, and nothing loads until
		/// GetPlaceholder or StartCombining runs.
		/// </summary>
		public TextureCombiner (string[] textureNames, string placeholder, float interval, Rect uvRect, MonoBehaviour parent, OnCombineTextures mainCallback)
		{
			mLoadedTexture = new Texture2D(1,1,TextureFormat.ARGB32, false);
			for (int i = 0; i < textureNames.Length; ++i) {
				TextureQueueItem newItem = new TextureQueueItem();
				newItem.textureName = textureNames[i];		
				mTextureQueue.Add(newItem);
			}
			mUVRect = uvRect;
			mParent = parent;
			mMainCallback = mainCallback;
			
			mPlaceholderItem = new TextureQueueItem();
			mPlaceholderItem.textureName = placeholder;
			
			mInterval = interval;
		}
		
		/// <summary>
		/// Static, so the MAX_SIMULTANEOUS_DOWNLOADS limit is shared by every combiner rather than
		/// kept per request.
		/// </summary>
		private static int mSimultaneousDownloadCount = 0;

		/// <summary>
		/// The placeholder is destroyed only while still Ready, meaning the callback never received
		/// it. The combined texture is destroyed only after a cancel, since otherwise Update hands
		/// it to the callback.
		/// </summary>
		public void CleanUp() {
			if (mLoadedTexture != null) {
				UnityEngine.Object.DestroyImmediate(mLoadedTexture);	
			}
			
			if (mPlaceholderTexture != null && mPlaceholderState == PlaceholderStateEnum.Ready) {
				UnityEngine.Object.DestroyImmediate(mPlaceholderTexture);
			}

			if (mCancelled && mCombinedTexture != null) {
				UnityEngine.Object.DestroyImmediate(mCombinedTexture);
			}
		}
		
		public void Cancel () {
			mCancelled = true;
			CleanUp();
		}
		
		public Texture2D CombinedTexture {
			get {
				return mCombinedTexture;
			}
		}
		
		public CombinerState State {
			get {
				return mState;
			}
		}
		
		public OnCombineTextures MainCallback {
			get {
				return mMainCallback;	
			}
		}
		
		public PlaceholderStateEnum PlaceholderState {
			get {
				return mPlaceholderState;		
			}
			
			set {
				mPlaceholderState = value;
			}
		}
		
		public Texture2D Placeholder {
			get {
				return mPlaceholderTexture;		
			}
		}
		
		/// <summary>
		/// Acts once per combiner. An empty name, or a lookup or download that fails, leaves the
		/// state at NotReady, so no placeholder is delivered; PlaceholderError swallows the
		/// failure.
		/// </summary>
		public void GetPlaceholder () {
			if (mPlaceholderState == PlaceholderStateEnum.NotRequested) {
				mPlaceholderState = PlaceholderStateEnum.NotReady;	
				if (mPlaceholderItem.textureName != string.Empty)
				{
					LoadTexture(mPlaceholderItem, PlaceholderError);
					ProcessTexture(mPlaceholderItem, PlaceholderError, LoadTextureForPlaceholder);
				}
			}		
		}
		
		/// <summary>
		/// All files are looked up and any downloads started at once, but layers are decoded and
		/// blended strictly in list order, one at a time, through DequeueNextTexture. A failed
		/// lookup here passes no error handler; ProcessTextureWhenReady later sees TextureError and
		/// skips that layer.
		/// </summary>
		public void StartCombining () {
			if (mState == CombinerState.NotStarted) {
				mState = CombinerState.InProgress;
				for (int i = 0; i < mTextureQueue.size; ++i) {
					LoadTexture(mTextureQueue[i], null);
				}
				DequeueNextTexture();		
			}
		}
		
		/// <summary>
		/// Chains itself as both the error and continuation path, so a failed layer is skipped and
		/// the next is taken. If no layer ever loaded, mCombinedColors stays null and the state
		/// reaches Finished with no combined texture.
		/// </summary>
		private void DequeueNextTexture () {
			if (mTextureQueue.size > 0) {
				TextureQueueItem item = mTextureQueue[0];
				mTextureQueue.RemoveAt(0);
				// On success, LoadTextureForCombining calls back into this method, so the chain
				// advances one layer per delay.
				mParent.StartCoroutine(DelayedProcessTexture(item, DequeueNextTexture, LoadTextureForCombining));
			} else if (mCombinedColors != null) {
				// Sized from the first layer's crop; for example, a 512 by 256 first layer with
				// the unit rect gives 512 by 256.
				mCombinedTexture = new Texture2D(mWidth, mHeight, TextureFormat.ARGB32, false);
				mCombinedTexture.SetPixels(mCombinedColors);
				mCombinedTexture.Apply(false);
				mState = CombinerState.Finished;
			} else {
				mState = CombinerState.Finished;
			}
		}
		
		private System.Collections.IEnumerator DelayedProcessTexture (TextureQueueItem textureItem, ErrorDelegate onError, SuccessDelegate onSuccess){
			yield return new WaitForSeconds(mInterval);
			ProcessTexture(textureItem, onError, onSuccess);
		}
		
		/// <summary>
		/// Searches the BucketList linearly for an exact name. A matching file in the temporary
		/// cache at Location/Name is reused unless it is older than the resource's LastModified.
		/// Otherwise a download coroutine starts, and the item stays in LoadingFile until that
		/// coroutine ends.
		/// </summary>
		private void LoadTexture (TextureQueueItem textureItem, ErrorDelegate onError)
		{
			BetterList<ResourceModel> backPackResources = SingletonMonoBehaviour<ResourceManager>.Instance.BucketList;
			bool resourceFound = false;
			for (int i = 0; i < backPackResources.size; ++i){

				textureItem.resource = backPackResources[i];
				if (textureItem.resource.Name == textureItem.textureName){
					resourceFound = true;
					break;
				}
			}

			if (resourceFound == false){
				textureItem.itemState = TextureItemState.TextureError;
				// onError runs synchronously here, before the caller goes on to ProcessTexture.
				if (onError != null)
					onError();
				return;
			}

			string filePath = Application.temporaryCachePath + "/" + textureItem.resource.Location + "/" + textureItem.resource.Name;
			if (System.IO.File.Exists(filePath) == false || System.IO.File.GetLastWriteTime(filePath) < textureItem.resource.LastModified) {
				mParent.StartCoroutine(DownloadFile(textureItem, onError));
			} else {
				textureItem.itemState = TextureItemState.FileReady;
			}
		}

		private System.Collections.IEnumerator DownloadFile (TextureQueueItem textureItem, ErrorDelegate onError) {
			// Polls every frame for a free slot among the five shared downloads.
			while (mSimultaneousDownloadCount >= MAX_SIMULTANEOUS_DOWNLOADS) {
				yield return new WaitForEndOfFrame(); //wait until it is our turn to download
			}
			++mSimultaneousDownloadCount;

			HTTP.Request getDate = SingletonMonoBehaviour<ResourceManager>.Instance.GetDateRequest();
			getDate.Send();
			while (getDate.isDone == false) {
				yield return new WaitForEndOfFrame();
			}
			// Uses the server's Date header when the date request succeeds, and otherwise local
			// UTC time in RFC 1123 form. The same string both signs the request and is sent as its
			// Date header.
			string awsDateString = getDate.exception == null ? getDate.response.GetHeader("DATE") : System.DateTime.Now.ToUniversalTime().ToString("r");
		
			string url = string.Empty;
			string authorization = string.Empty;
			SingletonMonoBehaviour<ResourceManager>.Instance.GetAWSStrings(textureItem.resource, awsDateString, out url, out authorization);

			HTTP.Request request = new HTTP.Request ("GET", url);
			request.enableCookies = false;
			request.SetHeader ("Authorization", authorization);
			request.SetHeader ("Date", awsDateString);

			int maxRetries = 5;
			// The same request is resent up to five times; only a status 200 without an exception
			// ends the loop early.
			for (int i = 0; i < maxRetries; ++i) {
				request.Send();
				Debug.Log("[" + System.DateTime.Now + "] Starting Download: " + textureItem.resource.Name);
				while(request.isDone == false) {
					yield return new WaitForEndOfFrame();
				}
				Debug.Log("[" + System.DateTime.Now + "] Finished Download: " + textureItem.resource.Name);
				if(request.exception == null) {
					if(request.response.status == 200) {
						break;
					}
				}
				else {
					Debug.Log("Error Getting Resource: " + request.exception.Message);
				}
				
				// After the fifth failed attempt (i == 4), the item is marked TextureError, the
				// error handler runs and the download slot is released.
				if (i == maxRetries - 1) {
					textureItem.itemState = TextureItemState.TextureError;
					if (onError != null) {
						onError();
					}
					--mSimultaneousDownloadCount;
					yield break;
				}
			}

			FileStream file = null;
			// Creates the Location subfolder so that File.Create can write into it.
			if (Directory.Exists(Application.temporaryCachePath + "/" + textureItem.resource.Location) == false) {
				Directory.CreateDirectory(Application.temporaryCachePath + "/" + textureItem.resource.Location);
			}
			try {
				file = File.Create(Application.temporaryCachePath + "/" + textureItem.resource.Location + "/" + textureItem.resource.Name);
			}
			catch (Exception ex) {
				NGUIDebug.Log(ex.Message);
				textureItem.itemState = TextureItemState.TextureError;				
				if (onError != null) {
					onError();
				}	
				--mSimultaneousDownloadCount;
				yield break;
			}

			byte[] data = request.response.Bytes;
			file.Write(data, 0, data.Length);
			file.Close();
			
			// Setting FileReady is what releases the ProcessTextureWhenReady loop waiting on this
			// item.
			textureItem.itemState = TextureItemState.FileReady;
			--mSimultaneousDownloadCount;
		}
		
		private void ProcessTexture (TextureQueueItem textureItem, ErrorDelegate onError, SuccessDelegate onSuccess)
		{
			mParent.StartCoroutine(ProcessTextureWhenReady(textureItem, onError, onSuccess));
		}
		
		/// <summary>
		/// Waits frame by frame while the item is still loading. Only FileReady leads to reading
		/// the whole file and passing its bytes to onSuccess; TextureError or any other state runs
		/// onError.
		/// </summary>
		private System.Collections.IEnumerator ProcessTextureWhenReady (TextureQueueItem textureItem, ErrorDelegate onError, SuccessDelegate onSuccess) {
			while (textureItem.itemState == TextureItemState.LoadingFile) {
				yield return new WaitForEndOfFrame();
			}
			
			if (textureItem.itemState != TextureItemState.FileReady) {
				if (onError != null)
					onError ();	
				yield break;
			}
			
			textureItem.itemState = TextureItemState.ProcessingTexture;
			
			FileStream file = null;
			try {
				file = File.OpenRead(Application.temporaryCachePath + "/" + textureItem.resource.Location + "/" + textureItem.resource.Name);
			}
			catch (Exception ex) {
				NGUIDebug.Log(ex.Message);			
				if (onError != null)
					onError();	
				yield break;
			}

			BinaryReader reader = new BinaryReader(file);
			textureItem.itemState = TextureItemState.TextureReady;				
			// The item is marked TextureReady before onSuccess runs, and the file is closed only
			// after onSuccess returns.
			onSuccess (textureItem, reader.ReadBytes((int)reader.BaseStream.Length));
			file.Close();
		}
		
		/// <summary>
		/// Does nothing, so a failed placeholder simply never reaches Ready.
		/// </summary>
		private void PlaceholderError () {
			return;
		}
		
		/// <summary>
		/// Dropped after a cancel or once combining has Finished, so a late placeholder never
		/// follows the final result.
		/// </summary>
		private void LoadTextureForPlaceholder(TextureQueueItem textureItem, byte[] textureBytes) {
			if (mCancelled)
				return;
			
			if (mState != CombinerState.Finished) {
				mPlaceholderTexture = new Texture2D(1,1,TextureFormat.ARGB32, false);
				mPlaceholderTexture.name = textureItem.textureName;
	    		mPlaceholderTexture.LoadImage(textureBytes);
				// An all-zero rect keeps the decoded image whole, and any other rect crops it,
				// with y counted from the bottom row as GetPixels orders rows. Example: a 256 by
				// 128 image with rect (0.5, 0, 0.5, 1) gives a 128 by 128 crop starting at x 128,
				// so source pixel (130, 5) lands at index 5 * 128 + 2 = 642.
				if (mUVRect.x != 0 ||  mUVRect.y != 0 ||  mUVRect.width != 0  ||  mUVRect.height != 0) {
					int imageWidth = mPlaceholderTexture.width;
					Color[] readPixels = mPlaceholderTexture.GetPixels();
					
					int width = (int)(mPlaceholderTexture.width * mUVRect.width);
					int height = (int)(mPlaceholderTexture.height * mUVRect.height);
					int xStart = (int)(mPlaceholderTexture.width * mUVRect.x);
					int yStart = (int)(mPlaceholderTexture.height * mUVRect.y);
					Color[] croppedPixels = new Color[width * height];
					for (int y = yStart, yEnd = yStart + height; y < yEnd; ++y) {
						int adjustedY = y - yStart;
						for (int x = xStart, xEnd = xStart + width; x < xEnd; ++x) {
							int adjustedX = x - xStart;
							croppedPixels[adjustedY * width + adjustedX] = readPixels[x + y * imageWidth];
						}
					}
					UnityEngine.Object.DestroyImmediate(mPlaceholderTexture);
					mPlaceholderTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
					mPlaceholderTexture.SetPixels(croppedPixels);
					mPlaceholderTexture.Apply(false);
				}
				// Update then passes it to the callback and marks it Used.
				mPlaceholderState = PlaceholderStateEnum.Ready;
			}
		}
		
		/// <summary>
		/// After a cancel, the chain simply stops here, because CancelCombine has already taken the
		/// combiner out of the queue.
		/// </summary>
		private void LoadTextureForCombining (TextureQueueItem textureItem, byte[] textureBytes) {
			if (mCancelled)
				return;
			
			mLoadedTexture.name = textureItem.textureName;
    		// LoadImage resizes the scratch texture to the decoded image, so WriteTexture reads
    		// its width afresh for every layer.
    		mLoadedTexture.LoadImage(textureBytes);
			WriteTexture();
			DequeueNextTexture();
		}
		
		/// <summary>
		/// The first layer is cropped and copied as the base. Each later layer is blended pixel by
		/// pixel, over the same region, onto what has been built so far.
		/// </summary>
		private void WriteTexture () {
			Color[] readPixels = mLoadedTexture.GetPixels();
			int imageWidth = mLoadedTexture.width;
			if (mCombinedColors == null) {
				mWidth = (int) (mLoadedTexture.width * mUVRect.width);
				mHeight = (int) (mLoadedTexture.height * mUVRect.height);
				mXStart = (int) (mLoadedTexture.width * mUVRect.x);
				mYStart = (int) (mLoadedTexture.height * mUVRect.y);
				mCombinedColors = new Color[mWidth * mHeight];
				for (int y = mYStart, yEnd = mYStart + mHeight; y < yEnd; ++y) {
					int adjustedY = y - mYStart;
					for (int x = mXStart, xEnd = mXStart + mWidth; x < xEnd; ++x) {
						int adjustedX = x - mXStart;
						mCombinedColors[adjustedY * mWidth + adjustedX] = readPixels[x + y * imageWidth];
					}
				}
			} else {
				for (int y = mYStart, yEnd = mYStart + mHeight; y < yEnd; ++y) {
					int adjustedY = y - mYStart;
					for (int x = mXStart, xEnd = mXStart + mWidth; x < xEnd; ++x) {
						int adjustedX = x - mXStart;
						Color cLoaded = readPixels[x + y * imageWidth];
						// Fully transparent pixels leave the base untouched; skipping them also
						// keeps cCombined.a above zero for the division below.
						if (cLoaded.a > 0) {
							int index = adjustedX + adjustedY * mWidth;
							Color cSaved = mCombinedColors[index];
							
							// Over blending: the result alpha is 1 - (1 - a1)(1 - a2), and the
							// color mixes by the share of that alpha the new layer supplies.
							// Example: new alpha 0.5 over base alpha 1 gives alpha 1 and factor
							// 0.5, an even mix; new alpha 0.5 over base alpha 0 gives alpha 0.5
							// and factor 1, the new color alone.
							Color cCombined = new Color(0,0,0,1 - (1 - cLoaded.a) * (1 - cSaved.a));
							float factor = cLoaded.a / cCombined.a;
							for (int i = 0; i < 3; ++i) {
								cCombined[i] = factor * cLoaded[i] + (1 - factor) * cSaved[i];
							}
							mCombinedColors[index] = cCombined;	
						}	
					}
				}
			}
		}
		
		/// <summary>
		/// An item moves from LoadingFile to FileReady, ProcessingTexture and TextureReady, or to
		/// TextureError on failure.
		/// </summary>
		private enum TextureItemState {
			LoadingFile,
			FileReady,
			ProcessingTexture,
			TextureReady,
			TextureError
		}
		
	}
	
	/// <summary>
	/// Nothing starts until ResourceManager reports its file list ready, since LoadTexture looks
	/// names up in BucketList.
	/// </summary>
	void Update () {
		if (SingletonMonoBehaviour<ResourceManager>.Instance.FileListInitialized) {
			if (mCombinerQueue.size > 0) {
				for (int i = 0; i < mCombinerQueue.size; ++i) {
					TextureCombiner item = mCombinerQueue[i];
					// Placeholders for every queued combiner load side by side. A Ready one is
					// delivered once and marked Used, so CleanUp keeps it.
					if (item.PlaceholderState == TextureCombiner.PlaceholderStateEnum.NotRequested) {
						item.GetPlaceholder();	
					} else if (item.PlaceholderState == TextureCombiner.PlaceholderStateEnum.Ready) {
						item.MainCallback(item.Placeholder, false);
						item.PlaceholderState = TextureCombiner.PlaceholderStateEnum.Used;
					}
				}
	
				// Only the head combines, so results arrive in request order.
				TextureCombiner firstItem = mCombinerQueue[0];
				if (firstItem.State == TextureCombiner.CombinerState.NotStarted) {
					firstItem.StartCombining();	
				} else if (firstItem.State == TextureCombiner.CombinerState.Finished) {
					// The head is removed and cleaned up before its callback. A Ready placeholder
					// is delivered by the loop above first, so the placeholder callback always
					// precedes the final one.
					mCombinerQueue.RemoveAt(0);	
					firstItem.CleanUp();
					firstItem.MainCallback(firstItem.CombinedTexture, true);
				}	
			}
		}
	}

	BetterList<TextureCombiner> mCombinerQueue = new BetterList<TextureCombiner>();
	
	protected override void Init () {
		
	}
	
	/// <summary>
	/// Defaults to a zero interval and the whole-image rect; the overloads differ only in what they
	/// pass to TextureCombiner.
	/// </summary>
	public void CombineTextures (string [] textureNames, string placeholder, OnCombineTextures onCombineTextures) {
		TextureCombiner combiner = new TextureCombiner(textureNames, placeholder, 0, UNIT_UVRECT, this, onCombineTextures);
		mCombinerQueue.Add(combiner);
	}
	
	public void CombineTextures (string [] textureNames, string placeholder, OnCombineTextures onCombineTextures, Rect uvRect) {
		TextureCombiner combiner = new TextureCombiner(textureNames, placeholder, 0, uvRect, this, onCombineTextures);
		mCombinerQueue.Add(combiner);
	}
	
	public void CombineTextures (string [] textureNames, string placeholder, OnCombineTextures onCombineTextures, Rect uvRect, float interval) {
		TextureCombiner combiner = new TextureCombiner(textureNames, placeholder, interval, uvRect, this, onCombineTextures);
		mCombinerQueue.Add(combiner);
	}

	/// <summary>
	/// Matches by delegate equality, cancelling and removing every matching request; --i revisits
	/// the index that the removal shifted into. Removed requests get no further callbacks from
	/// Update.
	/// </summary>
	public void CancelCombine (OnCombineTextures onCombineTextures) {
		for (int i = 0; i < mCombinerQueue.size; ++i) {
			if (mCombinerQueue[i].MainCallback == onCombineTextures) {
				mCombinerQueue[i].Cancel();
				mCombinerQueue.RemoveAt(i);
				--i;
			}
		}
	}
}
