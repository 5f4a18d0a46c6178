/*
 * Maps a category record to and from WebServiceResponseModel: SerializeFrom runs the base pass and
 * then fills mId and mName from the response, while SerializeTo writes only the id back onto the
 * base output.
 */
using System;

using UnityEngine;

//< Avatar Category Model used in the Black Armory
public class AvatarCategoryModel : BaseModelResponse<AvatarCategoryModel>
{
    private string mId;
    private string mName;
    
    public AvatarCategoryModel()
    {   
    }
    
    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        // Base fields are read before the category keys, and SerializeTo keeps the same order.
        base.SerializeFrom(response, timestamp);
        
        SerializeFrom(response, "category_id", ref mId);
        SerializeFrom(response, "category_id", ref mName);
    }
    
    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel rtn = base.SerializeTo();
        
        SerializeTo(ref rtn, "category_id", mId);
        
        return rtn;
    }
    
    public string Id
    {
        get { return mId;}
        set { mId = value;}
    }
    
    public string Name
    {
        get { return mName;}
        set { mName = value;}
    }
}
