/*
 * Drives the game to its contest form and checks the form against two contest servers, each
 * started once for the class on a free local port. One is started with the code the game sends and
 * accepts a complete first entry. The other is started with a different code and refuses every
 * post. Each test plays level 80 from prefs whose highest level is 80, so winning it is the first
 * win of the last level.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// The contest form, reached by the first win of level 80, posting to the contest server's stand-in.
public class ContestTests {
	static string entries = Path.Combine(Directory.CreateTempSubdirectory().FullName, "entries.txt");
	/// <summary>
	/// The refusing server keeps its entries in its own file, so the file the first test reads can
	/// hold only the accepted post.
	/// </summary>
	static string accepting = Server("CONTEST_CODE_PLACEHOLDER", entries), refusing = Server("ANOTHER_CODE", entries + "2");

	static int FreePort() {
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static string Server(string code, string file) {
		int port = FreePort();
		new Thread(() => ContestServer.Main(new[] { port + "", code, file })) { IsBackground = true }.Start();
		// Polls up to 50 times, 100 ms apart, until a TCP connect succeeds, which shows the
		// listener thread is up; after about five seconds it returns the URL regardless.
		for(int i = 0; i < 50; i++) {
			try {
				new TcpClient("127.0.0.1", port).Close();
				break;
			} catch(SocketException) {
				Thread.Sleep(100);
			}
		}
		return "http://127.0.0.1:" + port;
	}

	static string ToContest(string server) {
		Environment.SetEnvironmentVariable("UNITY_WWW_HOST", server);
		Play.Fresh(80);
		Play.Start();
		Play.OpenLevel(80);
		// The tap on Component_0's first child turns its switcher, as in the switcher tests. Five
		// wires then link Start through components 0, 1 and 2 to End.
		Play.Do("tap " + Play.At(Play.Component("Component_0").transform.GetChild(0)));
		Play.Wire(Play.Plug("Start", 0), Play.Plug("Component_0", 0));
		Play.Wire(Play.Plug("Start", 1), Play.Plug("Component_1", 0));
		Play.Wire(Play.Plug("Component_0", 1), Play.Plug("Component_2", 0));
		Play.Wire(Play.Plug("Component_1", 1), Play.Plug("Component_2", 1));
		Play.Wire(Play.Plug("Component_2", 2), Play.Plug("End", 0));
		return Play.Wire(Play.Plug("Component_2", 3), Play.Plug("End", 1)) + Play.Do("wait 20", "click ExitButton", "wait 2");
	}

	[Fact]
	public void FirstWinOfLevel80OpensTheContestWhoseFormIsAccepted() {
		string output = ToContest(accepting);
		Assert.Contains("Audio plays musicLastLevel", output);
		Assert.Contains("LeadText: You won every level. Enter the contest!", output);
		Play.Do("type Firstname Max", "type Lastname Muster", "type Email max@mail.example", "type Email2 max@mail.example");
		Assert.Contains("MessageText: Connecting...", Play.Do("click SubmitButton"));
		// The reply arrives within the three frames of wait 0.1. The stored line is tab-separated
		// in the server's field order, and its language is english because Play.Fresh sets LANG to
		// C.
		Assert.Contains("MessageText: You are entered. Good luck!", Play.Do("wait 0.1"));
		Assert.True(Settings.GetContestSubmitted());
		Assert.Contains("Max\tMuster\tmax@mail.example\tenglish\t" + SystemInfo.deviceUniqueIdentifier, File.ReadAllText(entries));
		Play.Do("wait 4");
		Assert.Null(GameObject.Find("Contest"));
		Assert.NotNull(GameObject.Find("MainMenu"));
	}

	[Fact]
	public void FormWantsEveryFieldAndTheSameEmailTwiceAndStaysWhenThePostFails() {
		ToContest(refusing);
		Assert.Contains("MessageText: Please enter your first name.", Play.Do("click SubmitButton"));
		Assert.Contains("MessageText: Please enter your last name.", Play.Do("type Firstname Max", "click SubmitButton"));
		Assert.Contains("MessageText: Please enter your e-mail address.", Play.Do("type Lastname Muster", "click SubmitButton"));
		Assert.Contains("MessageText: The e-mail addresses differ.", Play.Do("type Email max@mail.example", "click SubmitButton"));
		Assert.Contains("MessageText: Sending failed.", Play.Do("type Email2 max@mail.example", "click SubmitButton", "wait 0.1"));
		Environment.SetEnvironmentVariable("UNITY_WWW_HOST", "http://127.0.0.1:" + FreePort());
		Assert.Contains("MessageText: Sending failed.", Play.Do("click SubmitButton", "wait 0.1"));
		Assert.False(Settings.GetContestSubmitted());
		Assert.NotNull(GameObject.Find("Contest"));
		Settings.SetContestSubmitted(true);
		Assert.Contains("MessageText: You have already entered.", Play.Do("click SubmitButton"));
		Play.Do("click AbortButton", "wait 2");
		Assert.NotNull(GameObject.Find("MainMenu"));
	}
}
