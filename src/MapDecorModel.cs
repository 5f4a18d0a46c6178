/// <summary>
/// One decoration of a decor set. The client reads none of its fields; DecorModel only holds it.
/// </summary>
public class MapDecorModel : BaseResponse
{
}
