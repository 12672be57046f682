// Stand-in for the engine's WWW and WWWForm: an HTTP request in the background, loopback hosts only.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public sealed class WWW {
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		volatile bool done;
		string body = "", err;

		public WWW(string url, WWWForm form) {
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) { err = "Malformed URL"; done = true; return; }
			// Any host that is not loopback fails here without a request, unlike Unity's WWW,
			// which sends it; redirects are also not followed, unlike Unity.
			if (!uri.IsLoopback) { err = "Could not resolve host: " + uri.Host; done = true; return; }
			task = Task.Run(async () => {
				try {
					HttpResponseMessage r = await client.PostAsync(uri, new FormUrlEncodedContent(form.fields));
					body = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
				} catch (Exception e) {
					err = e.Message;
				} finally {
					done = true;
				}
			});
		}

		public string text => done ? body : "";
		public string error => done ? err : null;

		internal void WaitDone() {
			if (task != null && !task.Wait(TimeSpan.FromSeconds(30))) { err = "Request timeout"; done = true; }
		}
	}
}
