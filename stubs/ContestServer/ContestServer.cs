// Stand-in for the contest server that the game's contest form posts to (https://www.contest-host.example/auxb/win.php).
// It listens on 127.0.0.1 at the port that it is given and takes the POST to /auxb/win.php. It answers "true", and appends
// the entry to its file, when vorname, name, email, language and id are all given, the code is the one that it was started
// with (by default the one that the game sends) and that id has not entered before; anything else is answered "false".
// dotnet run --project stubs/ContestServer -- PORT [CODE] [ENTRIES FILE]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

public static class ContestServer {

	public static void Main(string[] args) {
		string code = args.Length > 1 ? args[1] : "CONTEST_CODE_PLACEHOLDER";
		string file = args.Length > 2 ? args[2] : "entries.txt";
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
		listener.Start();
		Console.WriteLine("Contest server on http://127.0.0.1:" + args[0] + ", entries in " + file);
		while(true) {
			HttpListenerContext context = listener.GetContext();
			string answer = "false";
			if(context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/auxb/win.php") {
				var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
				string[] entry = { form["vorname"], form["name"], form["email"], form["language"], form["id"] };
				bool entered = File.Exists(file) && File.ReadLines(file).Any(line => line.Split('\t')[4] == form["id"]);
				if(entry.All(value => !string.IsNullOrEmpty(value)) && form["code"] == code && !entered) {
					File.AppendAllText(file, string.Join("\t", entry.Select(value => value.Replace('\t', ' '))) + "\n");
					answer = "true";
				}
			}
			context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
			context.Response.Close();
		}
	}
}
