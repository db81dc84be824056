// Stand-in for the directions web service that the app asks for routes (Google Directions' JSON
// form: GET .../directions/json?origin=lat,lng&destination=lat,lng). It listens over HTTP at the
// address in directions.json beside it (this machine) and answers with the route it computes from
// the two points: the straight line between them, driven at 50 km/h.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Directions
{
	public static class DirectionsService
	{
		const double Speed = 50 / 3.6, EarthRadius = 6371009;

		public static void Start()
		{
			var settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "directions.json"))).RootElement;
			var prefix = $"http://{settings.GetProperty("Address").GetString()}:{settings.GetProperty("Port").GetInt32()}/";
			var listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			try { listener.Start(); }
			catch (HttpListenerException e) { Console.WriteLine($"directions: cannot listen at {prefix}: {e.Message}"); return; }
			Console.WriteLine("directions: listening at " + prefix);
			Task.Run(async () =>
			{
				while (true)
				{
					var context = await listener.GetContextAsync();
					var body = Encoding.UTF8.GetBytes(Answer(context.Request.QueryString["origin"], context.Request.QueryString["destination"]));
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(body);
					context.Response.Close();
				}
			});
		}

		static string Answer(string origin, string destination)
		{
			double[] from = Point(origin), to = Point(destination);
			if (from == null || to == null)
			{
				Console.WriteLine($"directions: no route from '{origin}' to '{destination}'");
				return "{\"status\":\"NOT_FOUND\",\"routes\":[]}";
			}
			double rad = Math.PI / 180, dLat = (to[0] - from[0]) * rad, dLon = (to[1] - from[1]) * rad;
			double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(from[0] * rad) * Math.Cos(to[0] * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
			long metres = (long)Math.Round(2 * EarthRadius * Math.Asin(Math.Sqrt(a))), seconds = (long)Math.Round(metres / Speed);
			Console.WriteLine($"directions: route {origin} -> {destination}: {metres} m, {seconds} s");
			var points = new StringBuilder();
			Encode(points, Math.Round(from[0] * 1e5), Math.Round(from[1] * 1e5));
			Encode(points, Math.Round(to[0] * 1e5) - Math.Round(from[0] * 1e5), Math.Round(to[1] * 1e5) - Math.Round(from[1] * 1e5));
			return JsonSerializer.Serialize(new
			{
				status = "OK",
				routes = new[] { new
				{
					legs = new[] { new { duration = new { value = seconds } } },
					overview_polyline = new { points = points.ToString() }
				} }
			});
		}

		// "lat,lng", else null.
		static double[] Point(string text)
		{
			var parts = (text ?? "").Split(',');
			return parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
				&& double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng) ? new[] { lat, lng } : null;
		}

		// The encoded polyline format: each coordinate's change from the last point, in 1e-5 degrees.
		static void Encode(StringBuilder points, params double[] deltas)
		{
			foreach (var delta in deltas)
			{
				long value = (long)delta < 0 ? ~((long)delta << 1) : (long)delta << 1;
				for (; value >= 0x20; value >>= 5) points.Append((char)((0x20 | (value & 0x1f)) + 63));
				points.Append((char)(value + 63));
			}
		}
	}
}
