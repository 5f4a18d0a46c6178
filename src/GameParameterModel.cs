/// <summary>
/// Holds one game parameter's key and value as text. IntValue parses the value on every access and
/// gives 0 when it is not a valid integer: "15" gives 15, while "abc" or null gives 0.
/// </summary>
public class GameParameterModel
{
    private string mKey;
    private string mValue;

    public GameParameterModel(string key, string value)
    {
        mKey = key;
        mValue = value;
    }

    public string Key                       { get { return mKey; } }
    public string StringValue               
    {
        get { return mValue; }
    }

    public int IntValue                     
    { 
        get
        {
            int result;
            if (int.TryParse(mValue, out result))
                return result;

            return 0;
        }
    }
}
