// Stand-in for the Facebook SDK for Unity (namespace Facebook). IOSFacebook is a plain sign-in stand-in:
// Login signs in the local player named by the settings KART_FB_USER_ID, KART_FB_FIRST_NAME and
// KART_FB_LAST_NAME; its access token is that player's id; API("me") answers the player's names as JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook
{
	public interface IFacebook
	{
		void Init(Action onInitComplete, Action<bool> onHideUnity);
		bool IsLoggedIn { get; }
		string UserId { get; }
		string AccessToken { get; }
		void Login(string scope, Action<FBResult> callback);
		void Logout();
		void API(string query, HttpMethod method, Action<FBResult> callback);
	}

	public enum HttpMethod { GET }

	public enum IfNotExist { AddNew }

	public static class FBComponentFactory
	{
		// The SDK's components live on one object of their own.
		public static T GetComponent<T>(IfNotExist ifNotExist) where T : MonoBehaviour, new()
		{
			GameObject holder = GameObject.Find("UnityFacebookSDKPlugin") ?? new GameObject("UnityFacebookSDKPlugin");
			return holder.GetComponent<T>() ?? holder.AddComponent<T>();
		}
	}

	public class IOSFacebook : MonoBehaviour, IFacebook
	{
		static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

		public bool IsLoggedIn { get; private set; }
		public string UserId { get; private set; }
		public string AccessToken => IsLoggedIn ? UserId : null;

		public void Init(Action onInitComplete, Action<bool> onHideUnity) => onInitComplete();

		public void Login(string scope, Action<FBResult> callback)
		{
			UserId = Setting("KART_FB_USER_ID", "1001");
			IsLoggedIn = true;
			callback(new FBResult { Text = "{}" });
		}

		public void Logout() => IsLoggedIn = false;

		public void API(string query, HttpMethod method, Action<FBResult> callback)
		{
			if (query != "me" || !IsLoggedIn)
			{
				callback(new FBResult { Error = "unsupported query or not logged in: " + query });
				return;
			}
			var me = new Dictionary<string, string> {
				["id"] = UserId,
				["first_name"] = Setting("KART_FB_FIRST_NAME", "Local"),
				["last_name"] = Setting("KART_FB_LAST_NAME", "Player") };
			callback(new FBResult { Text = JsonSerializer.Serialize(me) });
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Objects as Dictionary<string, object>, arrays as List<object>, then string, long, double, bool, null.
		public static object Deserialize(string json)
		{
			using JsonDocument document = JsonDocument.Parse(json);
			return Convert(document.RootElement);
		}

		static object Convert(JsonElement e) => e.ValueKind switch
		{
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(Convert).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out long l) ? l : (object)e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null,
		};
	}
}
