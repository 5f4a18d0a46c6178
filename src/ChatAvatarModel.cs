/*
 * Reads an avatar's model id and worn clothing from a web service response. It turns the
 * comma-separated clothing_worn field into an AvatarClothingSet by looking each id up in the game
 * data clothing dictionary. Writing back to a response is not supported. The nested comparer
 * treats two models as equal when their ids match and both clothing sets hold the same items.
 */
using UnityEngine;


using System;


using System.Collections.Generic;




using System.Collections;

public class ChatAvatarModel : BaseResponse
{
    private string mModelId;
    private AvatarClothingSet mWornClothing;

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        SerializeFrom(response, "model_id", ref mModelId);
        {
            string clothingList = string.Empty;
            // A new set is built only when clothing_worn is present; otherwise mWornClothing keeps
            // what it held, which is null on a fresh object.
            if(SerializeFrom(response, "clothing_worn", ref clothingList))
            {
                mWornClothing = new AvatarClothingSet();
                // Splitting "a,b" yields two ids, each looked up on its own; entries whose lookup
                // gives null are skipped.
                string[] entries = clothingList.Split(new char[] { ',' });
                for(int i = 0; i < entries.Length; i++)
                {
                    AvatarClothingModel clothing = GameDataManager.Instance.AvatarClothingDict[entries[i]];
                    if(clothing != null)
                    {
                        mWornClothing[clothing] = true;
                    }
                }
            }
        }
    }

    public override WebServiceResponseModel SerializeTo()
    {
        //not supported
        return null;
    }

    public string ModelId { get { return mModelId; } }
    public AvatarClothingSet WornClothing { get { return mWornClothing; } }

    public class EqualityComparer : IEqualityComparer<ChatAvatarModel>
    {
        public bool Equals(ChatAvatarModel x, ChatAvatarModel y)
        {
            if(x.mModelId != y.mModelId)
            {
                return false;
            }
            // A null clothing set equals only another null set.
            if((x.mWornClothing == null && y.mWornClothing != null) || (x.mWornClothing != null && y.mWornClothing == null))
            {
                return false;
            }
            if(x.mWornClothing == null)
            {
                return true;
            }
            // Equal counts, plus every item of x being present in y, mean both sets hold the same
            // items.
            if(x.mWornClothing.NumElements != y.mWornClothing.NumElements)
            {
                return false;
            }
            foreach(AvatarClothingModel clothing in x.mWornClothing)
            {
                if(y.mWornClothing[clothing] == false)
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(ChatAvatarModel obj)
        {
            int hash = 17;
            // Starts from 17 and folds in the model id and then each worn item's Id, multiplying
            // by 29 at each step.
            hash = hash * 29 + obj.mModelId.GetHashCode();
            if(obj.mWornClothing != null)
            {
                foreach(AvatarClothingModel clothing in obj.mWornClothing)
                {
                    hash = hash * 29 + clothing.Id.GetHashCode();
                 }
            }
            return hash;
        }
    }
}
