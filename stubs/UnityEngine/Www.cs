// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, a real HTTP request that is done when the constructor returns.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine {
	public class WWW : IDisposable {
		public readonly string url;
		public readonly byte[] bytes = new byte[0];
		// null on success; else the status line ("404 Not Found") or the failure's message.
		public readonly string error;
		public bool isDone => true;
		Texture2D tex;
		public WWW(string url) : this(url, null) {}
		// A form makes it a POST, application/x-www-form-urlencoded.
		public WWW(string url, WWWForm form) {
			this.url = url;
			try {
				var req = WebRequest.Create(url);
				req.Proxy = null;
				if (form != null) {
					var data = form.data;
					req.Method = "POST";
					req.ContentType = "application/x-www-form-urlencoded";
					using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
				}
				bytes = Read(req.GetResponse());
			} catch (WebException e) when (e.Response is HttpWebResponse r) {
				error = (int)r.StatusCode + " " + r.StatusDescription;
				bytes = Read(r);
			} catch (Exception e) {
				error = e.Message;
			}
		}
		static byte[] Read(WebResponse r) {
			using (r) using (var m = new MemoryStream()) { r.GetResponseStream().CopyTo(m); return m.ToArray(); }
		}
		// The response was read and closed in the constructor; nothing else is held open.
		public void Dispose() {}
		public string text => Encoding.UTF8.GetString(bytes);
		// A blank Texture2D (PNG: its size) when the bytes are a PNG or JPEG, else null.
		public Texture2D texture {
			get {
				var b = bytes;
				bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
				bool jpg = b.Length >= 3 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF;
				if ((object)tex == null && (png || jpg))
					tex = new Texture2D(png ? b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19] : 1, png ? b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] : 1) { name = url };
				return tex;
			}
		}
	}

	public class WWWForm {
		readonly StringBuilder body = new StringBuilder();
		public void AddField(string fieldName, string value) {
			if (body.Length > 0) body.Append('&');
			body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
		public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
	}
}
