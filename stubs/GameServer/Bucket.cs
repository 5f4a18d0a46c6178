// Stand-in for the game's servers: the content bucket (Amazon S3), a small working replacement over a folder of files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security;
using System.Text;

/// <summary>
/// The content bucket as S3 answers the calls that ResourceManager and DynamicTextureCombiner make, by host
/// (virtual-host style, as the client addresses it):
/// - s3.amazonaws.com: the service, whose only use is the Date header of any reply; an unsigned call answers
///   403 AccessDenied (as S3 does), a signed GET / the list of buckets;
/// - sample-bucket.s3.amazonaws.com: GET / lists the keys (ListBucketResult: Contents with Key, LastModified, ETag,
///   Size; keys in order after `marker`, at most `max-keys` and at most <see cref="PageSize"/> a page, IsTruncated
///   when more follow); GET or HEAD /key answers the object, else 404 NoSuchKey; PUT /key stores the body.
/// The objects are the files below the folder (key: the path with '/', LastModified: the file's write time) and
/// the objects put while the server runs, which are kept in memory, over a file of the same key. Every bucket
/// call must carry an `Authorization: AWS key:signature` header (else 403 AccessDenied); the signature is not
/// checked.
/// </summary>
public class Bucket
{
	public const string NAME = "sample-bucket";
	const string SERVICE_HOST = "s3.amazonaws.com";
	const string XML_HEAD = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
	const string XMLNS = "http://s3.amazonaws.com/doc/2006-03-01/";

	/// <summary>
	/// An object put while the server runs.
	/// </summary>
	class StoredObject
	{
		public byte[] Data;
		public string ContentType;
		public DateTime LastModified;
	}

	string mFolder;
	object mLock = new object();
	Dictionary<string, StoredObject> mPut = new Dictionary<string, StoredObject>();
	List<string> mRequests = new List<string>();

	public Bucket(string folder)
	{
		mFolder = Path.GetFullPath(folder);
		PageSize = 1000;
	}

	/// <summary>
	/// The most keys one listing answers, 1000 as in S3; a test may lower it to see the client page through.
	/// </summary>
	public int PageSize { get; set; }

	/// <summary>
	/// The bucket calls received so far, oldest first, as "METHOD key" ("GET " for a listing).
	/// </summary>
	public IReadOnlyList<string> Requests
	{
		get
		{
			lock (mLock)
			{
				return mRequests.ToArray();
			}
		}
	}

	/// <summary>
	/// True for the hosts of S3: the service and its buckets.
	/// </summary>
	public static bool Serves(string host)
	{
		return host == SERVICE_HOST || host.EndsWith("." + SERVICE_HOST, StringComparison.Ordinal);
	}

	internal byte[] Answer(HttpMessage request, out int status, out string contentType)
	{
		contentType = "application/xml";
		string authorization;
		request.Headers.TryGetValue("Authorization", out authorization);
		bool signed = authorization != null && authorization.StartsWith("AWS ", StringComparison.Ordinal) && authorization.IndexOf(':') > 4;
		if (!signed)
		{
			return Error(403, "AccessDenied", "Access Denied", null, out status);
		}

		string bucket = request.Host == SERVICE_HOST ? string.Empty : request.Host.Substring(0, request.Host.Length - SERVICE_HOST.Length - 1);
		string key = Uri.UnescapeDataString(request.Path.TrimStart('/'));
		bool isGet = request.Method == "GET" || request.Method == "HEAD";
		lock (mLock)
		{
			mRequests.Add(request.Method + " " + key);
		}

		if (bucket == string.Empty)
		{
			if (isGet && key == string.Empty)
			{
				status = 200;
				return Xml("<ListAllMyBucketsResult xmlns=\"" + XMLNS + "\"><Owner><ID>game</ID><DisplayName>game</DisplayName></Owner><Buckets><Bucket><Name>" + NAME + "</Name><CreationDate>2013-01-01T00:00:00.000Z</CreationDate></Bucket></Buckets></ListAllMyBucketsResult>");
			}
			return Error(405, "MethodNotAllowed", "The specified method is not allowed against this resource.", null, out status);
		}
		if (bucket != NAME)
		{
			return Error(404, "NoSuchBucket", "The specified bucket does not exist", "<BucketName>" + SecurityElement.Escape(bucket) + "</BucketName>", out status);
		}
		if (isGet && key == string.Empty)
		{
			status = 200;
			return List(HttpMessage.ParsePairs(request.Query));
		}
		if (isGet)
		{
			return Get(key, out status, out contentType);
		}
		if (request.Method == "PUT" && key != string.Empty)
		{
			string type;
			request.Headers.TryGetValue("Content-Type", out type);
			lock (mLock)
			{
				mPut[key] = new StoredObject { Data = request.Body, ContentType = type ?? "binary/octet-stream", LastModified = DateTime.UtcNow };
			}
			status = 200;
			contentType = "text/plain";
			return new byte[0];
		}
		return Error(405, "MethodNotAllowed", "The specified method is not allowed against this resource.", null, out status);
	}

