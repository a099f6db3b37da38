// Stand-in for Unity's legacy WWW and WWWForm, written for this project: a real HTTP POST made with
// HttpClient (whose default handler honours the HTTP_PROXY setting). A coroutine that yields a WWW
// resumes once isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {

	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string field, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value){ fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i){ AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType){
			files.Add((fieldName, contents, fileName, mimeType));
		}

		/// <summary>Multipart when binary data was added, else url-encoded.</summary>
		internal HttpContent Content(){
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			MultipartFormDataContent m = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in fields) m.Add(new StringContent(f.Value), f.Key);
			foreach (var f in files) {
				ByteArrayContent b = new ByteArrayContent(f.data);
				b.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(f.mimeType);
				m.Add(b, f.field, f.fileName);
			}
			return m;
		}
	}

	public class WWW {
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		string body = "", err;

		/// <summary>Posts the form to url at once; poll isDone (or yield the WWW in a coroutine).</summary>
		public WWW(string url, WWWForm form){ Task.Run(() => Post(url, form)); }

		async Task Post(string url, WWWForm form){
			try {
				using (HttpResponseMessage r = await client.PostAsync(url, form.Content())) {
					body = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			} catch (Exception e) {
				err = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			done = true;
		}

		internal bool isDone { get { return done; } }
		/// <summary>The response body ("" until done).</summary>
		public string text { get { return done ? body : ""; } }
		/// <summary>Null when the request succeeded, else a message.</summary>
		public string error { get { return done ? err : null; } }
	}
}
