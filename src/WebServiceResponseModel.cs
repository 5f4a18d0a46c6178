using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

/// <summary>
/// Generic data wrapper class for the responses returned by the web services
/// </summary>
public class WebServiceResponseModel
{
	/// <summary>
	/// Starts as an empty JSON object so the setters can add fields at once.
	/// </summary>
	public WebServiceResponseModel()
    {
		mJson = new JSONObject(JSONObject.Type.OBJECT);
    }

	public WebServiceResponseModel(JSONObject json)
	{
		mJson = json;
	}

	public WebServiceResponseModel(string str)
	{
		mJson = new JSONObject(str);
	}

	public override string ToString()
	{
		return mJson.ToString();
	}

	public ArrayList Keys
	{
		get
		{
			return mJson.keys;
		}
	}

	/// <summary>
	/// Does the response contain any data for the given key?
	/// </summary>
	public bool HasKey(string key)
	{
		return mJson.HasField(key);
	}

	/// <summary>
	/// Converts a JSON node to a plain value: string, double, nested model, ArrayList or bool; null
	/// and other kinds yield null.
	/// </summary>
	private object GetObject(JSONObject obj)
	{
		switch(obj.type)
		{
		case JSONObject.Type.STRING:
			return obj.str;
			
		case JSONObject.Type.NUMBER:
			return obj.n;
			
		case JSONObject.Type.OBJECT:
			return new WebServiceResponseModel(obj);
			
		case JSONObject.Type.ARRAY:
			ArrayList array = new ArrayList();
			for (int i = 0; i < obj.list.Count; i++)
			{
				JSONObject element = obj.list[i] as JSONObject;
				object elemObj = GetObject(element);

				// Null elements are dropped, so array indices can shift, e.g. [1, null, 2] becomes
				// two items.
				if (elemObj != null)
				{
					array.Add(elemObj);
				}
			}
			return array;
			
		case JSONObject.Type.BOOL:
			return obj.b;

		default:
			return null;
		}
	}

	private void SetObject(string key, object value)
	{
		// Unsupported types, such as long, are silently skipped; a null value throws.
		if (value.GetType() == typeof(string))
		{
			SetString(key, value as string);
		}
		else if (value.GetType() == typeof(int))
		{
			SetInt(key, (int)value);
		}
		else if (value.GetType() == typeof(double))
		{
			mJson.SetField(key, new JSONObject(Convert.ToSingle(value)));
		}
		else if (value.GetType() == typeof(decimal))
		{
			SetDecimal(key, (decimal)value);
		}
		else if (value.GetType() == typeof(WebServiceResponseModel))
		{
			SetSubResponse(key, value as WebServiceResponseModel);
		}
		else if (value.GetType() == typeof(ArrayList))
		{
			SetArray(key, value as ArrayList);
		}
		else if (value.GetType() == typeof(bool))
		{
			SetBool(key, (bool)value);
		}
	}
	
	/// <summary>
	/// Helper function that retrieves a string value from the response for a given key
	/// </summary>
	public string GetString(string key)
	{
		JSONObject json = mJson[key];
		// Uses JSONObject's implicit bool conversion to treat a missing field as absent.
		if( !json )
			return null;
					
		// Numbers and bools are accepted and returned as their text, e.g. 3 gives "3".
		if (json.type != JSONObject.Type.STRING && json.type != JSONObject.Type.NUMBER && json.type != JSONObject.Type.BOOL)
			return null;

		object strObj = GetObject(json);

		if (strObj.GetType() == typeof(string))
    	{
			string strVal = strObj.ToString();
			if (strVal.Contains(@"\u00"))
			{
				Regex regex = new Regex(@"\\u(?<Value>[a-zA-Z0-9]{4})", RegexOptions.Compiled);
				strVal = regex.Replace(strVal, match => ((char)int.Parse(match.Value.Substring(2), System.Globalization.NumberStyles.HexNumber)).ToString());
				return strVal;
			}
			
			return (string)strObj;
		}
		else if (strObj.GetType() == typeof(double) || strObj.GetType() == typeof(bool))
		{
			return strObj.ToString();
		}

		return null;
	}	

	/// <summary>
	/// Helper function that sets a string value in the response for a given key
	/// </summary>
	public void SetString(string key, string value)
	{
		if (value == null)
		{
			value = string.Empty;
		}

		// Quotes and backslashes in the value are escaped before it is quoted.
		mJson.SetField(key, new JSONObject("\"" + EscapeJsonString(value) + "\""));
	}

	/// <summary>
	/// Helper function that retrieves an int value from the response for a given key
	/// </summary>
	public int GetInt(string key)
	{
		// Truncates toward zero, and the cast throws OverflowException beyond the int range.
		return (int)GetDecimal(key);
	}

