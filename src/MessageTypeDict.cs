/*
 * Builds the message type dictionary from a response keyed by type id. Each key's MessageTypeModel
 * comes from BaseModelResponse.Get, is filled from that key's sub-response with the shared
 * timestamp, and is stored under the same key.
 */
using System;
using System.Collections;

public class MessageTypeDict : BaseDictResponse<string, MessageTypeModel>
{
    public MessageTypeDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;
            MessageTypeModel messageTypeModel = BaseModelResponse<MessageTypeModel>.Get(key);
            WebServiceResponseModel serializedMessageType = response.GetSubResponse(key.ToString());
            messageTypeModel.SerializeFrom(serializedMessageType, timestamp);

            AddToDict(key, messageTypeModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
