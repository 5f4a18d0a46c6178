// Stand-in for the venue search (Foursquare venues/search): answers the venues of a data file nearest to a point.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// The venues of venues.json (each in the shape of a venues/search result: id, name, location{address, lat,
/// lng, postalCode, city, state, country}, categories[{id, primary}]), answered nearest first.
/// </summary>
class VenueSearch
{
	const double EARTH_RADIUS_METRES = 6371000.0;

	JsonDocument mVenues;

	public VenueSearch(string file)
	{
		mVenues = JsonDocument.Parse(File.ReadAllText(file));
	}

	/// <summary>
	/// Answers GET /v2/venues/search with query ll=lat,lng and limit=N (at most 50 when absent): status and
	/// body. A missing or bad ll answers 400 with meta.errorDetail, as the real service does.
	/// </summary>
	public string Search(string query, out int status)
	{
		Dictionary<string, string> parameters = HttpMessage.ParsePairs(query);
		double latitude = 0.0;
		double longitude = 0.0;
		string ll;
		string[] parts = parameters.TryGetValue("ll", out ll) ? ll.Split(',') : new string[0];
		if (parts.Length != 2
			|| !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
			|| !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
		{
			status = 400;
			return "{\"meta\":{\"code\":400,\"errorType\":\"param_error\",\"errorDetail\":\"Must provide parameter ll\"},\"response\":{}}";
		}

		int limit = 50;
		string limitText;
		if (parameters.TryGetValue("limit", out limitText))
		{
			int.TryParse(limitText, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit);
		}

		List<JsonElement> venues = new List<JsonElement>();
		foreach (JsonElement venue in mVenues.RootElement.EnumerateArray())
		{
			venues.Add(venue);
		}
		venues.Sort((a, b) => Distance(a, latitude, longitude).CompareTo(Distance(b, latitude, longitude)));

		using (MemoryStream output = new MemoryStream())
		{
			using (Utf8JsonWriter writer = new Utf8JsonWriter(output))
			{
				writer.WriteStartObject();
				writer.WriteStartObject("meta");
				writer.WriteNumber("code", 200);
				writer.WriteEndObject();
				writer.WriteStartObject("response");
				writer.WriteStartArray("venues");
				for (int i = 0; i < venues.Count && i < limit; i++)
				{
					venues[i].WriteTo(writer);
				}
				writer.WriteEndArray();
				writer.WriteEndObject();
				writer.WriteEndObject();
			}
			status = 200;
			return Encoding.UTF8.GetString(output.ToArray());
		}
	}

	/// <summary>
	/// Great-circle distance in metres from the point to the venue's location.
	/// </summary>
	static double Distance(JsonElement venue, double latitude, double longitude)
	{
		JsonElement location = venue.GetProperty("location");
		double lat1 = latitude * Math.PI / 180.0;
		double lat2 = location.GetProperty("lat").GetDouble() * Math.PI / 180.0;
		double dLat = lat2 - lat1;
		double dLng = (location.GetProperty("lng").GetDouble() - longitude) * Math.PI / 180.0;
		double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
		return 2.0 * EARTH_RADIUS_METRES * Math.Asin(Math.Min(1.0, Math.Sqrt(h)));
	}
}
