/// <summary>
/// One row of the skills table. The client reads none of its fields; the type lets SkillsDict hold the rows.
/// </summary>
public class SkillModel : BaseResponse
{
}
