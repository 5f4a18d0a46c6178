// Stand-in for the game's servers (the game web service, the content bucket and the venue search) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// A small HTTP server on 127.0.0.1 that answers the requests the game's HTTP stand-in redirects to it
/// (GAME_STANDIN_URL), telling the game's hosts apart by the Host header:
/// - the game web service (app.game.example, or any other host): POST /1.0.5/&lt;Service&gt;/&lt;Method&gt;/ answers
///   {"request":"Service/Method","response":&lt;responses/Service/Method.json&gt;}, where each {name} in the file is
///   replaced by the request's form value of that name (JSON-escaped; empty when absent); a call without a
///   file answers 404. A call about one player, haven or mission (a form value whose name ends in _id) answers
///   from responses/Service/Method/&lt;value&gt;.json where that file is there. HEAD or GET /content/ping.txt
///   answers 200.
/// - the venue search (api.foursquare.com): GET /v2/venues/search, the venues of venues.json nearest to ll.
/// - the content bucket (s3.amazonaws.com and hosts ending in .s3.amazonaws.com): <see cref="Bucket"/>, over the
///   folder bucket/.
/// The data files are read from beside this assembly, the reply files and the bucket's files on every call.
/// </summary>
public class GameServer
{
	static readonly Regex CALL_PATH = new Regex("^/[^/]+/([A-Za-z]+)/([A-Za-z]+)/?$");
	static readonly Regex PLACEHOLDER = new Regex("\\{([A-Za-z_][A-Za-z0-9_]*)\\}");

	/// <summary>
	/// A reply set by a test for the next call of one service and method.
	/// </summary>
	class Reply
	{
		public int Status;
		public string Json;
	}

	TcpListener mListener;
	Thread mAcceptThread;
	string mResponseFolder;
	VenueSearch mVenues;
	Bucket mBucket;
	object mLock = new object();
	List<GameServerRequest> mRequests = new List<GameServerRequest>();
	Dictionary<string, Queue<Reply>> mReplies = new Dictionary<string, Queue<Reply>>();

	GameServer()
	{
	}

	/// <summary>
	/// Starts listening on 127.0.0.1 at the port, or at a free port when it is 0.
	/// </summary>
	public static GameServer Start(int port)
	{
		string folder = Path.GetDirectoryName(typeof(GameServer).Assembly.Location);
		GameServer server = new GameServer();
		server.mResponseFolder = Path.Combine(folder, "responses");
		server.mVenues = new VenueSearch(Path.Combine(folder, "venues.json"));
		server.mBucket = new Bucket(Path.Combine(folder, "bucket"));
		server.mListener = new TcpListener(IPAddress.Loopback, port);
		server.mListener.Start();
		server.Port = ((IPEndPoint)server.mListener.LocalEndpoint).Port;
		server.mAcceptThread = new Thread(server.AcceptLoop);
		server.mAcceptThread.IsBackground = true;
		server.mAcceptThread.Name = "GameServer";
		server.mAcceptThread.Start();
		return server;
	}

	public int Port { get; private set; }

	/// <summary>
	/// The content bucket's stand-in: the calls it received, its page size.
	/// </summary>
	public Bucket Bucket
	{
		get { return mBucket; }
	}

	/// <summary>
	/// The value for GAME_STANDIN_URL, e.g. http://127.0.0.1:8085.
	/// </summary>
	public string BaseUrl
	{
		get { return "http://127.0.0.1:" + Port; }
	}

	/// <summary>
	/// The web-service calls received so far, oldest first (a copy).
	/// </summary>
	public IReadOnlyList<GameServerRequest> Requests
	{
		get
		{
			lock (mLock)
			{
				return mRequests.ToArray();
			}
		}
	}

	public void Stop()
	{
		mListener.Stop();
		mAcceptThread.Join();
	}

	/// <summary>
	/// Answers the next call of the service and method with this status and response object (the part
	/// that a reply file holds, placeholders included) instead of the file, once. Replies set for the same
	/// call are used in the order they were set. An empty responseJson answers an empty body.
	/// </summary>
	public void SetReply(string service, string method, int status, string responseJson)
	{
		string key = service + "/" + method;
		lock (mLock)
		{
			if (!mReplies.ContainsKey(key))
			{
				mReplies.Add(key, new Queue<Reply>());
			}
			mReplies[key].Enqueue(new Reply { Status = status, Json = responseJson });
		}
	}

