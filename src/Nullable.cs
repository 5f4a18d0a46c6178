/// <summary>
/// Makes any instance usable as a condition: true when it is not null.
/// </summary>
public class Nullable { 
	public static implicit operator bool(Nullable o) {
		return o != null;
	}
}