	/// <summary>
	/// Helper function that sets an int value in the response for a given key
	/// </summary>
	public void SetInt(string key, int value)
	{
		// Written as the number's text, so ints above 2^24 (16,777,216) keep every digit, which a
		// float would not.
		mJson.SetField(key, new JSONObject(value.ToString(System.Globalization.CultureInfo.InvariantCulture))); 
	}


	/// <summary>
	/// Helper function that retrieves a decimal value from the response for a given key
	/// </summary>
	public decimal GetDecimal(string key)
	{
		JSONObject json = mJson[key];
		// Missing fields, wrong types and unparsable strings all read as 0, so they cannot be told
		// from a real zero.
		if( !json )
			return 0;

		if (json.type != JSONObject.Type.STRING && json.type != JSONObject.Type.NUMBER && json.type != JSONObject.Type.BOOL)
			return 0;
					
		object numObj = GetObject(json);
		if (numObj.GetType() == typeof(string))
		{
			decimal num;
			if (Decimal.TryParse((string)numObj, out num))
			{
				return num;
			}
		}
		else if (numObj.GetType() == typeof(double))
		{
			return GetTypedObject<decimal>(numObj);
		}
		else if (numObj.GetType() == typeof(bool))
		{
			// Booleans map to 1 and 0, which is how GetBool reads them back.
			return (bool)numObj ? 1 : 0;
		}
		
		return 0;
	}
	/// <summary>
	/// Helper function that sets a decimal value in the response for a given key
	/// </summary>
	public void SetDecimal(string key, decimal value)
	{
		// Passing through float keeps only about seven significant digits, e.g. 123456789 is
		// stored as 123456792.
		mJson.SetField(key, new JSONObject(Convert.ToSingle(value)));
	}

	/// <summary>
	/// Helper function that retrieves a sub response from the response for a given key
	/// </summary>
	public WebServiceResponseModel GetSubResponse(string key)
	{
		JSONObject json = mJson[key];
		if( !json )
			return null;
			
		// An array is accepted too and wrapped as an object with keys "0", "1", ...
		if (json.type != JSONObject.Type.OBJECT && json.type != JSONObject.Type.ARRAY)
			return null;
					
		object obj = GetObject(json);
		if (obj.GetType() == typeof(WebServiceResponseModel))
		{
			return obj as WebServiceResponseModel;
		}
		else if (obj.GetType() == typeof(ArrayList))
		{
			// Just wrap the arraylist in a subresponse object
			WebServiceResponseModel arrayResponse = new WebServiceResponseModel();
			ArrayList array = obj as ArrayList;
			for (int i = 0; i < array.Count; i++)
			{
				arrayResponse.SetObject(i.ToString(), array[i]);
			}
			return arrayResponse;
		}
					
		return null;
	}

	/// <summary>
	/// Helper function that sets a sub response in the response for a given key
	/// </summary>
	public void SetSubResponse(string key, WebServiceResponseModel value)
	{
		// Shares the child's JSON node, so later changes to the child also change this response.
		mJson.SetField(key, value.mJson);
	}

	/// <summary>
	/// Helper function that retrieves a list of objects from the response for a given key
	/// </summary>
	public BetterList<T> GetArray<T>(string key)
	{
		JSONObject json = mJson[key];
		if( !json )
			return null;
			
		if (json.type != JSONObject.Type.OBJECT && json.type != JSONObject.Type.ARRAY)
			return null;
					
		object obj = GetObject(json);

		// Objects are read as lists in key order, dropping their keys.
		if (obj.GetType() == typeof(WebServiceResponseModel))
		{
			BetterList<T> ret = new BetterList<T>();

			WebServiceResponseModel subResponse = obj as WebServiceResponseModel;
			ArrayList keys = subResponse.mJson.keys;
			
			for (int i = 0; i < keys.Count; i++)
			{
				if (keys[i].GetType() == typeof(int))
				{
					JSONObject element = subResponse.mJson[(int)keys[i]];
					// Convert.ChangeType needs IConvertible, so T must be a primitive or string;
					// any other type, including WebServiceResponseModel, throws here.
					T elemObj = GetTypedObject<T>(GetObject(element));

					ret.Add(elemObj);
				}
				else if (keys[i].GetType() == typeof(string))
				{
					JSONObject element = subResponse.mJson[keys[i] as string];
					T elemObj = GetTypedObject<T>(GetObject(element));

					ret.Add(elemObj);
				}
			}

			return ret;
		}
		else if (obj.GetType() == typeof(ArrayList))
        {
            ArrayList array = obj as ArrayList;
			BetterList<T> ret = new BetterList<T>();

			for (int i = 0; i < array.Count; i++)
			{
				T elemObj = GetTypedObject<T>(array[i]);
				
				ret.Add(elemObj);
			}

			return ret;
        }

		return null;
	}

