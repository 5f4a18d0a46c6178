/*
 * Holds one clothing entry: its prices, flags, model id, and references to its category, its
 * placement, the placements it conceals and its texture layers. SerializeFrom fills the fields and
 * resolves category and placement ids to model objects through BaseModelResponse.Get. SerializeTo
 * writes them back as ids. OrderedTextureNames turns the layers into a texture list headed by a
 * base texture the caller supplies. Name looks up the key derived from the clothing id.
 */
using System;
using System.Collections;

public class AvatarClothingModel : BaseModelResponse<AvatarClothingModel>
{
    private string mId;
    private string mName;
    private int mPrice;
    private int mCreditPrice;
    private bool mCreditOnly;
    private string mModelId;
    private bool mHidden;

    private AvatarCategoryModel mCategory;
    private AvatarPlacementModel mPlacement;
    /// <summary>
    /// Never null. It is cleared and refilled only when a response carries concealed_placements, so
    /// a later response without that key keeps the earlier list.
    /// </summary>
    private BetterList<AvatarPlacementModel> mConcealedPlacements = new BetterList<AvatarPlacementModel>();

    /// <summary>
    /// Stays null until a response with a layers sub-response arrives, and each such response
    /// replaces the whole list. Readers of Layers must allow for null.
    /// </summary>
    private BetterList<AvatarClothingLayerModel> mLayers;
    /// <summary>
    /// When disable_layers is present, this is replaced by the array read from it. Otherwise it
    /// keeps its previous contents.
    /// </summary>
    private BetterList<string> mDisabledLayers = new BetterList<string>();

    public AvatarClothingModel()
        : base()
    {
    }

