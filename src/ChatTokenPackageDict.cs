/*
 * Builds a dictionary of chat token packages keyed by integer id. The response's string keys are
 * parsed to int, each model comes from BaseModelResponse.Get with that int, and it is filled from
 * the matching sub-response.
 */
using System;
using System.Collections;

public class ChatTokenPackageDict : BaseDictResponse<int, ChatTokenPackageModel>
{
    public ChatTokenPackageDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            // int.Parse throws on a non-numeric key. The sub-response is then looked up by the
            // parsed number turned back into text, so a key such as "007" is looked up as "7".
            int key = int.Parse(keys[i] as string);

            ChatTokenPackageModel packageModel = BaseModelResponse<ChatTokenPackageModel>.Get(key);
            WebServiceResponseModel serializedPackage = response.GetSubResponse(key.ToString());
            packageModel.SerializeFrom(serializedPackage, timestamp);

            AddToDict(key, packageModel);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
