/*
 * Holds one image layer of an avatar clothing item, read from a web response, tied to its
 * AvatarClothingModel by id and sortable by depth. SerializeFrom reads the layer keys and resolves
 * the clothing from its id, and SerializeTo writes the same keys back along with that clothing's
 * Id. Writing therefore depends on the clothing having been resolved when the layer was read.
 */
using System;

using UnityEngine;

//< Avatar Clothing Layer Model used in the Black Armory
public class AvatarClothingLayerModel : BaseResponse
{
    private string                  mId;
    private string                  mImage;
    private int                     mDepth;
    private bool                    mShowInHeadshot;
    private Vector2                 mPosition = Vector2.zero;
    private AvatarClothingModel     mClothing;
    
    public AvatarClothingLayerModel() : base()
    {
    }
    
    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);
        
        BaseResponse.SerializeFrom(response, "layer_id", ref mId);
        BaseResponse.SerializeFrom(response, "image", ref mImage);
        BaseResponse.SerializeFrom(response, "depth", ref mDepth);
        BaseResponse.SerializeFrom(response, "show_in_headshot", ref mShowInHeadshot);
        
        // The response carries only the clothing id, and the model instance is looked up through
        // the shared Get of BaseModelResponse<AvatarClothingModel>.
        mClothing = BaseModelResponse<AvatarClothingModel>.Get(response.GetString("clothing_id"));
    }
    
    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel rtn = base.SerializeTo();
        
        SerializeTo(ref rtn, "layer_id", mId);
        SerializeTo(ref rtn, "image", mImage);
        SerializeTo(ref rtn, "depth", mDepth);
        SerializeTo(ref rtn, "show_in_headshot", mShowInHeadshot);

        rtn.SetString("clothing_id", mClothing.Id);
        
        return rtn;
    }
    
    public string Id
    {
        get { return mId; }
    }

    public string Image
    {
        get { return mImage; }
    }
    
    public int Depth
    {
        get { return mDepth; }
    }
    
    public bool ShowInHeadshot
    {
        get { return mShowInHeadshot; }
    }
    
    public Vector2 Position
    {
        get { return mPosition; }
    }
    
    public AvatarClothingModel Clothing
    {
        get { return mClothing; }
    }
    
    /// <summary>
    /// Comparison that sorts layers by ascending Depth: depths 2 and 5 give -3, so layer1 sorts
    /// ahead of layer2.
    /// </summary>
    public static int CompareLayer(AvatarClothingLayerModel layer1, AvatarClothingLayerModel layer2)
    {
        return (layer1.Depth - layer2.Depth);
    }
}
