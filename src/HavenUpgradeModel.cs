/// <summary>
/// Reads one haven upgrade: the equipment it refers to, looked up by string id in the game data's
/// equipment table, plus its level and progress.
/// </summary>
public class HavenUpgradeModel : BaseResponse
{
    #region fields

    private EquipmentModel mEquipment;
    private int mLevel;
    private int mProgress;

    #endregion

    #region constructors

    public HavenUpgradeModel()
    {
    }

    #endregion

    #region methods

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        if (response.HasKey("equipment_id")) {
            // Without equipment_id, Equipment stays null while level and progress are still read.
            mEquipment = SingletonMonoBehaviour<GameDataManager>.Instance.EquipmentDict[response.GetString("equipment_id")];
        }

        BaseResponse.SerializeFrom(response, "level", ref mLevel);
        BaseResponse.SerializeFrom(response, "progress", ref mProgress);
    }

    public override WebServiceResponseModel SerializeTo()
    {
        return null;
    }

    #endregion

    #region properties

    public EquipmentModel Equipment { get { return mEquipment; } }
    public int Level { get { return mLevel; } }
    public int Progress { get { return mProgress; } }

    #endregion
}
