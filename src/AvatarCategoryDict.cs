/*
 * Reads a response keyed by category name into a dictionary of avatar category models, one entry
 * per top-level key. Each model comes from BaseModelResponse.Get with that key, the same lookup
 * AvatarClothingModel and AvatarPlacementModel use to turn their category_id values into category
 * objects.
 */
using System;
using System.Collections;

public class AvatarCategoryDict : BaseDictResponse<string, AvatarCategoryModel>
{
    public AvatarCategoryDict() : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        ArrayList keys = response.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            string key = keys[i] as string;

            AvatarCategoryModel c = BaseModelResponse<AvatarCategoryModel>.Get(key);
            WebServiceResponseModel serializedCategory = response.GetSubResponse(key);
            // A key with no nested sub-response still gets an entry, carrying only the id and name
            // set below.
            if (serializedCategory != null)
                c.SerializeFrom(serializedCategory, timestamp);

            // Set after SerializeFrom, so the key is always the final value of both Id and Name.
            c.Id = key;
            c.Name = key;

            AddToDict(key, c);
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return base.SerializeTo();
    }
}
