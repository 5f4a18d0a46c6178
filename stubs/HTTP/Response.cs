// Stand-in for the UnityHTTP library (HTTP.Response): the answer to an HTTP.Request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace HTTP
{
	/// <summary>Status, headers and body of a finished request.</summary>
	public class Response
	{
		public int status;

		List<KeyValuePair<string, string>> mHeaders = new List<KeyValuePair<string, string>>();
		byte[] mBytes;

		internal Response(HttpResponseMessage answer, byte[] bytes)
		{
			status = (int)answer.StatusCode;
			mBytes = bytes;
			// As the server wrote them (a Date header is used as given to sign the next request).
			foreach (KeyValuePair<string, HeaderStringValues> h in answer.Headers.NonValidated)
			{
				mHeaders.Add(new KeyValuePair<string, string>(h.Key, h.Value.ToString()));
			}
			foreach (KeyValuePair<string, HeaderStringValues> h in answer.Content.Headers.NonValidated)
			{
				mHeaders.Add(new KeyValuePair<string, string>(h.Key, h.Value.ToString()));
			}
		}

		/// <summary>The body.</summary>
		public byte[] Bytes
		{
			get { return mBytes; }
		}

		/// <summary>The body as UTF-8 text.</summary>
		public string Text
		{
			get { return Encoding.UTF8.GetString(mBytes); }
		}

		/// <summary>The value of the header (name case-insensitive), or an empty string when absent.</summary>
		public string GetHeader(string name)
		{
			foreach (KeyValuePair<string, string> h in mHeaders)
			{
				if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					return h.Value;
				}
			}
			return string.Empty;
		}
	}
}
