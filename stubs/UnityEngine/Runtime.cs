// Stand-in for Unity's engine: sound, animation, saved preferences, the web, the application and time
// (AudioSource, AudioListener, Animation, PlayerPrefs, Debug, WWW, Application, Time).
// Sounds and animations play nothing; they keep the state the scripts set and read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public float pitch = 1;
		public float volume = 1;
		[NonSerialized] bool playing;
		[NonSerialized] float startedAt, pausedAt;

		public bool isPlaying => playing;
		// Seconds played since Play, kept while paused.
		public float time => playing ? Engine.time - startedAt : pausedAt;

		public void Play()
		{
			if (!playing)
				startedAt = Engine.time - pausedAt;
			playing = true;
		}

		public void Pause()
		{
			pausedAt = time;
			playing = false;
		}

		public void Stop()
		{
			playing = false;
			pausedAt = 0;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public float speed = 1;
		public float time;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState state))
					states[name] = state = new AnimationState();
				return state;
			}
		}

		// Nothing is animated: the scripts pose the model through the states' time.
		public void Play() { }
	}

	// Kept in a file: the setting KART_PLAYERPREFS, else PlayerPrefs.txt in the user's application data.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		public static string file => Environment.GetEnvironmentVariable("KART_PLAYERPREFS")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "KartRacing", "PlayerPrefs.txt");

		static Dictionary<string, string> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] pair = line.Split('\t', 2);
						values[pair[0]] = pair[1];
					}
			}
			return values;
		}

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
		}

		public static bool HasKey(string key) => Values().ContainsKey(key);
		public static int GetInt(string key) => Values().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
		public static string GetString(string key) => Values().TryGetValue(key, out string v) ? v : "";
		public static void SetInt(string key, int value) => SetString(key, value.ToString());

		public static void SetString(string key, string value)
		{
			Values()[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values().Clear();
			Save();
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	// A real HTTP GET. The setting KART_WWW_HOSTS ("host=address:port,...") sends a named host to another
	// address over plain http, so that this machine answers for it.
	public class WWW
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static List<Task> inFlight = new List<Task>();
		readonly Task<(string text, string error)> download;

		public WWW(string url)
		{
			download = Get(Redirect(new Uri(url)));
			inFlight.Add(download);
		}

		// Frames take no time here; while a download is in flight a frame lasts its deltaTime, as on a device.
		internal static void WaitFrame()
		{
			inFlight.RemoveAll(d => d.IsCompleted);
			if (inFlight.Count > 0)
				Task.WaitAny(inFlight.ToArray(), TimeSpan.FromSeconds(Time.deltaTime));
		}

		public bool isDone => download.IsCompleted;
		public string error => isDone ? download.Result.error : null;
		public string text => isDone ? download.Result.text : "";

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

		static Uri Redirect(Uri uri)
		{
			foreach (string entry in (Environment.GetEnvironmentVariable("KART_WWW_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pair = entry.Split('=');
				if (pair[0] == uri.Host)
					return new Uri("http://" + pair[1] + uri.PathAndQuery);
			}
			return uri;
		}

		static async Task<(string, string)> Get(Uri uri)
		{
			try
			{
				using HttpResponseMessage response = await client.GetAsync(uri);
				string body = await response.Content.ReadAsStringAsync();
				return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
			}
			catch (Exception e)
			{
				return ("", e.Message);
			}
		}
	}

	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		// Unity loads the level at the end of the frame.
		public static void LoadLevel(string name) => Engine.LoadLevel(name);
		public static void Quit() => Engine.quit = true;
	}

	public static class Time
	{
		// Fixed steps: one frame at the target frame rate (60 when none is set).
		public static float deltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
	}
}
