/// <summary>
/// A PlayerModel subtype with no added members or behaviour.
/// </summary>
public class FriendModel : PlayerModel
{
    public FriendModel()
    {
    }
}