	/// <summary>
	/// Every key with its write time, in S3's order (by the bytes of the key).
	/// </summary>
	SortedDictionary<string, DateTime> Keys()
	{
		SortedDictionary<string, DateTime> keys = new SortedDictionary<string, DateTime>(StringComparer.Ordinal);
		if (Directory.Exists(mFolder))
		{
			foreach (string file in Directory.EnumerateFiles(mFolder, "*", SearchOption.AllDirectories))
			{
				keys[Path.GetRelativePath(mFolder, file).Replace(Path.DirectorySeparatorChar, '/')] = File.GetLastWriteTimeUtc(file);
			}
		}
		lock (mLock)
		{
			foreach (KeyValuePair<string, StoredObject> put in mPut)
			{
				keys[put.Key] = put.Value.LastModified;
			}
		}
		return keys;
	}

	byte[] List(Dictionary<string, string> query)
	{
		string marker;
		query.TryGetValue("marker", out marker);
		marker = marker ?? string.Empty;
		string maxKeysValue;
		int maxKeys = 1000;
		if (query.TryGetValue("max-keys", out maxKeysValue))
		{
			int.TryParse(maxKeysValue, out maxKeys);
		}
		int pageSize = Math.Max(0, Math.Min(maxKeys, PageSize));

		StringBuilder contents = new StringBuilder();
		int count = 0;
		bool truncated = false;
		foreach (KeyValuePair<string, DateTime> entry in Keys())
		{
			if (string.CompareOrdinal(entry.Key, marker) <= 0)
			{
				continue;
			}
			if (count == pageSize)
			{
				truncated = true;
				break;
			}
			byte[] data = Read(entry.Key);
			contents.Append("<Contents><Key>").Append(SecurityElement.Escape(entry.Key)).Append("</Key>");
			contents.Append("<LastModified>").Append(entry.Value.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'")).Append("</LastModified>");
			contents.Append("<ETag>&quot;").Append(Convert.ToHexStringLower(MD5.HashData(data))).Append("&quot;</ETag>");
			contents.Append("<Size>").Append(data.Length).Append("</Size><StorageClass>STANDARD</StorageClass></Contents>");
			count++;
		}
		return Xml("<ListBucketResult xmlns=\"" + XMLNS + "\"><Name>" + NAME + "</Name><Prefix></Prefix><Marker>" + SecurityElement.Escape(marker)
			+ "</Marker><MaxKeys>" + maxKeys + "</MaxKeys><IsTruncated>" + (truncated ? "true" : "false") + "</IsTruncated>" + contents + "</ListBucketResult>");
	}

	byte[] Get(string key, out int status, out string contentType)
	{
		lock (mLock)
		{
			StoredObject put;
			if (mPut.TryGetValue(key, out put))
			{
				status = 200;
				contentType = put.ContentType;
				return put.Data;
			}
		}
		byte[] data = Read(key);
		if (data == null)
		{
			contentType = "application/xml";
			return Error(404, "NoSuchKey", "The specified key does not exist.", "<Key>" + SecurityElement.Escape(key) + "</Key>", out status);
		}
		status = 200;
		contentType = key.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "binary/octet-stream";
		return data;
	}

	/// <summary>
	/// The bytes of the object of the key, or null when there is none (a key never reaches outside the folder).
	/// </summary>
	byte[] Read(string key)
	{
		lock (mLock)
		{
			StoredObject put;
			if (mPut.TryGetValue(key, out put))
			{
				return put.Data;
			}
		}
		string file = Path.GetFullPath(Path.Combine(mFolder, key));
		if (!file.StartsWith(mFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
		{
			return null;
		}
		return File.ReadAllBytes(file);
	}

	static byte[] Error(int code, string name, string message, string detail, out int status)
	{
		status = code;
		return Xml("<Error><Code>" + name + "</Code><Message>" + message + "</Message>" + (detail ?? string.Empty) + "<RequestId>0</RequestId></Error>");
	}

	static byte[] Xml(string body)
	{
		return Encoding.UTF8.GetBytes(XML_HEAD + body);
	}
}
