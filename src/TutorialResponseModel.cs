using System;

/// <summary>
/// A canned reply to one web service call during the tutorial: the tutorial step it belongs to,
/// the request parameters it answers (none means it answers any call of its method) and the reply
/// itself, which is played back as if the server had sent it.
/// </summary>
public class TutorialResponseModel : BaseResponse
{
	#region fields

	private int mIndex;
	private WebServiceResponseModel mParameters;
	private WebServiceResponseModel mResponse;

	#endregion

	#region constructors

	public TutorialResponseModel()
	{
	}

	#endregion

	#region methods

	public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
	{
		base.SerializeFrom(response, timestamp);

		BaseResponse.SerializeFrom(response, "index", ref mIndex);
		mParameters = response.GetSubResponse("parameters");
		mResponse = response.GetSubResponse("response");
	}

	/// <summary>
	/// TutorialDict adds service_name and method_name to what this writes.
	/// </summary>
	public override WebServiceResponseModel SerializeTo()
	{
		WebServiceResponseModel result = base.SerializeTo();

		BaseResponse.SerializeTo(ref result, "index", mIndex);
		if (mParameters != null)
		{
			result.SetSubResponse("parameters", mParameters);
		}
		if (mResponse != null)
		{
			result.SetSubResponse("response", mResponse);
		}

		return result;
	}

	#endregion

	#region properties

	public int Index { get { return mIndex; } }
	public WebServiceResponseModel Parameters { get { return mParameters; } }

	/// <summary>
	/// The whole reply as the server would send it; its ToString is the JSON text.
	/// </summary>
	public WebServiceResponseModel Response { get { return mResponse; } }

	#endregion
}