	void AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = mListener.AcceptTcpClient();
			}
			catch (SocketException)
			{
				return;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			catch (InvalidOperationException)
			{
				return;
			}
			// A thread per connection: Serve blocks on reads, and blocked pool threads would hold up the client's
			// own requests when both run in one process, as in the tests (the bucket's downloads go in parallel).
			Thread serve = new Thread(() => Serve(client));
			serve.IsBackground = true;
			serve.Start();
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				client.ReceiveTimeout = 10000;
				client.SendTimeout = 10000;
				NetworkStream stream = client.GetStream();
				HttpMessage request = HttpMessage.Read(stream);
				if (request == null)
				{
					return;
				}
				int status;
				string contentType;
				byte[] body = Bucket.Serves(request.Host) ? mBucket.Answer(request, out status, out contentType) : Encoding.UTF8.GetBytes(Answer(request, out status, out contentType));
				HttpMessage.Write(stream, status, contentType, body, request.Method == "HEAD");
			}
			catch (IOException)
			{
			}
			catch (SocketException)
			{
			}
		}
	}

	string Answer(HttpMessage request, out int status, out string contentType)
	{
		if (request.Host == "api.foursquare.com")
		{
			contentType = "application/json; charset=utf-8";
			if (request.Method == "GET" && request.Path == "/v2/venues/search")
			{
				return mVenues.Search(request.Query, out status);
			}
			status = 404;
			return "{\"meta\":{\"code\":404,\"errorType\":\"endpoint_error\",\"errorDetail\":\"Not found\"},\"response\":{}}";
		}

		return AnswerGame(request, out status, out contentType);
	}

	string AnswerGame(HttpMessage request, out int status, out string contentType)
	{
		bool isGet = request.Method == "GET" || request.Method == "HEAD";
		if (isGet && request.Path == "/content/ping.txt")
		{
			status = 200;
			contentType = "text/plain; charset=utf-8";
			return "ok";
		}

		Match call = CALL_PATH.Match(request.Path);
		if (request.Method == "POST" && call.Success)
		{
			return AnswerCall(call.Groups[1].Value, call.Groups[2].Value, Encoding.UTF8.GetString(request.Body), out status, out contentType);
		}

		status = 404;
		contentType = "text/plain; charset=utf-8";
		return "Not found: " + request.Method + " " + request.Path;
	}

	string AnswerCall(string service, string method, string body, out int status, out string contentType)
	{
		Dictionary<string, string> form = HttpMessage.ParsePairs(body);
		string key = service + "/" + method;
		Reply reply = null;
		lock (mLock)
		{
			mRequests.Add(new GameServerRequest(service, method, form));
			if (mReplies.ContainsKey(key) && mReplies[key].Count > 0)
			{
				reply = mReplies[key].Dequeue();
			}
		}

		string json;
		if (reply != null)
		{
			status = reply.Status;
			json = reply.Json;
		}
		else
		{
			string file = Path.Combine(mResponseFolder, service, method + ".json");
			foreach (KeyValuePair<string, string> pair in form)
			{
				string own = Path.Combine(mResponseFolder, service, method, pair.Value + ".json");
				if (pair.Key.EndsWith("_id", StringComparison.Ordinal) && File.Exists(own))
				{
					file = own;
					break;
				}
			}
			if (!File.Exists(file))
			{
				status = 404;
				contentType = "text/plain; charset=utf-8";
				return "No reply for " + key;
			}
			status = 200;
			json = File.ReadAllText(file);
		}

		contentType = "application/json; charset=utf-8";
		if (string.IsNullOrEmpty(json))
		{
			return string.Empty;
		}
		string response = PLACEHOLDER.Replace(json, match =>
		{
			string value;
			return form.TryGetValue(match.Groups[1].Value, out value) ? EscapeJson(value) : string.Empty;
		});
		return "{\"request\":\"" + key + "\",\"response\":" + response + "}";
	}

	/// <summary>
	/// The text as it goes between the quotes of a JSON string.
	/// </summary>
	static string EscapeJson(string value)
	{
		StringBuilder escaped = new StringBuilder(value.Length);
		foreach (char c in value)
		{
			switch (c)
			{
			case '"': escaped.Append("\\\""); break;
			case '\\': escaped.Append("\\\\"); break;
			case '\n': escaped.Append("\\n"); break;
			case '\r': escaped.Append("\\r"); break;
			case '\t': escaped.Append("\\t"); break;
			default:
				if (c < ' ')
				{
					escaped.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					escaped.Append(c);
				}
				break;
			}
		}
		return escaped.ToString();
	}
}
