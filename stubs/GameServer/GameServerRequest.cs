// Stand-in for the game's servers: one web-service call as the stand-in received it, for tests to check.
using System.Collections.Generic;

/// <summary>
/// A call to the game web service: POST /1.0.5/&lt;Service&gt;/&lt;Method&gt;/ and its decoded form values
/// (token, client_platform, client_sequence and the call's own pairs).
/// </summary>
public class GameServerRequest
{
	public GameServerRequest(string service, string method, IReadOnlyDictionary<string, string> form)
	{
		Service = service;
		Method = method;
		Form = form;
	}

	public string Service { get; private set; }
	public string Method { get; private set; }
	public IReadOnlyDictionary<string, string> Form { get; private set; }
}
