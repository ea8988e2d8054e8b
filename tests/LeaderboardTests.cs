// Online leaderboards: Facebook sign-in and logout, submitting the best lap, seeing the times, a stopped server.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so each test gets its own server on its own port,
/// stopped again in Dispose.
/// </summary>
public class LeaderboardTests : IDisposable
{
	/// <summary>
	/// Not readonly, because the test of a stopped server puts a new server on the same port.
	/// </summary>
	LeaderboardServer server;
	readonly string url;

	public LeaderboardTests()
	{
		// Listening on port 0 lets the system choose a free port; the probe is stopped at once so
		// that LeaderboardServer can listen on that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://127.0.0.1:" + port + "/";
		server = new LeaderboardServer(port, "test-key");
		server.Start();
		Environment.SetEnvironmentVariable("KART_HASH_KEY", "test-key");
		Environment.SetEnvironmentVariable("KART_DB_POST_URL", url + "post");
		Environment.SetEnvironmentVariable("KART_DB_GET_URL", url + "get");
		Environment.SetEnvironmentVariable("KART_WWW_HOSTS", "api.facebook.com=127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("KART_FB_USER_ID", "1001");
		Environment.SetEnvironmentVariable("KART_FB_FIRST_NAME", "Ann");
		Environment.SetEnvironmentVariable("KART_FB_LAST_NAME", "Lee");
	}

	public void Dispose() => server.Stop();

	/// <summary>
	/// Lowercase hex MD5 of the values followed by the key; a post with any other hash gets ERROR.7
	/// from the server. For Bob's post the hashed values are "2002" + "02905" + "00".
	/// </summary>
	static string Hash(string values) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(values + "test-key")));

	// Another player's best lap (track 0, class B), as the game posts it: M SS 0T.
	string Post(string first, string last, string id, string time) => new HttpClient().GetStringAsync(url + "post?fname=" + first
		+ "&lname=" + last + "&userid=" + id + "&time=" + time + "&track=0&carclass=0&hash=" + Hash(id + time + "00")).Result;

	/// <summary>
	/// Index 0 is the sound a logout plays; index 3 is the one the menu plays for a choice it will
	/// not take.
	/// </summary>
	static AudioSource Sound(int index) => GameObject.Find("Main Menu").GetComponent<MainMenu>().menuSounds[index];

	// Frames until the screen shows the text (a download in flight makes each frame last 40 ms).
	static string UntilScreen(string text)
	{
		// At 40 ms a frame, 250 frames give a download up to 10 seconds, the timeout of WWW's
		// HttpClient.
		for (int frame = 0; frame < 250; frame++)
		{
			string screen = Play.Run("wait 1");
			if (screen.Contains(text))
				return screen;
		}
		throw new Exception("never showed " + text);
	}

	static string SignIn(string prefs = null)
	{
		Play.ToMenu(prefs);
		// MenuText3 on the main menu is Online Leaderboards; its first screen asks to sign in, and
		// MenuText5 goes on with the sign-in.
		Assert.Contains("MenuText1: This section requires", Play.Run("click MenuText3", "wait 4"));
		Play.Run("click MenuText5", "wait 4");
		return UntilScreen("Title: LEADERBOARDS");
	}

	[Fact]
	public void ContinueSignsInAndLogoutSignsOut()
	{
		SignIn();
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("1001", FB.UserId);
		// MenuText6 goes back and the keys return to the leaderboards; sound 0 is stopped so that
		// only the logout can start it.
		Play.Run("click MenuText6", "wait 4", "press S", "press S", "press Return");
		Sound(0).Stop();
		Play.Run("click MenuText4", "wait 4");
		Assert.False(FB.IsLoggedIn);
		Assert.True(Sound(0).isPlaying);
		// Logged out, clicking the same item again is refused with sound 3.
		Sound(3).Stop();
		Play.Run("click MenuText4", "wait 4");
		Assert.True(Sound(3).isPlaying);
	}

	[Fact]
	public void SubmitBestSendsTheTimeOnce()
	{
		// With no best lap saved, the submit item is shown between # marks, as the menu's locked
		// items are, and like them answers a click with sound 3.
		Assert.Contains("MenuText4: #Submit best: No time!#", SignIn());
		Sound(3).Stop();
		Play.Run("click MenuText4", "wait 4");
		Assert.True(Sound(3).isPlaying);

		// A fresh run writes the best laps into the prefs file; SignIn restarts with that file,
		// and the restart resets PlayerPrefs' cached values to null, so the new run reads them
		// back from the file. Tenths 3 and seconds 31 show as 0'31"3.
		string prefs = System.IO.Path.GetTempFileName();
		Play.Start(prefs);
		PlayerPrefs.SetInt("Header", 1);
		PlayerPrefs.SetInt("challengeProgression[0][1]", -1);
		PlayerPrefs.SetInt("bestLap[0][0][0]", 3);
		PlayerPrefs.SetInt("bestLap[1][0][0]", 31);
		PlayerPrefs.SetInt("bestLap[1][1][0]", 40);
		Assert.Contains("MenuText4: Submit best: 0'31\"3", SignIn(prefs));
		Play.Run("click MenuText4", "wait 4");
		UntilScreen("MenuText3: Sent OK!");
		// The get answer has one line per entry, with first name, last name and time split by
		// "%#"; the time comes back as posted, 03103 for 0'31"3.
		Assert.Equal("Ann%#Lee%#03103\n", new HttpClient().GetStringAsync(url + "get?track=0&carclass=0&friendlist=none&hash=" + Hash("00")).Result);
		// Back and in again, the item reads Sent! between # marks and a click plays sound 3 again,
		// so the time cannot be sent twice.
		Assert.Contains("MenuText4: #Submit best: Sent!#", Play.Run("click MenuText6", "wait 4"));
		Sound(3).Stop();
		Play.Run("click MenuText4", "wait 4");
		Assert.True(Sound(3).isPlaying);

		// The A class best lap of the same track is still to be sent.
		Assert.Contains("MenuText4: Submit best: 0'40\"0", Play.Run("click ArrowR1", "wait 4"));
		Play.Run("click MenuText4", "wait 4");
		UntilScreen("MenuText3: Sent OK!");
	}

	[Fact]
	public void SeeTimesListsAllBestFirstScrollsAndListsFriends()
	{
		// The server answers OK to a well-hashed post. The times sort as Bob 0'29"5, Ann 0'31"3,
		// Cy 0'32"1 and Di 1'0"0.
		Assert.Equal("OK", Post("Bob", "Stone", "2002", "02905"));
		Post("Cy", "Longname-Person", "3003", "03201");
		Post("Ann", "Lee", "1001", "03103");
		Post("Di", "Ray", "4004", "10000");
		Assert.Equal("ERROR.7", new HttpClient().GetStringAsync(url + "post?fname=X&lname=Y&userid=5&time=00100&track=0&carclass=0&hash=bad").Result);

		SignIn();
		Play.Run("click ArrowR3", "wait 4", "click MenuText5");
		string screen = UntilScreen("Title: SEE TIMES");
		// Each name column is 15 characters: a short name is filled with dots, as "Bob Stone" plus
		// six dots, and a long one is cut to 14 characters and a dot, as "Cy Longname-Pe.". The
		// screen shows three rows, and ArrowDN moves the list down by one.
		Assert.Contains("MenuText1: 1.Bob Stone......0'29\"5\nMenuText1: 2.Ann Lee........0'31\"3\nMenuText1: 3.Cy Longname-Pe.0'32\"1\n", screen);
		screen = Play.Run("click ArrowDN", "wait 4");
		Assert.Contains("MenuText1: 2.Ann Lee........0'31\"3\nMenuText1: 3.Cy Longname-Pe.0'32\"1\nMenuText1: 4.Di Ray.........1'0\"0\n", screen);
		Assert.Contains("MenuText1: 1.Bob Stone", Play.Run("click ArrowUP", "wait 4"));

		// After going back, ArrowR3 changes the list before opening it; Bob and Ann are both still
		// listed, with Ann second.
		Play.Run("click MenuText6", "wait 4", "click ArrowR3", "wait 4", "click MenuText5");
		screen = UntilScreen("Title: SEE TIMES");
		Assert.Contains("2.Ann Lee", screen);
		Assert.Contains("1.Bob Stone", screen);
	}

	[Fact]
	public void SeeTimesTellsWhenTheServerIsDown()
	{
		SignIn();
		// With the server stopped before See Times, the first request fails and the screen names
		// Facebook.
		server.Stop();
		Play.Run("click MenuText5");
		UntilScreen("MenuText3: Facebook unreachable");

		// Once the server is back, opening the leaderboards again asks for the friend list again.
		server = new LeaderboardServer(new Uri(url).Port, "test-key");
		server.Start();
		// The leaderboards are left and signed into again, so the next See Times succeeds against
		// the new server.
		Play.Run("click MenuText6", "wait 4", "click MenuText3", "wait 4", "click MenuText5");
		UntilScreen("Title: LEADERBOARDS");
		Play.Run("click MenuText5");
		UntilScreen("Title: SEE TIMES");

		// Stopped once more after that success, the failure now shows a different message, "No
		// connection, try later".
		server.Stop();
		Play.Run("click MenuText6", "wait 4", "click ArrowR3", "wait 4", "click MenuText5");
		UntilScreen("MenuText3: No connection, try later");
	}
}
