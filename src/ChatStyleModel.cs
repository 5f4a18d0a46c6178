/*
 * Holds the display style of a chat message as four strings read from the background, color,
 * weight and style keys; SerializeTo returns null, so the style is not written back.
 */
using System;

public class ChatStyleModel : BaseResponse
{
    private string mBackground;
    private string mColour;
    private string mWeight;
    private string mStyle;

    public ChatStyleModel()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        BaseResponse.SerializeFrom(response, "background", ref mBackground);
        // The key color fills the field and property spelled Colour.
        BaseResponse.SerializeFrom(response, "color", ref mColour);
        BaseResponse.SerializeFrom(response, "weight", ref mWeight);
        BaseResponse.SerializeFrom(response, "style", ref mStyle);
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    public string Background { get { return mBackground; } }

    public string Colour { get { return mColour; } }

    public string Weight { get { return mWeight; } }

    public string Style { get { return mStyle; } }

}
