// Stand-in for the UnityHTTP library (HTTP.Request): a small working HTTP client over System.Net.Http.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace HTTP
{
	/// <summary>
	/// One HTTP request. Send() runs it in the background; the caller polls <see cref="isDone"/>, then reads
	/// <see cref="response"/>, or <see cref="exception"/> when it failed (then response is null).
	///
	/// When the environment variable GAME_STANDIN_URL is set (e.g. http://127.0.0.1:8085), requests to the
	/// game's hosts (app.game.example, s3.amazonaws.com and *.s3.amazonaws.com, api.foursquare.com) go to
	/// that base instead, with the original path and query and the original Host header.
	/// </summary>
	public class Request
	{
		public const string StandInVariable = "GAME_STANDIN_URL";

		/// <summary>One client for all requests; a request that takes longer than 30 s fails with a timeout.</summary>
		static readonly HttpClient mClient = new HttpClient(new HttpClientHandler
		{
			UseCookies = false,
			AutomaticDecompression = DecompressionMethods.None
		})
		{
			Timeout = TimeSpan.FromSeconds(30)
		};

		string mMethod;
		Uri mUri;
		byte[] mBody;
		List<KeyValuePair<string, string>> mHeaders = new List<KeyValuePair<string, string>>();
		volatile bool mIsDone;

		/// <summary>Asks for a gzip body (Accept-Encoding: gzip) and unpacks it.</summary>
		public bool acceptGzip;

		/// <summary>No cookies are ever kept or sent here; the callers only turn them off.</summary>
		public bool enableCookies;

		public Response response;

		public Exception exception;

		public Request(string method, string uri)
		{
			mMethod = method;
			mUri = new Uri(uri);
		}

		/// <summary>A request with a body (the PUT of an uploaded image).</summary>
		public Request(string method, string uri, byte[] bytes) : this(method, uri)
		{
			mBody = bytes;
		}

		/// <summary>
		/// The flag's meaning cannot be seen from the only caller (WebServiceManager passes false and sets the
		/// body through Text); it changes nothing here.
		/// </summary>
		public Request(string method, string uri, bool flag) : this(method, uri)
		{
		}

		public bool isDone
		{
			get { return mIsDone; }
		}

		/// <summary>The body as UTF-8 text.</summary>
		public string Text
		{
			get { return mBody == null ? null : Encoding.UTF8.GetString(mBody); }
			set { mBody = value == null ? null : Encoding.UTF8.GetBytes(value); }
		}

		/// <summary>Adds a header line (a name may repeat).</summary>
		public void AddHeader(string name, string value)
		{
			mHeaders.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>Replaces every header of that name (case-insensitive) with this one.</summary>
		public void SetHeader(string name, string value)
		{
			mHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			AddHeader(name, value);
		}

		/// <summary>Starts the request in the background; may be called again once done, to send it again.</summary>
		public void Send()
		{
			mIsDone = false;
			response = null;
			exception = null;
			HttpRequestMessage message = BuildMessage();
			Task.Run(async () =>
			{
				try
				{
					using (message)
					using (HttpResponseMessage answer = await mClient.SendAsync(message).ConfigureAwait(false))
					{
						byte[] bytes = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						if (acceptGzip && answer.Content.Headers.ContentEncoding.Contains("gzip"))
						{
							bytes = Gunzip(bytes);
						}
						response = new Response(answer, bytes);
					}
				}
				catch (Exception e)
				{
					exception = e;
				}
				mIsDone = true;
			});
		}

		HttpRequestMessage BuildMessage()
		{
			Uri target = mUri;
			string standIn = Environment.GetEnvironmentVariable(StandInVariable);
			bool redirected = !string.IsNullOrEmpty(standIn) && IsGameHost(mUri.Host);
			if (redirected)
			{
				target = new Uri(standIn.TrimEnd('/') + mUri.PathAndQuery);
			}
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(mMethod), target);
			if (redirected)
			{
				message.Headers.Host = mUri.IsDefaultPort ? mUri.Host : mUri.Host + ":" + mUri.Port;
			}
			if (mBody != null)
			{
				message.Content = new ByteArrayContent(mBody);
			}
			if (acceptGzip)
			{
				message.Headers.TryAddWithoutValidation("Accept-Encoding", "gzip");
			}
			foreach (KeyValuePair<string, string> h in mHeaders)
			{
				// Headers such as Content-Type belong to the body, which the request headers refuse.
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
				{
					if (message.Content == null)
					{
						message.Content = new ByteArrayContent(new byte[0]);
					}
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			return message;
		}

		static bool IsGameHost(string host)
		{
			host = host.ToLowerInvariant();
			return host == "app.game.example" || host == "api.foursquare.com"
				|| host == "s3.amazonaws.com" || host.EndsWith(".s3.amazonaws.com", StringComparison.Ordinal);
		}

		static byte[] Gunzip(byte[] bytes)
		{
			using (GZipStream zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream())
			{
				zip.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
