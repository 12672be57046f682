// Stand-in for the game's own level server (the account/*.pl scripts): accounts, levels,
// ratings, reviews and play counts kept in memory, answered over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace LevelServer {
	public class Server : IDisposable {
		class StoredLevel {
			public int id, playable, playCount, version;
			public string uid, title, creator, description, level, date;
			public Dictionary<string, int> ratings = new Dictionary<string, int>();

			public string Rating() {
				return ratings.Count == 0 ? "0" : ratings.Values.Average().ToString("0.##", CultureInfo.InvariantCulture);
			}
		}

		readonly int latestVersion;
		readonly string notice;
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
		readonly List<StoredLevel> levels = new List<StoredLevel>();
		readonly List<string> reviews = new List<string>();

		public string BaseUrl { get; }

		public Server(int port, int latestVersion = 14, string notice = null) {
			this.latestVersion = latestVersion;
			this.notice = notice;
			BaseUrl = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(BaseUrl);
		}

		public static int FreePort() {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Start() {
			listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Dispose() {
			listener.Close();
		}

		void Loop() {
			while (true) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					Reply(context);
				} catch (Exception) {
					context.Response.Abort();
				}
			}
		}

		void Reply(HttpListenerContext context) {
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			string reply = Answer(context.Request.Url.AbsolutePath.TrimStart('/'), HttpUtility.ParseQueryString(body));
			if (reply == null) {
				context.Response.StatusCode = 404;
				reply = "Not found";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "text/plain";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		bool LoggedIn(NameValueCollection form) {
			string user = form["user"] ?? string.Empty;
			return accounts.TryGetValue(user, out string pass) && pass == form["pass"];
		}

		StoredLevel ByUid(string uid) {
			return levels.FirstOrDefault(l => l.uid == uid);
		}

		static int Int(string text, int fallback) {
			return int.TryParse(text, out int value) ? value : fallback;
		}

		string Answer(string path, NameValueCollection form) {
			switch (path) {
				case "account/register.pl": {
					string user = form["user"] ?? string.Empty;
					if (accounts.ContainsKey(user))
						return "Username is already taken.";
					accounts[user] = form["pass"] ?? string.Empty;
					return "Successfully created account.";
				}
				case "account/login.pl":
					return LoggedIn(form) ? "Logged in successfully." : "Invalid username or password.";
				case "account/submitlevel.pl": {
					if (!LoggedIn(form))
						return "You must be logged in to submit.";
					if (ByUid(form["uid"]) != null)
						return "Level has already been submitted.";
					var level = new StoredLevel {
						id = levels.Count + 1, uid = form["uid"], creator = form["user"],
						date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
					};
					Fill(level, form);
					levels.Add(level);
					return "Successfully submitted.";
				}
				case "account/updatelevel.pl": {
					if (!LoggedIn(form))
						return "You must be logged in to update.";
					StoredLevel level = ByUid(form["uid"]);
					if (level == null || level.creator != form["user"])
						return "You can only update your own submitted levels.";
					Fill(level, form);
					level.version++;
					return "Successfully updated.";
				}
				case "account/getlevel.pl":
					return ByUid(form["unique"])?.level;
				case "account/grablevelsnewnew.pl":
					return Listing(form);
				case "account/grabfeaturednew.pl":
					return string.Concat(levels.Select(l => string.Join(",", l.title, l.creator, l.description, l.Rating(), l.playable, l.playCount, l.uid, l.date, l.version, l.id) + "\n"));
				case "account/rate.pl": {
					if (!LoggedIn(form))
						return "You must be logged in to rate.";
					StoredLevel level = ByUid(form["unique"]);
					if (level == null)
						return "Level not found.";
					level.ratings[form["user"]] = Int(form["rate"], 0);
					return "Successfully rated level.";
				}
				case "account/postreview.pl":
					reviews.Add(form["rate"] + "," + form["suggest"]);
					return string.Empty;
				case "account/incrementlcnew.pl":
					AddPlays(form, l => l.uid);
					return string.Empty;
				case "account/incrementlcnewnew.pl":
					AddPlays(form, l => l.id.ToString());
					return string.Empty;
				case "account/settings.pl":
				case "account/settingsios.pl":
					return "Settings:" + latestVersion + "," + BaseUrl + ",false";
				case "account/notices.pl":
				case "account/noticesios.pl":
					return notice == null ? string.Empty : "Notice:" + notice;
			}
			return null;
		}

		static void Fill(StoredLevel level, NameValueCollection form) {
			level.title = form["title"];
			level.description = form["description"];
			level.playable = Int(form["playable"], 0);
			level.level = form["level"];
		}

		void AddPlays(NameValueCollection form, Func<StoredLevel, string> key) {
			string[] names = (form["unique"] ?? string.Empty).Split(',');
			string[] amounts = (form["amount"] ?? string.Empty).Split(',');
			for (int i = 0; i < names.Length && i < amounts.Length; i++) {
				StoredLevel level = levels.FirstOrDefault(l => key(l) == names[i]);
				if (level != null)
					level.playCount += Int(amounts[i], 0);
			}
		}

		string Listing(NameValueCollection form) {
			IEnumerable<StoredLevel> found = levels;
			string search = form["search"];
			if (!string.IsNullOrEmpty(search)) {
				bool byAuthor = form["type"] == "Author";
				found = found.Where(l => (byAuthor ? l.creator : l.title).Contains(search, StringComparison.OrdinalIgnoreCase));
			}
			int sort = Int(form["sort"], 8);
			Func<StoredLevel, object> key = ((sort + 1) / 2) switch {
				1 => l => l.title.ToLowerInvariant(),
				2 => l => l.creator.ToLowerInvariant(),
				3 => l => l.ratings.Count == 0 ? 0.0 : l.ratings.Values.Average(),
				4 => l => l.playCount,
				_ => l => l.id
			};
			found = sort % 2 == 1 ? found.OrderBy(key, Comparer<object>.Default) : found.OrderByDescending(key, Comparer<object>.Default);
			return string.Concat(found.Skip(Int(form["off"], 0)).Take(9).Select(l => string.Join(",", l.title, l.creator, l.description, l.Rating(), l.playable, l.playCount, l.uid, l.date, l.id) + "\n"));
		}
	}
}
