// Stand-in for the game's account server (NetworkGalvalixLogin.daUrl): accounts in memory, HttpListener on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

/// <summary>
/// Serve answers one request at a time on a background thread: it form-decodes the body and answers
/// under the Accounts lock, and an unknown path gets status 404 with a ko reply. web/newlogin
/// registers an unknown email, and every other path except web/check needs a known email or answers
/// ko "1".
/// </summary>
public class GameServer {
	public class Account {
		public string Id, Password, Username, Avatar;
		public Dictionary<string, string> Prefs = new Dictionary<string, string>();
		public Dictionary<string, string> Achievements = new Dictionary<string, string>();
		// Every field posted by web/newsync, last value kept.
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		// Password reminders: { title, text }.
		public List<string[]> Mails = new List<string[]>();
	}

	public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
	public string Url { get; private set; }
	readonly HttpListener listener = new HttpListener();

	public GameServer() {
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Url);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public Account AddAccount(string email, string password, string username) {
		lock (Accounts) {
			Account a = new Account { Id = (Accounts.Count + 1).ToString(), Password = password, Username = username, Avatar = "0" };
			Accounts[email] = a;
			return a;
		}
	}

	public void Stop() { listener.Close(); }

	void Serve() {
		while (true) {
			HttpListenerContext c;
			try { c = listener.GetContext(); } catch { return; }
			string body = new StreamReader(c.Request.InputStream).ReadToEnd();
			Dictionary<string, string> f = new Dictionary<string, string>();
			foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
				string[] kv = pair.Split(new[] { '=' }, 2);
				f[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
			object answer;
			lock (Accounts) answer = Answer(c.Request.Url.AbsolutePath.Trim('/'), f);
			c.Response.StatusCode = answer == null ? 404 : 200;
			byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer ?? Ko("404")));
			c.Response.ContentType = "application/json";
			c.Response.OutputStream.Write(bytes, 0, bytes.Length);
			c.Response.Close();
		}
	}

	static object Ok() { return new { status = "ok" }; }
	static object Ko(string error) { return new { status = "ko", error = error }; }
	static string F(Dictionary<string, string> f, string k) { string v; return f.TryGetValue(k, out v) ? v : ""; }
	static object KeyValues(Dictionary<string, string> d) { return d.Select(p => new { key = p.Key, value = p.Value }).ToList(); }

	object Answer(string path, Dictionary<string, string> f) {
		Account a;
		Accounts.TryGetValue(F(f, "email"), out a);
		switch (path) {
			case "web/check": return Ok();
			case "web/newlogin":
				string msg = "login";
				if (a == null) {
					a = AddAccount(F(f, "email"), F(f, "password"), F(f, "name"));
					a.Avatar = F(f, "avatar");
					msg = "register";
				} else if (a.Password != F(f, "password")) return Ko("2");
				return new { status = "ok", msg = msg, user = a.Id, msg2 = a.Username };
		}
		if (a == null) return Ko("1");
		switch (path) {
			case "web/syncdownload": return new { status = "ok", playerprefs = KeyValues(a.Prefs), achievements = KeyValues(a.Achievements) };
			case "web/newsync": foreach (var p in f) a.Fields[p.Key] = p.Value; return Ok();
			case "web/changeusername": a.Username = F(f, "name"); return Ok();
			case "web/changeavatar": a.Avatar = F(f, "avatar"); return Ok();
			case "web/forgotpassword": a.Mails.Add(new[] { F(f, "title"), F(f, "text") }); return Ok();
		}
		return null;
	}
}
