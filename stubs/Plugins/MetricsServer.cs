// Stand-in for the game's metrics server (MetricsManagerScript.URL): an HTTP listener on 127.0.0.1 at a free port.
// A POST gets the answer its action has in the data folder's ServerData.json ("{server}" there is this server's
// address), or the server's error form when it has none; batched queries are unpacked and recorded. A GET serves a
// file of the data folder (banner images).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;
using MiniJSON;
using UnityEngine;

public sealed class MetricsServer : IDisposable
{
	private static MetricsServer sCurrent;
	private readonly HttpListener mListener = new HttpListener();
	private readonly string mFolder;
	private readonly Dictionary<string, string> mAnswers = new Dictionary<string, string>();
	private readonly List<Dictionary<string, string>> mReceived = new List<Dictionary<string, string>>();

	public string Url { get; private set; }

	// The running server; one serving the shipped data (Resources/MetricsServer) when none was started.
	public static MetricsServer Current
	{
		get { return sCurrent ?? Start(Path.Combine(EngineHost.ResourcesPath, "MetricsServer")); }
	}

	public static MetricsServer Start(string folder)
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return sCurrent = new MetricsServer(folder, "http://127.0.0.1:" + port + "/");
	}

	private MetricsServer(string folder, string url)
	{
		mFolder = folder;
		Url = url;
		foreach (KeyValuePair<string, JsonNode> answer in JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "ServerData.json"))).AsObject())
			mAnswers[answer.Key] = answer.Value.ToJsonString().Replace("{server}", url);
		mListener.Prefixes.Add(url);
		mListener.Start();
		mListener.BeginGetContext(Serve, null);
	}

	// Sets the answer to an action (JSON text); null removes it.
	public void Answer(string action, string json)
	{
		lock (mAnswers)
			if (json == null) mAnswers.Remove(action); else mAnswers[action] = json;
	}

	// Every query received so far, the batched ones one by one.
	public List<Dictionary<string, string>> Received
	{
		get { lock (mReceived) return new List<Dictionary<string, string>>(mReceived); }
	}

	private void Serve(IAsyncResult result)
	{
		HttpListenerContext context;
		try { context = mListener.EndGetContext(result); mListener.BeginGetContext(Serve, null); }
		catch (Exception) { return; }
		byte[] body = null;
		HttpListenerRequest request = context.Request;
		if (request.HttpMethod == "GET")
		{
			string file = Path.Combine(mFolder, Path.GetFileName(request.Url.AbsolutePath));
			body = File.Exists(file) ? File.ReadAllBytes(file) : null;
			context.Response.StatusCode = body == null ? 404 : 200;
			Console.WriteLine("[MetricsServer] GET " + request.Url.AbsolutePath + " -> " + context.Response.StatusCode);
		}
		else
		{
			NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
			string action = form["action"] ?? form["crypto_action"] ?? (form["batch"] != null ? "batch" : "");
			string answer;
			lock (mAnswers)
				if (!mAnswers.TryGetValue(action, out answer))
					answer = "{\"error\":{\"type\":\"UnknownAction\",\"message\":\"No answer for action '" + action + "'\"}}";
			Console.WriteLine("[MetricsServer] " + action + Record(form) + " -> " + (answer.Length > 80 ? answer.Substring(0, 77) + "..." : answer));
			body = Encoding.UTF8.GetBytes(answer);
		}
		if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	private string Record(NameValueCollection form)
	{
		var queries = new List<Dictionary<string, string>>();
		if (form["batch"] == null)
		{
			var query = new Dictionary<string, string>();
			foreach (string key in form) query[key] = form[key];
			queries.Add(query);
		}
		else
			foreach (Dictionary<string, object> batched in (List<object>)Json.Deserialize(Encoding.UTF8.GetString(Convert.FromBase64String(form["data"]))))
			{
				var query = new Dictionary<string, string>();
				foreach (KeyValuePair<string, object> field in batched) query[field.Key] = (string)field.Value;
				queries.Add(query);
			}
		lock (mReceived) mReceived.AddRange(queries);
		if (form["batch"] == null) return "";
		var names = new List<string>();
		foreach (Dictionary<string, string> query in queries) names.Add(query["action"] + (query.ContainsKey("event") ? " " + query["event"] : ""));
		return " of " + queries.Count + ": " + string.Join(", ", names);
	}

	public void Dispose()
	{
		mListener.Close();
		if (sCurrent == this) sCurrent = null;
	}
}
