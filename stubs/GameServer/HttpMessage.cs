// Stand-in for the game's servers: the small HTTP/1.1 reading and writing the stand-in server needs (one request per connection).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// One HTTP request as read from a connection: the method, the path and query, the Host header (without
/// its port, in lower case) and the body. Only Content-Length bodies are read.
/// </summary>
class HttpMessage
{
	const int MAX_HEAD = 64 * 1024;

	public string Method;
	public string Path;
	public string Query;
	public string Host;
	public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	public byte[] Body = new byte[0];

	/// <summary>
	/// Reads the request line, the headers and the body; null when the connection closed or sent no valid
	/// request.
	/// </summary>
	public static HttpMessage Read(Stream stream)
	{
		byte[] buffer = new byte[MAX_HEAD];
		int length = 0;
		int headEnd = -1;
		while (headEnd < 0)
		{
			if (length == buffer.Length)
			{
				return null;
			}
			int read = stream.Read(buffer, length, buffer.Length - length);
			if (read <= 0)
			{
				return null;
			}
			length += read;
			headEnd = IndexOfHeadEnd(buffer, length);
		}

		string[] lines = Encoding.ASCII.GetString(buffer, 0, headEnd).Split("\r\n");
		string[] requestLine = lines[0].Split(' ');
		if (requestLine.Length < 3)
		{
			return null;
		}

		HttpMessage message = new HttpMessage();
		message.Method = requestLine[0].ToUpperInvariant();
		string target = requestLine[1];
		int queryStart = target.IndexOf('?');
		message.Path = queryStart < 0 ? target : target.Substring(0, queryStart);
		message.Query = queryStart < 0 ? string.Empty : target.Substring(queryStart + 1);
		for (int i = 1; i < lines.Length; i++)
		{
			int colon = lines[i].IndexOf(':');
			if (colon > 0)
			{
				message.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
			}
		}

		string host;
		message.Headers.TryGetValue("Host", out host);
		host = (host ?? string.Empty).ToLowerInvariant();
		int portStart = host.LastIndexOf(':');
		message.Host = portStart < 0 ? host : host.Substring(0, portStart);

		string contentLength;
		int bodyLength = 0;
		if (message.Headers.TryGetValue("Content-Length", out contentLength) && !int.TryParse(contentLength, out bodyLength))
		{
			return null;
		}
		if (bodyLength > 0)
		{
			byte[] body = new byte[bodyLength];
			int have = Math.Min(length - (headEnd + 4), bodyLength);
			Array.Copy(buffer, headEnd + 4, body, 0, have);
			while (have < bodyLength)
			{
				int read = stream.Read(body, have, bodyLength - have);
				if (read <= 0)
				{
					return null;
				}
				have += read;
			}
			message.Body = body;
		}
		return message;
	}

	/// <summary>
	/// Decodes name=value pairs joined by '&amp;' (a query or a form body); a repeated name keeps its last
	/// value.
	/// </summary>
	public static Dictionary<string, string> ParsePairs(string text)
	{
		Dictionary<string, string> pairs = new Dictionary<string, string>();
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int equals = pair.IndexOf('=');
			string name = equals < 0 ? pair : pair.Substring(0, equals);
			string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
			pairs[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
		}
		return pairs;
	}

	/// <summary>
	/// Writes a complete response and asks the client to close the connection; a HEAD response carries the
	/// headers only.
	/// </summary>
	public static void Write(Stream stream, int status, string contentType, byte[] bytes, bool headOnly)
	{
		StringBuilder head = new StringBuilder();
		head.Append("HTTP/1.1 ").Append(status).Append(' ').Append(Reason(status)).Append("\r\n");
		head.Append("Date: ").Append(DateTime.UtcNow.ToString("r")).Append("\r\n");
		head.Append("Content-Type: ").Append(contentType).Append("\r\n");
		head.Append("Content-Length: ").Append(bytes.Length).Append("\r\n");
		head.Append("Connection: close\r\n\r\n");
		byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
		stream.Write(headBytes, 0, headBytes.Length);
		if (!headOnly)
		{
			stream.Write(bytes, 0, bytes.Length);
		}
		stream.Flush();
	}

	static int IndexOfHeadEnd(byte[] buffer, int length)
	{
		for (int i = 0; i + 3 < length; i++)
		{
			if (buffer[i] == '\r' && buffer[i + 1] == '\n' && buffer[i + 2] == '\r' && buffer[i + 3] == '\n')
			{
				return i;
			}
		}
		return -1;
	}

	static string Reason(int status)
	{
		switch (status)
		{
		case 200: return "OK";
		case 400: return "Bad Request";
		case 403: return "Forbidden";
		case 404: return "Not Found";
		case 405: return "Method Not Allowed";
		case 500: return "Internal Server Error";
		case 501: return "Not Implemented";
		case 503: return "Service Unavailable";
		default: return "Status";
		}
	}
}
