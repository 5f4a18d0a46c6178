/// <summary>
/// Avatar response model exposing a clothing list; reading a response only runs the base reader and
/// sets no field here, and SerializeTo returns null.
/// </summary>
public class AvatarModel : BaseResponse
{
    private BetterList<AvatarClothingModel> mClothing;

    #region properties

    public BetterList<AvatarClothingModel> Clothing { get { return mClothing; } }

    #endregion

    public AvatarModel()
    {
    }

    #region implemented abstract members of BaseResponse

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    #endregion
}
