// Stand-in for the Unity engine: WWW and WWWForm. The request is made when the WWW is created; as in
// Unity, its result shows from the next frame on.
// WWW_HOSTS ("host=127.0.0.1:port,...") points a host named in the code at this machine; any other
// host that is not loopback fails at once, sending nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly int doneFrame = Engine.frame + 1;
		readonly string failure;
		readonly byte[] bytes = new byte[0];

		public bool isDone => Engine.frame >= doneFrame;
		public string error => isDone ? failure : null;
		public string text => isDone ? System.Text.Encoding.UTF8.GetString(bytes) : "";
		public Texture2D texture => isDone ? new Texture2D(1, 1) : null;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			try
			{
				var uri = new Uri(url);
				string mapped = (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(',')
					.Select(e => e.Split('=')).Where(e => e.Length == 2 && e[0].Trim() == uri.Host).Select(e => e[1].Trim()).FirstOrDefault();
				if (mapped != null) uri = new Uri("http://" + mapped + uri.PathAndQuery);
				else if (!uri.IsLoopback) { failure = "Couldn't resolve host " + uri.Host; return; }
				HttpResponseMessage response = form == null
					? client.GetAsync(uri).Result
					: client.PostAsync(uri, new FormUrlEncodedContent(form.fields)).Result;
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				if ((int)response.StatusCode >= 400) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = (e is AggregateException a ? a.InnerException : e).Message;
			}
		}
	}
}
