using System;

/// <summary>
/// Generic data wrapper class that stores a value of any type, along with a timestamp for when the value was persisted locally
/// </summary>
public class TimestampedObj<T> 
{
	/// <summary>
	/// Fields are public so the value and its persist time can be set directly.
	/// </summary>
	public T value;
	public DateTime timestamp;

	public TimestampedObj() { }

	public TimestampedObj(T value)
	{
		this.value = value;
	}
}