	/// <summary>
	/// Helper function that retrieves a dictionary of objects from the response for a given key
	/// </summary>
	public Dictionary<TKey, TVal> GetArray<TKey, TVal>(string key)
	{
		// Plain arrays are not accepted here and return null.
		JSONObject json = mJson[key];
		if( !json )
			return null;
			
		if (json.type != JSONObject.Type.OBJECT && json.type != JSONObject.Type.ARRAY)
			return null;
					
		object obj = GetObject(json);
		
		if (obj.GetType() == typeof(WebServiceResponseModel))
		{
			Dictionary<TKey, TVal> ret = new Dictionary<TKey, TVal>();

			WebServiceResponseModel subResponse = obj as WebServiceResponseModel;
			ArrayList keys = subResponse.mJson.keys;

			for (int i = 0; i < keys.Count; i++)
			{
				if (keys[i].GetType() == typeof(int))
				{
					JSONObject element = subResponse.mJson[(int)keys[i]];
					TVal elemObj = GetTypedObject<TVal>(GetObject(element));

					ret.Add(GetTypedObject<TKey>(keys[i]), elemObj);
				}
				else if (keys[i].GetType() == typeof(string))
				{
					JSONObject element = subResponse.mJson[keys[i] as string];
					TVal elemObj = GetTypedObject<TVal>(GetObject(element));

					// Duplicate converted keys make Dictionary.Add throw.
					ret.Add(GetTypedObject<TKey>(keys[i]), elemObj);
				}
			}

			return ret;
		}
		
		return null;
	}

	public void SetArray(string key, ArrayList value)
	{
		JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
		// JSONObject nodes are added as they are; other values are converted as SetObject does.
		foreach (object item in value)
		{
			if (item == null || item is JSONObject)
			{
				array.list.Add(item);
			}
			else
			{
				WebServiceResponseModel element = new WebServiceResponseModel();
				element.SetObject("0", item);
				if (element.HasKey("0"))
				{
					array.list.Add(element.mJson["0"]);
				}
			}
		}

		mJson.SetField(key, array);
	}

	public void SetArray(string key, BetterList<string> value)
	{
		JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
		
		for (int i = 0; i < value.size; i++)
		{
			// Strings are escaped and quoted, as in SetString.
			array.list.Add(new JSONObject("\"" + EscapeJsonString(value[i] ?? string.Empty) + "\""));
		}
		
		mJson.SetField(key, array);
	}

	/// <summary>
	/// Helper function that retrieves a bool value from the response for a given key
	/// </summary>
	public bool GetBool(string key)
	{
		// True for any nonzero number or numeric string, false when missing or unparsable.
		return GetDecimal(key) != 0;
	}

	/// <summary>
	/// Helper function that sets a bool value in the response for a given key
	/// </summary>
	public void SetBool(string key, bool value)
	{
		mJson.SetField(key, new JSONObject(value)); 
	}

	/// <summary>
	/// Helper function that retrieves an DateTime value from the response for a given key
	/// </summary>
	public DateTime GetDateTime(string key)
	{
		JSONObject json = mJson[key];
		if( !json )
			return DateTime.MinValue;
			
		if (json.type != JSONObject.Type.STRING)
			return DateTime.MinValue;
					
		object str = GetObject(json);
		if (str.GetType() == typeof(string))
		{
			string strDateTime = (string)str;
			string pattern = "yyyy-MM-dd H:mm:ss.FFFFFFF";
			DateTime val;
			// Accepts only this exact layout, such as "2000-01-31 7:05:09.123", read as UTC;
			// anything else gives DateTime.MinValue.
			bool ret = DateTime.TryParseExact(strDateTime, pattern, null, System.Globalization.DateTimeStyles.AssumeUniversal, out val);
			
			if (ret)
			{
				return val;
			}
		}
			
		return DateTime.MinValue;
	}

	/// <summary>
	/// Helper function that sets a DateTime value in the response for a given key
	/// </summary>
	public void SetDateTime(string key, DateTime value)
	{
		// This will get set to UTC time on the server
		string strValue = value.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
		// Seconds are written without fractions, so a round trip drops sub-second precision;
		// DateTime.MinValue also means absent on read.
		mJson.SetField(key, new JSONObject("\"" + strValue + "\"")); 
	}

	private static string EscapeJsonString(string value)
	{
		return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}

	private T GetTypedObject<T>(object obj)
	{
		// Throws InvalidCastException or FormatException when the value cannot convert.
		return (T)Convert.ChangeType(obj, typeof(T));
	}

	private JSONObject mJson;
}
