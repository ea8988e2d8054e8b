// Stand-in for the Facebook SDK for Unity: the FB front the game calls. FB.Init adds the platform's
// loader (the game's IOSFacebookLoader), whose fb gives the implementation, the sign-in stand-in IOSFacebook.
using System;
using UnityEngine;

public static class FB
{
	static Facebook.IFacebook facebook;
	static Action onInitComplete;
	static Action<bool> onHideUnity;

	public static void Init(Action onInitComplete, Action<bool> onHideUnity)
	{
		FB.onInitComplete = onInitComplete;
		FB.onHideUnity = onHideUnity;
		Facebook.FBComponentFactory.GetComponent<Facebook.IOSFacebookLoader>(Facebook.IfNotExist.AddNew);
	}

	public static bool IsLoggedIn => facebook != null && facebook.IsLoggedIn;
	public static string UserId => facebook?.UserId;
	public static string AccessToken => facebook?.AccessToken;

	public static void Login(string scope, Action<FBResult> callback) => facebook.Login(scope, callback);
	public static void Logout() => facebook.Logout();
	public static void API(string query, Facebook.HttpMethod method, Action<FBResult> callback) => facebook.API(query, method, callback);

	public abstract class CompiledFacebookLoader : MonoBehaviour
	{
		protected abstract Facebook.IFacebook fb { get; }

		void Start()
		{
			facebook = fb;
			facebook.Init(onInitComplete, onHideUnity);
			Destroy(this);
		}
	}
}

public class FBResult
{
	public string Error;
	public string Text;
}
