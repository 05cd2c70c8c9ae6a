// Stand-in for the game engine's WWW (UnityEngine API): a real request (file:// read from disk at once, http(s) through HttpClient on a background task).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IYieldWait
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<byte[]> task;
		readonly string url;
		MovieTexture movieTexture;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			// A file is read at once, so runs that read files take the same frames every time.
			Uri uri = new Uri(url);
			if (!uri.IsFile) task = Task.Run(() => Fetch(url, postData, headers));
			else try { task = Task.FromResult(File.ReadAllBytes(uri.LocalPath)); } catch (Exception e) { task = Task.FromException<byte[]>(e); }
		}

		static async Task<byte[]> Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, new Uri(url));
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			using (HttpResponseMessage res = await client.SendAsync(req))
			{
				if (!res.IsSuccessStatusCode) throw new HttpRequestException((int)res.StatusCode + " " + res.ReasonPhrase);
				return await res.Content.ReadAsByteArrayAsync();
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		bool IYieldWait.KeepWaiting { get { return !task.IsCompleted; } }

		public string error
		{
			get
			{
				if (!task.IsFaulted) return null;
				Exception e = task.Exception.GetBaseException();
				return e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
			}
		}

		public byte[] bytes { get { return task.IsCompletedSuccessfully ? task.Result : null; } }
		public string text { get { byte[] b = bytes; return b != null ? Encoding.UTF8.GetString(b) : null; } }

		// The movie can be taken at once; it becomes ready to play when the download is done.
		public MovieTexture movie { get { return movieTexture ?? (movieTexture = new MovieTexture(this)); } }

		public void Dispose() { }
	}
}