    public override void SerializeFrom(WebServiceResponseModel response, DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        // clothing id is primary key. clothing name is derived from this
        if (BaseResponse.SerializeFrom(response, "clothing_id", ref mId))
		    mName = "clothing_name_" + mId;

        BaseResponse.SerializeFrom(response, "price", ref mPrice);
        BaseResponse.SerializeFrom(response, "credits_price", ref mCreditPrice);
        BaseResponse.SerializeFrom(response, "credit_only", ref mCreditOnly);
        
        BaseResponse.SerializeFrom(response, "model_id", ref mModelId);
        BaseResponse.SerializeFrom(response, "hidden", ref mHidden);

        // An absent category_id or placement_id leaves the earlier reference in place. A present
        // one is resolved to a model object by id.
        if (response.HasKey("category_id"))
            mCategory = BaseModelResponse<AvatarCategoryModel>.Get(response.GetString("category_id"));

        if (response.HasKey("placement_id"))
            mPlacement = BaseModelResponse<AvatarPlacementModel>.Get(response.GetString("placement_id"));

        BetterList<string> concealedModels = response.GetArray<string>("concealed_placements");
        if (concealedModels != null)
        {
            // Cleared before refilling so repeated reads do not pile up entries. A present but
            // empty array leaves the list empty.
            mConcealedPlacements.Clear();
            for (int i = 0; i < concealedModels.size; i++)
                mConcealedPlacements.Add(BaseModelResponse<AvatarPlacementModel>.Get(concealedModels[i]));
        }

        WebServiceResponseModel layers = response.GetSubResponse("layers");
        if (layers != null)
        {
            mLayers = new BetterList<AvatarClothingLayerModel>();
            ArrayList keys = layers.Keys;
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i] as string;
                // Layers are built here with new rather than fetched with Get. Their outer keys
                // are not kept, and SerializeTo keys each layer by its own Id instead.
                AvatarClothingLayerModel m = new AvatarClothingLayerModel();
                m.SerializeFrom(layers.GetSubResponse(key), timestamp);
                mLayers.Add(m);
            }
        }

        if (response.HasKey("disable_layers"))
            mDisabledLayers = response.GetArray<string>("disable_layers");
    }

    public override WebServiceResponseModel SerializeTo()
    {
        // Category, placement and concealed placements are written as ids, matching the keys
        // SerializeFrom reads. No name key is written, because the name is rebuilt from
        // clothing_id on read.
        WebServiceResponseModel response = base.SerializeTo();

        BaseResponse.SerializeTo(ref response, "clothing_id", mId);
        BaseResponse.SerializeTo(ref response, "price", mPrice);
        BaseResponse.SerializeTo(ref response, "credits_price", mCreditPrice);
        BaseResponse.SerializeTo(ref response, "credit_only", mCreditOnly);

        BaseResponse.SerializeTo(ref response, "model_id", mModelId);
        BaseResponse.SerializeTo(ref response, "hidden", mHidden);
        // An entry read without a category or placement is written without it, as it was read.
        if (mCategory != null)
            response.SetString("category_id", mCategory.Id);
        if (mPlacement != null)
            response.SetString("placement_id", mPlacement.Id);
        // Concealed placements go out as a list of their Id values, in list order.
        BetterList<string> concealedPlacements = new BetterList<string>();
        for (int i = 0; i < mConcealedPlacements.size; i++)
            concealedPlacements.Add(mConcealedPlacements[i].Id);
        response.SetArray("concealed_placements", concealedPlacements);

        WebServiceResponseModel layers = new WebServiceResponseModel();
        // The null test in the loop condition lets an entry with no layers still write an empty
        // layers sub-response.
        for (int i = 0; mLayers != null && i < mLayers.size; i++)
        {
            WebServiceResponseModel serializedLayer = mLayers[i].SerializeTo();
            if (serializedLayer != null)
                layers.SetSubResponse(mLayers[i].Id, serializedLayer);
        }
        response.SetSubResponse("layers", layers);

        response.SetArray("disable_layers", mDisabledLayers);

        return response;
    }

    /// <summary>
    /// Returns one slot more than the layer count. Index 0 holds baseModelTexture, and the layer
    /// images follow in the order AvatarClothingLayerModel.CompareLayer gives. For example, three
    /// layers give a four-element array, and no layers gives just the base texture.
    /// </summary>
    public void OrderedTextureNames(string baseModelTexture, out string[] textureNames)
    {
        // Texture at [0] always constitutes the base avatar model
        // then sort custom layers by z-index

        BetterList<AvatarClothingLayerModel> orderedLayers = new BetterList<AvatarClothingLayerModel>();
        // Layers are copied into a new list so that sorting does not reorder mLayers itself.
        for (int i = 0; mLayers != null && i < mLayers.size; i++)
        {
            orderedLayers.Add(mLayers[i]);
        }
        orderedLayers.Sort(AvatarClothingLayerModel.CompareLayer);

        textureNames = new string[orderedLayers.size + 1];
        textureNames[0] = baseModelTexture;
        for (int i = 0; i < orderedLayers.size; i++)
            textureNames[i + 1] = orderedLayers[i].Image;
    }


    public string Id                                { get { return mId; } }
    /// <summary>
    /// mName is the derived key, for example clothing_id 12 gives clothing_name_12. It is resolved
    /// on every access through GameDataManager's localization dictionary.
    /// </summary>
    public string Name                              { get { return SingletonMonoBehaviour<GameDataManager>.Instance.LocalizationDict[mName]; } }
    public int Price                                { get { return mPrice; } }

    public int CreditPrice                          { get { return mCreditPrice; } }
    public bool CreditOnly                          { get { return mCreditOnly; } }

    public bool Hidden                              { get { return mHidden; } }

    public string ModelId                           { get { return mModelId; } }
    public AvatarCategoryModel Category             { get { return mCategory; } }
    public AvatarPlacementModel Placement           { get { return mPlacement; } }
    public BetterList<AvatarClothingLayerModel> Layers  { get { return mLayers; } }
    public BetterList<AvatarPlacementModel> ConcealedPlacements { get { return mConcealedPlacements; } }
    public BetterList<string> DisabledLayers        { get { return mDisabledLayers; } }
}
