/// <summary>
/// Tags a notification by kind with a settable type; a plain GrowlModel reads as Chat, the first
/// enum value, until it is set, and ChatGrowlModel sets Chat explicitly.
/// </summary>
public class GrowlModel
{
    public enum GrowlType
    {
        Chat,
        Skill,
        Mission,
        Hunt
    }

    #region fields

    private GrowlType mType;

    #endregion

    #region constructors

    public GrowlModel()
    {
    }

    #endregion

    #region properties

    public GrowlType type { get { return mType; } set { mType = value; } }

    #endregion
}

public class ChatGrowlModel : GrowlModel
{
    public ChatGrowlModel() 
    {
        type = GrowlType.Chat;
    }
}
