/// <summary>
/// One row of the faction table. The client reads none of its fields: the player's faction is a FactionType.
/// </summary>
public class FactionModel : BaseModelResponse<FactionModel>
{
}
