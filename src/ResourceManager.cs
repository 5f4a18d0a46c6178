/*
 * Keeps a local disk and memory cache of textures mirrored from an S3 bucket and hands them to
 * callers through callbacks. Init pages through the bucket listing, one XML page per GetBucketList
 * run, following the last key as a marker until a page is not truncated. LoadFile waits for that
 * listing, then Load picks a fresh cached copy, a stale copy, a bundled Resources texture or a
 * placeholder, and queues a download when the cache is stale. Update works the download queue from
 * its head, where StartResourceDownload signs and sends the request and ResourceDownloadComplete
 * writes the bytes to disk and calls the waiting callbacks. Decoded textures are reference-counted
 * in mLoadedResources: loads, downloads and uploads add references, and UnloadFile releases them.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Ionic.Zlib;
using UnityEngine;

public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
{
	/*
	 * Private Properties
	 */
	private const int MAX_KEYS = 1000;
	/// <summary>
	/// Names both the bucket folder and the local cache subfolder for uploaded textures; the
	/// upload's bucket-list lookup matches Location against it.
	/// </summary>
	private const string CUSTOM_TEXTURES_FOLDER = "customtextures";
	
	/// <summary>
	/// Bucket requests put the bucket name in front of this host as a subdomain, while date probes
	/// GET the host's root only to read its Date header.
	/// </summary>
	private string mBaseUrl = "s3.amazonaws.com";
	private string mAccessKey = "YOUR_ACCESS_KEY";
	/// <summary>
	/// Used only as the HMAC key when signing; the access key is the part that travels in the
	/// Authorization header.
	/// </summary>
	private string mSecretKey = "YOUR_SECRET_KEY";
	/// <summary>
	/// Appears both in the request host and in the signed resource path, so both places get the
	/// same value.
	/// </summary>
	private string mBucketName = "sample-bucket";
	
	/// <summary>
	/// Holds the last object key the listing parser read. It is sent as the marker so the next page
	/// starts after it, and Init clears it so a new listing starts from the first key.
	/// </summary>
	private string mLastKeyValue = String.Empty;
	private string mSettingsName = "Architecture-PSC-Settings.plist";
	/// <summary>
	/// Key-to-string pairs read from the settings dict by ParseServerSettings.
	/// </summary>
	private Hashtable mServerList;
	
	private bool mServerInit = false;
	/// <summary>
	/// Becomes true only after the last listing page is parsed; LoadFile and LoadAllFiles poll it
	/// before resolving files.
	/// </summary>
	private bool mBucketInit = false;
	/// <summary>
	/// Collects entries from every listing page in listing order, plus entries added after
	/// successful uploads.
	/// </summary>
	private BetterList<ResourceModel> mBucketList = new BetterList<ResourceModel>();
	
	/// <summary>
	/// Lets only one delayed UnloadUnusedAssets pass be pending at a time.
	/// </summary>
	private bool mUnloadingResources = false;
	/// <summary>
	/// True from LoadAllFiles until LoadAll actually starts, so progress reads 0 while waiting for
	/// the listing or a player.
	/// </summary>
	private bool mLoadAllTriggered = false;
	/// <summary>
	/// Number of LoadAll files still outstanding; LoadAllCompleteness turns it into a fraction.
	/// </summary>
	private int mLoadAllCount = 0;
	
	/// <summary>
	/// Holds non-preloading downloads at indices 0 to mPreloadingStartIndex and preloading ones
	/// after them. Only the head is ever sent.
	/// </summary>
	private BetterList<ResourceDownloadModel> mDownloadQueue;
	/// <summary>
	/// Counts pause requests rather than holding a flag, so nested pauses need matching resumes.
	/// </summary>
	private int mPauseDownload;
	/// <summary>
	/// Index of the last entry in the priority block at the front of the queue; -1 means the block
	/// is empty.
	/// </summary>
	private int mPreloadingStartIndex = -1;
	
	/// <summary>
	/// Maps a file name to its decoded texture and the number of callers holding it.
	/// </summary>
	private Dictionary<string, LoadedResources> mLoadedResources = new Dictionary<string, LoadedResources>();
	private class LoadedResources
	{
		public Texture2D texture;
		public int count;
	}
	
	/*
	 * Delegates
	 */
	public delegate void UploadCompleteDelegate(Texture2D texture);
	private delegate void ResponseHandlerDelegate(HTTP.Response response);
	
	/*
	 * Constructor
	 */
	public ResourceManager(): base(){ }
	
	/// <summary>
	/// Any queued downloads are dropped when the queue is replaced, and a new listing is started
	/// from the first page.
	/// </summary>
	protected override void Init()
	{
		mLastKeyValue = string.Empty;
		mDownloadQueue = new BetterList<ResourceDownloadModel>();
		StartCoroutine(GetBucketList());

		Debug.Log("Local Cache Location: " + Application.temporaryCachePath);
	}
	
	private void OnApplicationPause(bool paused)
	{
		// On resume outside the loading and login scenes, Init runs again, which discards pending
		// downloads and relists the bucket.
		if(!paused && SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel != "LoadingScene" &&
			SingletonMonoBehaviour<SceneManager>.Instance.CurrentLevel != "LoginScene")
		{
			Init();
		}
	}
	
	/// <summary>
	/// Destroys every cached texture when this component goes away.
	/// </summary>
	protected override void OnDestroy()
	{
		foreach(string key in mLoadedResources.Keys)
		{
			Destroy(mLoadedResources[key].texture);
			mLoadedResources[key].texture = null;
		}
		mLoadedResources.Clear();
	}
	
	/*
	 * Public Properties
	 */
	public bool ServerListInitialized
	{
		get{ return mServerInit; }
	}

	public bool FileListInitialized
	{
		get{ return mBucketInit; }
	}
	
	/// <summary>
	/// Returns the same list instance this class appends to, not a copy.
	/// </summary>
	public BetterList<ResourceModel> BucketList
	{
		get{ return mBucketList; }
	}
	
	/*
	 * Public Methods
	 */
	public void UnloadFile(string fileName, bool unloadImmediately = false, ResourceDownloadModel.ResourceDownloadCallbackDelegate removeCallback = null)
	{
		// A cached file loses one reference, and its texture is destroyed only at zero. An
		// uncached file with a callback instead has that callback's requests removed from its
		// queued download.
		if(mLoadedResources.ContainsKey(fileName))
		{
			LoadedResources lr = mLoadedResources[fileName];
			// Example: two LoadTexture calls leave count 2; the first UnloadFile drops it to 1,
			// and the second reaches 0 and destroys the texture.
			lr.count--;
			if(lr.count == 0)
			{
				if(unloadImmediately)
				{
					DestroyImmediate(lr.texture);
				}
				else
				{
					Destroy(lr.texture);
				}
				DebugUtils.PrintTextureMemoryInfo(lr.texture, false);
				lr.texture = null;
				mLoadedResources.Remove(fileName);
			}
			// Scheduled on every release, even when the count stays above zero.
			UnloadUnusedAssets(unloadImmediately);
		}
		else if(removeCallback != null)
		{
			for(int i = 0; i < mDownloadQueue.size; i++)
			{
				ResourceDownloadModel downloadModel = mDownloadQueue[i];
				if(downloadModel.Name == fileName)
				{
					// Each request whose callback equals removeCallback is taken out of the
					// download for this file name.
					for(int b = 0; b < mDownloadQueue[i].ResponceRequests.size; b++)
					{
						if(downloadModel.ResponceRequests[b].OnComplete == removeCallback)
						{
							downloadModel.ResponceRequests.RemoveAt(b);
							if(downloadModel.ResponceRequests.size == 0)
							{
								// With no requests left, the download is not cancelled. It is
								// demoted to a preload at the tail, so it still refreshes the disk
								// cache behind priority work.
								downloadModel.Preloading = true;
								mDownloadQueue.RemoveAt(i);
								mDownloadQueue.Add(downloadModel);
								break;
							}
							else
							{
								// RemoveAt shifts the next request into slot b, so b is stepped
								// back to examine that slot on the next pass.
								b--;
							}
						}
					}
					break;
				}
			}
		}
	}
	
	private void UnloadUnusedAssets(bool unloadImmediately)
	{
		// Coroutines can only start on an active object, so an inactive manager schedules no
		// unload.
		if(gameObject.active)
		{
			StartCoroutine(DelayedUnloadUnusedAssets(unloadImmediately));
		}
	}
	
	private IEnumerator DelayedUnloadUnusedAssets(bool unloadImmediately)
	{
		// A pending pass absorbs further requests; it unloads everything unused once it runs.
		if(mUnloadingResources)
		{
			yield break;
		}
		mUnloadingResources = true;
		// The immediate path waits only until the end of the frame, after this frame's Destroy
		// calls have taken effect. The other path waits 3 seconds, so bursts of releases share one
		// pass.
		if(unloadImmediately)
		{
			yield return new WaitForEndOfFrame();
		}
		else
		{
			yield return new WaitForSeconds(3f);
		}
		Resources.UnloadUnusedAssets();
		mUnloadingResources = false;
	}
	
	/// <summary>
	/// A bundled texture found in Resources is handed to the callback at once, then Load resolves
	/// the file against the bucket listing. The callback's third argument tells whether a call is
	/// the last one this request will get.
	/// </summary>
	public void LoadFile(string fileName, string placeHolderName, string localPath, ResourceDownloadModel.ResourceDownloadCallbackDelegate onComplete, System.Object storedData = null, bool preloading = false)
	{
		if(onComplete != null)
		{
			string path = string.Empty;
			if(!string.IsNullOrEmpty(localPath))
			{
				// Bundled lookup path: localPath "ui" and file "icon.png" give "ui/icon". Replace
				// strips ".png" and ".jpg" wherever they occur in the name.
				path += localPath + "/";
			}
			string lookupName = fileName.Replace(".png", string.Empty).Replace(".jpg", string.Empty);
			Texture2D texture = Resources.Load(path + lookupName, typeof(Texture2D)) as Texture2D;
			if(texture != null)
			{
				texture.name = fileName;
				DebugUtils.PrintTextureMemoryInfo(texture, true);
				// Final unless the bucket's list holds the file, whose load below calls again.
				bool inBucket = false;
				for(int i = 0; i < mBucketList.size; i++)
				{
					inBucket |= mBucketList[i].Name == fileName;
				}
				onComplete(texture, storedData, !inBucket);
			}
		}
		// Load needs the complete listing to judge freshness, so until it arrives DelayLoad polls
		// every 0.1 seconds.
		if(!mBucketInit)
		{
			StartCoroutine(DelayLoad(fileName, placeHolderName, localPath, onComplete, storedData, preloading));
		}
		else
		{
			Load(fileName, placeHolderName, localPath, onComplete, storedData, preloading);
		}
	}
	
	private IEnumerator DelayLoad(string fileName, string placeHolderName, string localPath, ResourceDownloadModel.ResourceDownloadCallbackDelegate onComplete, System.Object storedData, bool preloading)
	{
		while(!mBucketInit)
		{
			yield return new WaitForSeconds(.1f);
		}
		Load(fileName, placeHolderName, localPath, onComplete, storedData, preloading);
	}
	
	/// <summary>
	/// Matches the file by exact name in the listing and compares the cache file's write time with
	/// the listing's LastModified. A stale file gets the best copy at hand now (old cached file,
	/// bundled texture or placeholder) with final false, plus a download with 5 retries that later
	/// calls back with final true. A fresh file is served from cache with final true.
	/// </summary>
	private void Load(string fileName, string placeHolderName, string localPath, ResourceDownloadModel.ResourceDownloadCallbackDelegate onComplete, System.Object storedData, bool preloading)
	{
		ResourceModel resource = null;
		bool foundModel = false;
		string lookupName = fileName.Replace(".png", string.Empty).Replace(".jpg", string.Empty);
		for(int i = 0; i < mBucketList.size; i++)
		{
			// If nothing matches, resource is left on the last entry, which is why foundModel
			// decides the branch rather than resource.
			resource = mBucketList[i];
			if(resource.Name == fileName)
			{
				foundModel = true;
				break;
			}
		}
		
		string path = string.Empty;
		if(!string.IsNullOrEmpty(localPath))
		{
			path += localPath + "/";
		}
		
		if(foundModel)
		{
			// The cache layout is temporaryCachePath/Location/Name, the same layout LocalSave
			// writes.
			string fileLoc = Application.temporaryCachePath + "/" + resource.Location + "/" + fileName;
			
			Texture2D temTexture = Resources.Load(path + lookupName, typeof(Texture2D)) as Texture2D;
			// File.GetLastWriteTime reports a time far in the past for a missing file, so a file
			// that is not cached counts as stale here.
			if(File.GetLastWriteTime(fileLoc) < resource.LastModified)
			{
				if(File.Exists(fileLoc))
				{
					if(onComplete != null)
					{
						// Even a stale cached copy goes through LoadTexture and so adds a
						// reference to the shared texture.
						Texture2D texture = LoadTexture(fileLoc, fileName);
						onComplete(texture, storedData, false);
					}
				}
				else if(temTexture != null)
				{
					if(onComplete != null)
					{
						DebugUtils.PrintTextureMemoryInfo(temTexture, true);
						onComplete(temTexture, storedData, false);
					}
				}
				else if(!string.IsNullOrEmpty(placeHolderName) && onComplete != null)
				{
					// The placeholder name is used as a Resources path as is, without localPath.
					Texture2D texture = Resources.Load(placeHolderName, typeof(Texture2D)) as Texture2D;
					onComplete(texture, storedData, false);
				}
				// Queued even when onComplete is null, so a call without a callback still
				// refreshes the disk cache. The preloading flag decides whether it joins the
				// priority block.
				AddDownloadToQueue(fileName, resource.Location, onComplete, storedData, 5, preloading);
			}
			else
			{
				if(onComplete != null)
				{
					// LoadTexture returns null if the file cannot be opened, and the callback then
					// receives null.
					Texture2D texture = LoadTexture(fileLoc, fileName);
					DebugUtils.PrintTextureMemoryInfo(texture, true);
					onComplete(texture, storedData, true);
				}
			}
		}
		else
		{
			// LoadFile has already delivered any bundled texture as final, so here null is
			// reported only when no bundled texture exists either.
			if(onComplete != null && Resources.Load(path + lookupName, typeof(Texture2D)) == null)
			{
				onComplete(null, storedData, true);
			}
		}
	}
	
	/// <summary>
	/// Returns the shared texture and adds a reference when the name is cached. Otherwise it reads
	/// the file, decodes it and registers it with count 1. An open failure is logged and returns
	/// null without registering anything.
	/// </summary>
	private Texture2D LoadTexture(string path, string fileName)
	{
		Texture2D texture;
		if(mLoadedResources.ContainsKey(fileName))
		{
			LoadedResources lr = mLoadedResources[fileName];
			texture = lr.texture;
			lr.count++;
		}
		else
		{
			FileStream stream = null;
			try
			{
				stream = File.OpenRead(path);
			}
			catch(Exception e)
			{
				NGUIDebug.Log(e.Message);
				return null;
			}
			BinaryReader reader = new BinaryReader(stream);
			texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			texture.name = fileName;
			// LoadImage resizes the 1×1 texture to the image's own size. The whole file is read in
			// one call, with its length cast to int.
			texture.LoadImage(reader.ReadBytes((int)reader.BaseStream.Length));
			stream.Close();
			
			LoadedResources lr = new LoadedResources();
			lr.texture = texture;
			lr.count = 1;
			mLoadedResources.Add(fileName, lr);
		}
		return texture;
	}
	
	public void LoadAllFiles()
	{
		mLoadAllTriggered = true;
		// A current player is needed because LoadAll filters files by the player's level.
		if(!mBucketInit || SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer == null)
		{
			StartCoroutine(DelayLoadAllFiles());
		}
		else
		{
			LoadAll();
		}
	}
	
	private IEnumerator DelayLoadAllFiles()
	{
		while(!mBucketInit || SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer == null)
		{
			yield return new WaitForSeconds(.1f);
		}
		LoadAll();
	}
	
	/// <summary>
	/// The count starts at the listing size. Entries whose Location parses as an integer no greater
	/// than the player's Level go to LoadToDisk, and all others are subtracted at once. Example:
	/// locations "1", "3", "customtextures" and "2" with Level 2 give a count of 4, which drops to
	/// 2 at once, and each DoneLoadingFile call drops it by one more.
	/// </summary>
	private void LoadAll()
	{
		Debug.Log("ResourceManager: Loading all files...");
		mLoadAllCount = mBucketList.size;
		mLoadAllTriggered = false;
		for(int i = 0; i < mBucketList.size; i++)
		{
			ResourceModel resource = mBucketList[i];
			int level = 0;
			if(int.TryParse(resource.Location, out level) && level <= SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Level)
			{
				LoadToDisk(resource, DoneLoadingFile);
			}
			else
			{
				mLoadAllCount--;
			}
		}
	}
	
	/// <summary>
	/// Ignores the texture; only the count matters for progress.
	/// </summary>
	private void DoneLoadingFile(Texture2D response, System.Object storedData, bool final)
	{
		mLoadAllCount--;
	}
	
	public float LoadAllCompleteness()
	{
		if(mLoadAllTriggered)
		{
			return 0;
		}
		// Example: 4 listed files with 2 still outstanding gives (4 - 2) / 4 = 0.5.
		return ((float)mBucketList.size - (float)mLoadAllCount) / (float)mBucketList.size;
	}
	
	/// <summary>
	/// Only makes sure the disk copy is current and never decodes a texture. A cached file, stale
	/// or fresh, reports done at once. A missing file hands its callback to a preloading download,
	/// which calls it with a null texture after saving.
	/// </summary>
	private void LoadToDisk(ResourceModel resource, ResourceDownloadModel.ResourceDownloadCallbackDelegate onComplete)
	{
		string fileName = resource.Name;
		string fileLoc = Application.temporaryCachePath + "/" + resource.Location + "/" + fileName;
		if(File.GetLastWriteTime(fileLoc) < resource.LastModified)
		{
			if(File.Exists(fileLoc))
			{
				if(onComplete != null)
				{
					onComplete(null, null, true);
				}
			}
			// When the callback already ran for an existing stale file, the download gets no
			// callback, so LoadAll's count is not decremented twice.
			AddDownloadToQueue(fileName, resource.Location, File.Exists(fileLoc) ? null : onComplete, null, 5, true);
		}
		else
		{
			if(onComplete != null)
			{
				onComplete(null, null, true);
			}
		}
	}
	
	/// <summary>
	/// Writes bytes to cache/path/fileName, creating the folder when needed; an empty path writes
	/// to the cache root. Example: "customtextures" and "a.png" give cache/customtextures/a.png. It
	/// returns the written path, or an empty string if the target lies outside the cache or cannot
	/// be created.
	/// </summary>
	private string LocalSave(byte[] data, string path, string fileName)
	{
		if(path != string.Empty)
		{
			path = "/" + path;
		}
		
		string fileLoc = Application.temporaryCachePath + path + "/" + fileName;
		// Path.GetFullPath resolves ".." segments, so a name such as "../x.png" resolves above the
		// cache folder and is refused.
		if(!IsInsideCacheFolder(fileLoc))
		{
			NGUIDebug.Log("File location outside of cache folder: " + fileLoc);
			return string.Empty;
		}
		FileStream stream = null;
		if(!Directory.Exists(Application.temporaryCachePath + path))
		{
			Directory.CreateDirectory(Application.temporaryCachePath + path);
		}
		
	    try
		{
	    	stream = File.Create(fileLoc);
		}
		catch(Exception e)
		{
			NGUIDebug.Log(e.Message);
			return string.Empty;
		}
	    stream.Write(data, 0, data.Length);
		stream.Close();
		
		return fileLoc;
	}
	
	private bool IsInsideCacheFolder(string fileLoc)
	{
		// The trailing separator keeps a sibling folder whose name only begins with the cache
		// folder's name from matching. The ordinal comparison is case-sensitive.
		string basePath = Path.GetFullPath(Application.temporaryCachePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(fileLoc);
		return fullPath.StartsWith(basePath, StringComparison.Ordinal);
	}
	
	/// <summary>
	/// Builds the S3 signature for a GET: verb, empty Content-MD5 and Content-Type lines, the date,
	/// then "/bucket/key". This is hashed with HMAC-SHA1, base64-encoded and prefixed "AWS
	/// accessKey:". The key must be the same escaped form as in the URL; an empty key signs the
	/// bucket root for listings.
	/// </summary>
	private string GenerateGetAuthorizationString(string awsDateString, string filename)
	{
	    UTF8Encoding encoding = new System.Text.UTF8Encoding();
	    byte[] keyByte = encoding.GetBytes(mSecretKey);
	    HMACSHA1 hmacsha1 = new HMACSHA1(keyByte);
		string datastring = "GET\n\n\n" + awsDateString + "\n/" + mBucketName + "/" + filename;
	    byte[] messageBytes = encoding.GetBytes(datastring);
	    byte[] hashmessage = hmacsha1.ComputeHash(messageBytes);
		string encodedString = Convert.ToBase64String (hashmessage);
		string authorizationString = "AWS " + mAccessKey + ":" + encodedString;
		return authorizationString;
	}
	
	private string GeneratePutAuthorizationString(string awsDateString, string contentType, string filename)
	{
	    UTF8Encoding encoding = new System.Text.UTF8Encoding();
	    byte[] keyByte = encoding.GetBytes(mSecretKey);
	    HMACSHA1 hmacsha1 = new HMACSHA1(keyByte);
		// Same scheme as for a GET, but the signed content type must equal the Content-Type header
		// the request sends.
		string datastring = "PUT\n\n" + contentType + "\n" + awsDateString + "\n/" + mBucketName + "/" + filename;
	    byte[] messageBytes = encoding.GetBytes(datastring);
	    byte[] hashmessage = hmacsha1.ComputeHash(messageBytes);
		string encodedString = Convert.ToBase64String (hashmessage);
		string authorizationString = "AWS " + mAccessKey + ":" + encodedString;
		return authorizationString;
	}
	
	/*
	 * Main Bucket List Functions
	 */
	private IEnumerator GetServerSettings()
	{
		// The Date header from an unsigned GET to the host becomes the signing date, so signatures
		// use the server's clock. On failure, local UTC time in RFC 1123 form ("r") is used
		// instead.
		HTTP.Request getDate = new HTTP.Request("GET", "http://" + mBaseUrl + "/");
		getDate.Send();
		
		while(!getDate.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		string awsDateString = getDate.exception == null ? getDate.response.GetHeader("DATE") : System.DateTime.Now.ToUniversalTime().ToString ("r");
		string url = "http://" + mBucketName + "." + mBaseUrl + "/" + WWW.EscapeURL(mSettingsName);
		string authorizationString = GenerateGetAuthorizationString(awsDateString, WWW.EscapeURL(mSettingsName));
		HTTP.Request getServerSettings = new HTTP.Request("GET", url);
		getServerSettings.enableCookies = false;
		getServerSettings.SetHeader("Authorization", authorizationString);
		// The Date header must carry the exact string that was signed.
		getServerSettings.SetHeader("Date", awsDateString);
		getServerSettings.Send();
		
		while(!getServerSettings.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(getServerSettings.exception == null)
		{
			string responseText = getServerSettings.response.Text;
			
			if(getServerSettings.response.status == 200)
			{
				ParseServerSettings(responseText);
				mServerInit = true;
			}
			else
			{
				// Any non-200 reply or exception retries after 3 seconds in a new coroutine, with
				// no retry limit.
				yield return new WaitForSeconds(3f);
				StartCoroutine(GetServerSettings());
			}
		}
		else
		{
			Debug.Log("Error Getting Server Settings: " + getServerSettings.exception.Message);
			yield return new WaitForSeconds(3f);
			StartCoroutine(GetServerSettings());
		}
	}

	/// <summary>
	/// Fetches one listing page per run and appends its entries to mBucketList. A truncated page
	/// starts another run for the next page. A parse error, bad status or exception retries after 3
	/// seconds.
	/// </summary>
	private IEnumerator GetBucketList()
	{
		HTTP.Request getDate = new HTTP.Request("GET", "http://" + mBaseUrl + "/");
		getDate.Send();
		
		while(!getDate.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		string awsDateString = getDate.exception == null ? getDate.response.GetHeader("DATE") : DateTime.Now.ToUniversalTime().ToString ("r");
		// Example URL shape: bucket.host?max-keys=1000&marker=lastKey; the marker is left off for
		// the first page.
		string url = "http://" + mBucketName + "." + mBaseUrl + "?max-keys=" + MAX_KEYS + (mLastKeyValue != string.Empty ? "&marker=" + mLastKeyValue : string.Empty);
		Debug.Log("Get Bucket List: (" + awsDateString + ") " + url);
		// A listing signs the bucket root, so the signed resource is "/bucket/" with no key.
		string authorizationString = GenerateGetAuthorizationString(awsDateString, string.Empty);
		HTTP.Request getBucketList = new HTTP.Request("GET", url);
		getBucketList.enableCookies = false;
		getBucketList.SetHeader("Authorization", authorizationString);
		getBucketList.SetHeader("Date", awsDateString);
		getBucketList.Send();
		
		while(!getBucketList.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(getBucketList.exception == null)
		{
			string responseText = getBucketList.response.Text;

			Debug.Log("Get Bucket List Response: " + getBucketList.response.status);
			
			if(getBucketList.response.status == 200)
			{
				Debug.Log("Bucket List Response XML = " + responseText);
				
				BetterList<ResourceModel> responseBucketList = null;
				bool isDone = false;
				bool error = false;

				try 
				{
					isDone = convertBucketXmlToObjectArray(responseText, out responseBucketList);
				}
				catch(Exception e)
				{
					Debug.Log("Bucket List Parse Error: " + e.Message);
					error = true;
				}

				if(error)
				{
					yield return new WaitForSeconds(3f);
					StartCoroutine(GetBucketList());
					yield break;
				}

				for(int i = 0; i < responseBucketList.size; i++)
				{
					mBucketList.Add(responseBucketList[i]);
				}

				// Only the final page marks the listing complete, so loads wait until every page
				// is in.
				if(isDone)
				{
					mBucketInit = true;
				}
				else
				{
					StartCoroutine(GetBucketList());
				}
				
			}
			else
			{
				Debug.Log("Bad Bucket List Response. Retrying...");
				yield return new WaitForSeconds(3f);
				StartCoroutine(GetBucketList());
			}
		}
		else
		{
			Debug.Log("Error Getting Bucket List: " + getBucketList.exception.Message);
			yield return new WaitForSeconds(3f);
			StartCoroutine(GetBucketList());
		}
	}
	
	/*
	 * Download Objects
	 */
	private void AddDownloadToQueue(string name, string location, ResourceDownloadModel.ResourceDownloadCallbackDelegate onComplete, System.Object storedData, int retryCount, bool preloading = false)
	{
		// Requests for a name and location already queued are merged into that download. A new
		// non-preloading download goes to the end of the priority block, and a preloading one goes
		// to the tail. Example: [A(p), B(p)] with index -1, then non-preload C gives [C, A, B]
		// with index 0; a non-preload request for B then gives [C, B, A] with index 1.
		ResourceDownloadModel.DownloadResponce response;
		response = new ResourceDownloadModel.DownloadResponce();
		for(int i = 0, iMax = mDownloadQueue.size; i < iMax; i++)
		{
			if(mDownloadQueue[i].Name == name && mDownloadQueue[i].Location == location)
			{
				response.OnComplete = onComplete;
				response.StoredData = storedData;
				mDownloadQueue[i].ResponceRequests.Add(response);
				// A non-preloading request upgrades a queued preload, so the finished download
				// also decodes a texture for the callers.
				if(mDownloadQueue[i].Preloading && !preloading)
				{
					mDownloadQueue[i].Preloading = false;
				}
				// The head is left in place because it may already be in flight. Only entries
				// outside the priority block are moved up.
				if(!preloading && i != 0 && i > mPreloadingStartIndex)
				{
					ResourceDownloadModel modelPromoted = mDownloadQueue[i];
					mDownloadQueue.RemoveAt(i);
					mPreloadingStartIndex++;
					mDownloadQueue.Insert(mPreloadingStartIndex, modelPromoted);
				}
				return;
			}
		}
		ResourceDownloadModel model = new ResourceDownloadModel();
		model.Name = name;
		model.Location = location;
		// Update spends one retry each time a finished request has failed.
		model.RetryCount = retryCount;
		model.Preloading = preloading;
		response.OnComplete = onComplete;
		response.StoredData = storedData;
		model.ResponceRequests.Add(response);
		if(preloading)
		{
			mDownloadQueue.Add(model);
		}
		else
		{
			mPreloadingStartIndex++;
			mDownloadQueue.Insert(mPreloadingStartIndex, model);
		}
	}
	
	public bool PauseDownloads
	{
		get
		{
			return mPauseDownload > 0;
		}
		set
		{
			// Each true adds one and each false subtracts one, but the count never drops below
			// zero. Example: setting true twice and false once leaves downloads paused.
			mPauseDownload = Mathf.Max(mPauseDownload + (value ? 1 : -1), 0);
			Debug.Log(this + "::PauseDownloads: mPauseDownload=" + mPauseDownload);
		}
	}
	
	private IEnumerator PrintMemorySummary()
	{
		while(true)
		{
			// Logs a texture memory summary every 3 seconds for as long as the coroutine runs.
			yield return new WaitForSeconds(3);
			DebugUtils.PrintTextureMemorySummary();
		}
	}
	
	/// <summary>
	/// Handles only the queue head, once per frame. A finished head that failed with retries left
	/// is resent and kept. Any other finished head is removed, which shrinks the priority block if
	/// it was not preloading. A head with no request yet is started.
	/// </summary>
	private void Update()
	{
		if(mDownloadQueue.size == 0 || mPauseDownload > 0)
		{
			return;
		}
		ResourceDownloadModel resourceDownload = mDownloadQueue[0];
		if(resourceDownload.Request != null && resourceDownload.Request.isDone)
		{
			// A head whose retries are used up is removed without calling its callbacks.
			// Successful heads have their callbacks run by StartResourceDownload, which keeps its
			// own reference to the model.
			if(resourceDownload.Request.exception != null || resourceDownload.Request.response.status != 200)
			{
				if(resourceDownload.RetryCount > 0)
				{
					// A request can report done before its coroutine resumes and clears Sending,
					// so the retry waits for that flag.
					if(!resourceDownload.Sending)
					{
						resourceDownload.RetryCount--;
						StartCoroutine(StartResourceDownload());
					}
					return;
				}
			}
			
			if(!resourceDownload.Preloading)
			{
				mPreloadingStartIndex--;
			}
			mDownloadQueue.RemoveAt(0);
		}
		else if(!resourceDownload.Sending)
		{
			StartCoroutine(StartResourceDownload());
		}
	}
	
	/*
	 * AWS Common
	 */
	public HTTP.Request GetDateRequest()
	{
		// Returns an unsent request; callers send it and read the reply's Date header.
		return new HTTP.Request("GET", "http://" + mBaseUrl + "/");
	}
	
	public void GetAWSStrings(ResourceModel resource, string awsDateString, out string url, out string authorizationString)
	{
		// The URL path and the signed key are both Location + "/" + escaped Name, so they match.
		// Example: Location "3" and Name "a.png" give bucket.host/3/a.png, signed as
		// "/bucket/3/a.png".
		url = "http://" + mBucketName + "." + mBaseUrl + "/" + resource.Location + "/" + WWW.EscapeURL(resource.Name);
		authorizationString = GenerateGetAuthorizationString(awsDateString, resource.Location + "/" + WWW.EscapeURL(resource.Name));
	}
	
	public void GetAWSStrings(ResourceDownloadModel resource, string awsDateString, out string url, out string authorizationString)
	{
		url = "http://" + mBucketName + "." + mBaseUrl + "/" + resource.Location + "/" + WWW.EscapeURL(resource.Name);
		authorizationString = GenerateGetAuthorizationString(awsDateString, resource.Location + "/" + WWW.EscapeURL(resource.Name));
	}
	
	public void GetAWSStrings(string fileName, string path, string contentType, string awsDateString, out string url, out string authorizationString)
	{
		url = "http://" + mBucketName + "." + mBaseUrl + "/" + path + "/" + WWW.EscapeURL(fileName);
		// Upload variant: the signature includes the content type, so it must match the header set
		// on the PUT.
		authorizationString = GeneratePutAuthorizationString(awsDateString, contentType, path + "/" + WWW.EscapeURL(fileName));
	}
	
	private IEnumerator StartResourceDownload()
	{
		// Captures the head at start; Sending stays true while the request is in flight, which
		// keeps Update from starting a second send.
		ResourceDownloadModel resourceDownload = mDownloadQueue[0];
		resourceDownload.Sending = true;
		
		HTTP.Request getDate = GetDateRequest();
		getDate.Send();
		while(!getDate.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		string awsDateString = getDate.exception == null ? getDate.response.GetHeader("DATE") : DateTime.Now.ToUniversalTime().ToString ("r");
		
		string url;
		string authorizationString;
		GetAWSStrings(resourceDownload, awsDateString, out url, out authorizationString);
		
		resourceDownload.Request = new HTTP.Request("GET", url);
		resourceDownload.Request.enableCookies = false;
		resourceDownload.Request.SetHeader("Authorization", authorizationString);
		resourceDownload.Request.SetHeader("Date", awsDateString);
		resourceDownload.Request.Send();
		Debug.Log("[" + DateTime.Now + "] Starting Download: " + resourceDownload.Name);
		while(!resourceDownload.Request.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("[" + DateTime.Now + "] Finished Download: " + resourceDownload.Name);
		
		resourceDownload.Sending = false;
		// Failures only log here; Update sees the finished failed request and decides whether to
		// retry.
		if(resourceDownload.Request.exception == null)
		{
			if(resourceDownload.Request.response.status == 200)
			{
				ResourceDownloadComplete(resourceDownload);
			}
		}
		else
		{
			Debug.Log("Error Getting Resource: " + resourceDownload.Request.exception.Message);
		}
	}
	
	/// <summary>
	/// The bytes are saved to disk whatever LocalSave returns. A non-preloading download also
	/// decodes a texture whose count equals the number of waiting requests, since each callback
	/// holds one reference; it replaces any cached texture, destroying the old one. Preloading
	/// callbacks receive null. Example: three waiting callers give count 3, so three UnloadFile
	/// calls free it.
	/// </summary>
	private void ResourceDownloadComplete(ResourceDownloadModel downloadModel)
	{
		LocalSave(downloadModel.Request.response.Bytes, downloadModel.Location, downloadModel.Name);
		
		Texture2D texture = null;
		if(!downloadModel.Preloading)
		{
			texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			texture.name = downloadModel.Name;
			texture.LoadImage(downloadModel.Request.response.Bytes);
			DebugUtils.PrintTextureMemoryInfo(texture, true);
			
			LoadedResources lr = new LoadedResources();
			lr.texture = texture;
			lr.count = downloadModel.ResponceRequests.size;
			if(mLoadedResources.ContainsKey(downloadModel.Name))
			{
				Destroy(mLoadedResources[downloadModel.Name].texture);
				mLoadedResources[downloadModel.Name] = lr;
			}
			else
			{
				mLoadedResources.Add(downloadModel.Name, lr);
			}
		}
		
		for(int i = 0, iMax = downloadModel.ResponceRequests.size; i < iMax; i++)
		{
			if(downloadModel.ResponceRequests[i].OnComplete != null)
			{
				downloadModel.ResponceRequests[i].OnComplete(texture, downloadModel.ResponceRequests[i].StoredData, true);
			}
		}
	}
	
	/*
	 * Upload Objects
	 */
	public void UploadTexture(Texture2D texture, ResourceManager.UploadCompleteDelegate callback)
	{
		// The file name comes from texture.name, and the local PNG is written before the upload
		// starts, so the cache has it even if the upload fails.
		byte[] data = texture.EncodeToPNG();
		string fileName = texture.name;
		LocalSave(data, CUSTOM_TEXTURES_FOLDER, fileName);
		
		Debug.Log("Triggered Upload for " + fileName);
		
		StartCoroutine(StartTextureUpload(fileName, texture, data, callback));
	}
	
	/// <summary>
	/// Signs and sends a PUT into the custom textures folder. On a 200 reply it makes sure the
	/// listing has an entry for the file and registers the uploaded texture in the memory cache
	/// before calling back. Failures only log, and the callback is not called.
	/// </summary>
	private IEnumerator StartTextureUpload(string fileName, Texture2D texture, byte[] pngBytes, ResourceManager.UploadCompleteDelegate callback)
	{
		HTTP.Request getDate = GetDateRequest();
		getDate.Send();
		while(!getDate.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		string awsDateString = getDate.exception == null ? getDate.response.GetHeader("DATE") : DateTime.Now.ToUniversalTime().ToString ("r");
		
		string url;
		string authorizationString;
		GetAWSStrings(fileName, CUSTOM_TEXTURES_FOLDER, "image/png", awsDateString, out url, out authorizationString);
		
		HTTP.Request request = new HTTP.Request("PUT", url, pngBytes);
		request.enableCookies = false;
		request.SetHeader("Authorization", authorizationString);
		request.SetHeader("Date", awsDateString);
		request.SetHeader("Content-Type", "image/png");
		request.Send();
		Debug.Log("[" + DateTime.Now + "] Starting Upload: " + fileName);
		while(!request.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("[" + DateTime.Now + "] Finished Upload: " + fileName);
		
		if(request.exception != null)
		{
			Debug.Log("Failed to Upload " + fileName + ": " + request.exception.Message);
		}
		else if(request.response == null || request.response.status != 200)
		{
			Debug.Log("Failed Request for " + fileName + " with Status: " + (request.response != null ? request.response.status.ToString() : "none"));
		}
		else
		{
			Debug.Log("Successfully Uploaded " + fileName);
			
			ResourceModel uploadedResourceModel = null;
			for(int i = 0; i < mBucketList.size; i++)
			{
				ResourceModel resourceModel = mBucketList[i];
				// Matches both name and folder, so a file of the same name in another folder is
				// not taken for the upload.
				if(resourceModel.Name == fileName && resourceModel.Location == CUSTOM_TEXTURES_FOLDER)
				{
					uploadedResourceModel = resourceModel;
					break;
				}
			}
			
			if(uploadedResourceModel == null)
			{
				uploadedResourceModel = new ResourceModel();
				uploadedResourceModel.Name = fileName;
				uploadedResourceModel.Location = CUSTOM_TEXTURES_FOLDER;
				uploadedResourceModel.LastModified = DateTime.Now;
				mBucketList.Add(uploadedResourceModel);
			}
			
			// An existing cache entry keeps its count and swaps in the uploaded texture,
			// destroying the previous one.
			if(mLoadedResources.ContainsKey(fileName))
			{
				LoadedResources loadedResource = mLoadedResources[fileName];
				Destroy(loadedResource.texture);
				loadedResource.texture = texture;
			}
			else
			{
				LoadedResources loadedResource = new LoadedResources();
				loadedResource.count = 1;
				loadedResource.texture = texture;
				mLoadedResources.Add(fileName, loadedResource);
			}
			
			if(callback != null)
			{
				callback(texture);
			}
		}
	}
	
	/// <summary>
	/// Skips to the first &lt;dict&gt;, then pairs each &lt;key&gt; text with the next
	/// &lt;string&gt; text and stores the pair at an end tag once both are non-empty. Parsing stops
	/// at &lt;/dict&gt;. A repeated key makes Hashtable.Add throw.
	/// </summary>
	private void ParseServerSettings(string settingsXml)
	{
		StringReader stringReader = new StringReader (settingsXml);
		XmlTextReader reader = new XmlTextReader(stringReader);
		// Without a resolver, external references in the document are not fetched.
		reader.XmlResolver = null;
		
		mServerList = new Hashtable();

		// move to the "dict" node
		while(reader.Read() && !(reader.NodeType == XmlNodeType.Element && reader.Name == "dict"))
		{
		}
		
		// Without a dict, mServerList stays empty.
		if(reader.EOF)
		{
			return;
		}

		bool isKey = false;
		string keyValue = string.Empty;
		bool isString = false;
		string stringValue = string.Empty;
		
		while(reader.Read())
		{
			switch(reader.NodeType)
			{
			case XmlNodeType.Element:
				switch(reader.Name)
				{	
				case "key":
					isKey = true;
					break;
				case "string":
					isString = true;
					break;
				}
				break;
			case XmlNodeType.Text:
				if(isKey)
				{
					keyValue = reader.Value;
				}
				else if(isString)
				{
					stringValue = reader.Value;
				}
				break;
			case XmlNodeType.EndElement:
				switch(reader.Name)
				{
				case "key":
					isKey = false;
					break;
				case "string":
					isString = false;
					break;
				}
				// Example: <key>host</key><string>x</string> stores host = x after </string>.
				// Values in tags other than <string> are ignored, and their key is overwritten by
				// the next <key>.
				if(keyValue != string.Empty && stringValue != string.Empty)
				{
					mServerList.Add(keyValue, stringValue);
					keyValue = string.Empty;
					stringValue = string.Empty;
				}
				break;
			}
			
			/* If we hit the </dict> tag, we are done */
			if(reader.NodeType == XmlNodeType.EndElement && reader.Name == "dict")
			{
				break;
			}
		}
		
		reader.Close();
	}
	
	/// <summary>
	/// Parses one listing page. Each &lt;Contents&gt; becomes an entry whose Key is split at the
	/// last "/": "3/tiles/a.png" gives Location "3/tiles" and Name "a.png", "a.png" gives an empty
	/// Location, and "3/" has an empty Name and is dropped. Every key read also updates
	/// mLastKeyValue, which ends up as the page's last key for the next marker.
	/// </summary>
	private bool convertBucketXmlToObjectArray(string bucketXml, out BetterList<ResourceModel> objectArray)
	{
		StringReader stringReader = new StringReader (bucketXml);
		XmlTextReader reader = new XmlTextReader(stringReader);
		reader.XmlResolver = null;

		objectArray = new BetterList<ResourceModel>();

		ResourceModel resourceModel = null;
		bool insideResource = false;
		bool insideKey = false;
		bool insideDate = false;
		bool insideTruncated = false;
		bool truncated = false;
		
		while(reader.Read())
		{
			switch(reader.NodeType)
			{
			case XmlNodeType.Element:
				switch(reader.Name)
				{
				case "Contents":
					insideResource = true;
					resourceModel = new ResourceModel();
					break;
				case "Key":
					if(insideResource)
					{
						insideKey = true;
					}
					break;
				case "LastModified":
					if(insideResource)
					{
						insideDate = true;
					}
					break;
				case "IsTruncated":
					insideTruncated = true;
					break;
				}
				break;
			case XmlNodeType.Text:
				if(insideTruncated)
				{
					// Only the exact text "true" counts as truncated, so a missing or different
					// value marks this as the last page.
					truncated = reader.Value == "true";
				}
				if(resourceModel != null)
				{
					if(insideKey)
					{
						string fileValue = reader.Value;
						mLastKeyValue = fileValue;
						string location = string.Empty;
						string name = fileValue;
						if(fileValue.LastIndexOf("/") >= 0)
						{
							location = fileValue.Substring(0, fileValue.LastIndexOf("/"));
							name = fileValue.Substring(fileValue.LastIndexOf("/") + 1);
						}
						resourceModel.Location = location;
						resourceModel.Name = name;
						// Clearing the model makes the closing </Contents> skip it and leaves the
						// LastModified text in the same block ignored.
						if(name == null || name == string.Empty)
						{ 
							resourceModel = null;
						}
					}
					else
					{
						DateTime dateValue;
						// An unparsable date leaves LastModified at its default value.
						if(insideDate && DateTime.TryParse(reader.Value, out dateValue))
						{
							resourceModel.LastModified = dateValue;
						}
					}
				}
				break;
			case XmlNodeType.EndElement:
				switch(reader.Name)
				{
				case "Contents":
					insideResource = false;
					if(resourceModel != null)
					{
						objectArray.Add(resourceModel);
					}
					resourceModel = null;
					break;
				case "Key":
					insideKey = false;
					break;
				case "LastModified":
					insideDate = false;
					break;
				case "IsTruncated":
					insideTruncated = false;
					break;
				}
				break;
			}
		}
		
		reader.Close();
		
		return !truncated;
	}
}
