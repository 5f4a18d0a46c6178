/*
 * Reads a chat preview: a count of new messages under the key new and, when a latest_post
 * sub-response exists, that post as a ChatMessageModel.
 */
using System;

public class ChatPreviewModel : BaseResponse
{
    private int mNewCount;
    private ChatMessageModel mMessagePreview;

    public ChatPreviewModel()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        BaseResponse.SerializeFrom(response, "new", ref mNewCount);

        WebServiceResponseModel latestPost = response.GetSubResponse("latest_post");

        // With no latest_post, MessagePreview stays null.
        if (latestPost != null)
        {
            mMessagePreview = new ChatMessageModel();
            mMessagePreview.SerializeFrom(latestPost, timestamp);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    public int NewCount { get { return mNewCount; } }

    public ChatMessageModel MessagePreview { get { return mMessagePreview; } }
}
