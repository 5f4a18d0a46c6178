using System;
using System.Collections;

public class ChatTokenPackageDict : BaseDictResponse<int, ChatTokenPackageModel>
{
    public ChatTokenPackageDict() : base()
    {
    }

    /// <summary>
    /// Keys arrive as text and are parsed to int; a non-numeric key throws FormatException and
    /// stops the load.
    /// </summary>
    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            int key = int.Parse(keys[i] as string);

            ChatTokenPackageModel f = BaseModelResponse<ChatTokenPackageModel>.Get(key);
            WebServiceResponseModel serializedSession = response.GetSubResponse(key.ToString());
            f.SerializeFrom(serializedSession, timestamp);

            AddToDict(key, f);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
