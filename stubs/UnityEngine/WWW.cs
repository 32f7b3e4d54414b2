// Stand-in for the Unity engine: WWW and WWWForm. file:// is read from disk at once; http(s):// runs in the
// background and only to the loopback host (127.0.0.1, localhost); any other host fails like an offline machine.
// A coroutine that yields one waits for it (up to 5 s of wall time) when its turn comes, so frames stay deterministic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient sClient = new HttpClient();
		private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		private readonly Task mTask;
		private byte[] mBytes = new byte[0];
		private string mError;
		private Texture2D mTexture;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { mError = "<url> malformed"; return; }
			if (uri.IsFile)
			{
				try { mBytes = File.ReadAllBytes(uri.LocalPath); }
				catch (Exception e) { mError = "Couldn't open file " + uri.LocalPath + ": " + e.Message; }
			}
			else if ((uri.Scheme == "http" || uri.Scheme == "https") && (uri.IsLoopback || uri.Host == "localhost"))
				mTask = Task.Run(() => Fetch(uri, form));
			else
				mError = "Couldn't resolve host '" + uri.Host + "'";
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		private void Fetch(Uri uri, WWWForm form)
		{
			try
			{
				var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
				if (form != null) request.Content = new FormUrlEncodedContent(form.mFields);
				using (HttpResponseMessage response = sClient.Send(request, mCancel.Token))
				{
					mBytes = response.Content.ReadAsByteArrayAsync(mCancel.Token).Result;
					if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { mError = e.GetBaseException().Message; }
		}

		public string url { get; private set; }
		public bool isDone { get { return mTask == null || mTask.IsCompleted; } }
		internal bool Wait() { return mTask == null || mTask.Wait(5000); }
		public float progress { get { return isDone ? 1f : 0f; } }
		public ThreadPriority threadPriority { get; set; }
		public string error { get { return isDone ? mError : null; } }
		public byte[] bytes { get { return isDone ? mBytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		public Texture2D texture
		{
			get
			{
				if (mTexture == null && isDone)
				{
					mTexture = new Texture2D(2, 2);
					mTexture.LoadImage(mBytes);
				}
				return mTexture;
			}
		}

		// Blank clip: no sound is decoded.
		public AudioClip GetAudioClip(bool threeD) { return isDone && mError == null ? new AudioClip() : null; }

		public AssetBundle assetBundle
		{
			get { return isDone && mError == null ? new AssetBundle { name = Path.GetFileName(new Uri(url).LocalPath) } : null; }
		}

		public void Dispose() { mCancel.Cancel(); }
	}
}
