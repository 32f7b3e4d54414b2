/*
 * Sends form-encoded queries to the metrics server URL in coroutines, and keeps a queue of
 * fire-and-forget queries that Update flushes as one batch. SendData copies the caller's fields
 * and lets PreProcessQuery handlers rewrite them. It then posts them with WWW, parses the JSON
 * reply and passes it through PostProcessQuery before handing it to a typed callback. A reply
 * reporting a Crypto error starts one key exchange through the crypto property and one retry.
 * Queued queries are mirrored to a file under the persistent data path so they outlast a restart,
 * and the constructor reloads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

#pragma warning disable 162

/// <summary>
/// This class it responsible for communications between the client and the server. It contains symmetric key enciphering/deciphering routines.
/// </summary>
internal class DataExchange
{
	#region Private members

	/// <summary>
	/// Host object: supplies the URL, the frame limits and the queue cap, and runs every coroutine.
	/// </summary>
	private MetricsManagerScript metrics;
	/// <summary>
	/// Pending queued queries, oldest first, capped at metrics.maxQueueSize and saved to DataPath
	/// as a JSON array of string maps.
	/// </summary>
	private List<IDictionary<string, string>> queryQueue = new List<IDictionary<string, string>>();

	/// <summary>
	/// Set whenever the queue has changed since the last backup write; Update writes the file only
	/// while this is set.
	/// </summary>
	private bool queueDirty;
	/// <summary>
	/// Frame of the most recent send of any kind, including single SendData calls and key exchange
	/// steps, since the coroutine stamps it on every attempt.
	/// </summary>
	private int lastQuery;
	private int lastErrorQuery;

	/// <summary>
	/// Shared across coroutines: set before a key exchange and cleared by either exchange callback,
	/// while the waiting coroutine polls it each frame.
	/// </summary>
	private bool waitingKeyExchange;

	#endregion

	public DataExchange(MetricsManagerScript metrics)
	{
		this.metrics = metrics;
		// Seeding in the past lets sends start at once: with a limit of 30, frame 1 gives 1 - 30 =
		// -29 > -30, so the gap check passes.
		lastQuery = -metrics.netQueryLimiterInFrames;
		lastErrorQuery = -metrics.netQueryErrorLimiterInFrames;
		// Restored entries are not marked dirty, so the backup file is rewritten only after a
		// later queue change.
		FillSavedQueries();
	}

	#region Events

	/// <summary>
	/// Called prior data is sent
	/// </summary>
	public event PreProcessQueryDelegate PreProcessQuery;

	/// <summary>
	/// Called after data is received
	/// </summary>
	public event PostProcessQueryDelegate PostProcessQuery;

	#endregion

	#region Internal properties

	/// <summary>
	/// Assigned by MetricsCrypto's constructor and read only when a reply reports a Crypto error,
	/// so it must be set before such a reply can arrive.
	/// </summary>
	public MetricsCrypto crypto
	{
		private get;
		set;
	}

	private string DataPath
	{
		get
		{
			// Backup of the queue: written by BackupQuery, read by FillSavedQueries, deleted by
			// ClearQueryBackup.
			return Application.persistentDataPath + "/Data.txt";
		}
	}

	#endregion
	
	#region Mono events
	
	public void Update()
	{
		if(queryQueue.Count == 0)
			return;
		
		var hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
		// A gap check passes only once strictly more than the configured number of frames have
		// passed since the stamped frame.
		var querySafeGap = Time.frameCount - metrics.netQueryLimiterInFrames > lastQuery;
		var queryErrorSafeGap = Time.frameCount - metrics.netQueryErrorLimiterInFrames > lastErrorQuery;
		
		// Entries are not removed here; only the batch reply callbacks take them out of the queue.
		if(hasInternet && querySafeGap && queryErrorSafeGap)
		{
			var queryJson = Json.Serialize(queryQueue);
			SendBatchQueries(queryJson);
		}
		
		// The backup uses only the send gap, so it is still written while offline or backing off
		// after an error.
		if(queueDirty && querySafeGap)
			BackupQuery();
	}
	
	#endregion

	#region Queue querying

	/// <summary>
	/// The entry is sent later by Update. Past the cap the oldest entries are dropped first: with a
	/// cap of 3, a fourth entry removes index 0.
	/// </summary>
	public void SendQueueableData(IDictionary<string, string> data)
	{
		queryQueue.Add(data);
		queueDirty = true;
		
		while(queryQueue.Count > metrics.maxQueueSize)
		{
			if(Debug.isDebugBuild)
				Debug.LogWarning("Too many queries in queue, removing.");
			
			queryQueue.RemoveAt(0);
		}
	}
	
	#endregion

	#region Data sending

	/// <summary>
	/// No low-level handler is passed, so transport errors go to errorCallback.
	/// </summary>
	public void SendData<T>(IDictionary<string, string> data, Action<T> callback, Action<string> errorCallback) where T : class
	{
		SendData(data, callback, errorCallback, null);
	}

	/// <summary>
	/// Sends structured data to the server.
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	/// <param name='callback'>
	/// Callback.
	/// </param>
	/// <param name='errorCallback'>
	/// Error callback.
	/// </param>
	/// <param name='errorWWWCallback'>
	/// Low level error callback. Do NOT add tracking after receiving low level error as it simplify will not work.
	/// </param>
	/// <typeparam name='T'>
	/// Expected type of returned data.
	/// </typeparam>
	public void SendData<T>(IDictionary<string, string> data, Action<T> callback, Action<string> errorCallback, Action<WWW> errorWWWCallback) where T : class
	{
		metrics.StartCoroutine(SendDataCoroutine(data, callback, errorCallback, errorWWWCallback));
	}

	/// <summary>
	/// Makes at most two attempts: the second happens only after a Crypto error on the first and
	/// the key exchange that follows it. At most one callback is invoked per call.
	/// </summary>
	private IEnumerator SendDataCoroutine<T>(IDictionary<string, string> data, Action<T> callback, Action<string> errorCallback, Action<WWW> errorWWWCallback) where T : class
	{
		object returnValue = null;
		WWW w = null;
		for(var i = 0; i < 2; i++)
		{
			// A fresh copy for each attempt, because PreProcessQuery handlers may clear and
			// replace its fields in place, which must not touch the caller's map or the retry.
			var queryData = new Dictionary<string, string>(data);
			lastQuery = Time.frameCount;

			// Handlers run on every attempt, so handlers attached by a key exchange also cover the
			// retry.
			if(PreProcessQuery != null)
				PreProcessQuery(queryData);

			var query = new WWWForm();
			foreach(var kvp in queryData)
				query.AddField(kvp.Key, kvp.Value);

			w = new WWW(metrics.URL, query);
			yield return w;

			// A transport failure ends the call with no retry; the low-level handler takes
			// precedence, and errorCallback is used only without it.
			if(w.error != null)
			{
				lastErrorQuery = Time.frameCount;

				if(errorWWWCallback != null)
					errorWWWCallback(w);
				else if(errorCallback != null)
					errorCallback(w.error);

				yield break;
			}

			// An empty body counts as success with a null result and skips the type check.
			if(string.IsNullOrEmpty(w.text))
			{
				if(callback != null)
					callback(null);

				yield break;
			}

			// PostProcessQuery may replace the parsed JSON, for instance with a deciphered
			// payload, before any error check.
			returnValue = Json.Deserialize(w.text);
			if(PostProcessQuery != null)
				returnValue = PostProcessQuery(returnValue);

			var dicoValue = returnValue as Dictionary<string, object>;
			if(dicoValue != null && dicoValue.ContainsKey("error"))
			{
				var errorObj = dicoValue["error"] as Dictionary<string, object>;

				var message = errorObj["message"].ToString();
				var errorType = errorObj["type"].ToString();
				// Only the first attempt starts a key exchange; a Crypto error on the retry goes
				// to errorCallback.
				if(errorType.Contains("Crypto") && i == 0)
				{
					if(Debug.isDebugBuild)
						Debug.LogWarning(message);

					waitingKeyExchange = true;
					crypto.ExchangeKeys(() => { waitingKeyExchange = false; if (Debug.isDebugBuild) Debug.Log("Keys exchanged"); },
					                    error => { if (Debug.isDebugBuild) Debug.LogWarning(error); waitingKeyExchange = false; });
					// Waits frame by frame until an exchange callback clears the flag, then
					// retries whether the exchange succeeded or failed.
					while(waitingKeyExchange)
						yield return new WaitForEndOfFrame();
				}
				else
				{
		          if(errorCallback != null)
		              errorCallback(message);

		          yield break;
				}
			}
			else
				break;
		}

		// The parsed value must cast to T: with T = Dictionary<string, object>, a JSON array reply
		// ends up in errorCallback.
		var responseValue = returnValue as T;
		if(responseValue == null)
		{
			if(errorCallback != null)
			{
				// Texts under 40 characters are kept whole; longer ones become their first 37
				// characters plus three dots, 40 in all.
				var stripped = w.text.Length < 40 ? w.text : w.text.Substring(0, 37) + "...";
				errorCallback("Failed to convert received data to " + typeof(T) + ": " + stripped);
			}

			yield break;
		}

		if(callback != null)
			callback(responseValue);
	}

	#endregion

	#region Query backup

	/// <summary>
	/// Overwrites the file with the whole current queue.
	/// </summary>
	private void BackupQuery()
	{
		var queryJson = Json.Serialize(queryQueue);

		System.IO.File.WriteAllText(DataPath, queryJson);
		queueDirty = false;
	}

	private void ClearQueryBackup()
	{
		if(!System.IO.File.Exists(DataPath))
			return;

		System.IO.File.Delete(DataPath);
		queueDirty = false;
	}

	/// <summary>
	/// Each saved element must be a JSON object whose values are all strings; the casts below throw
	/// otherwise.
	/// </summary>
	private void FillSavedQueries()
	{
		if(!System.IO.File.Exists(DataPath))
			return;

		var content = System.IO.File.ReadAllText(DataPath);
		var deserialized = Json.Deserialize(content) as IList<object>;
		if(deserialized == null)
			return;

		foreach(IDictionary<string, object> query in deserialized)
		{
			var typedQuery = new Dictionary<string, string>();
			foreach(var kvp in query)
				typedQuery[kvp.Key] = (string)kvp.Value;

			queryQueue.Add(typedQuery);
		}
	}

	#endregion

	#region Batch query

	private void SendBatchQueries(string content)
	{
		// Snapshot of what this batch carries, so the reply removes only these entries and
		// anything queued meanwhile stays.
		var sent = new List<IDictionary<string, string>>(queryQueue);
		// The serialized queue travels base64-encoded in the data field, with batch set to 1.
		var data = new Dictionary<string, string>()
		{
			{ "batch", 1.ToString() },
			{ "data", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(content)) },
		};

		// Both success and a server-reported error drop the sent entries; a transport error only
		// logs and keeps them for a later Update.
		SendData<object>(data, response => { RemoveSentQueries(sent); }, error =>
		{
			if(Debug.isDebugBuild)
				Debug.LogWarning(error);
			RemoveSentQueries(sent);
		}, w => { if(Debug.isDebugBuild) Debug.LogWarning(w.error); } );
	}

	private void RemoveSentQueries(List<IDictionary<string, string>> sent)
	{
		// Dictionaries compare by reference here, so only the exact snapshot objects are removed.
		queryQueue.RemoveAll(q => sent.Contains(q));
		// An empty queue deletes the backup file; otherwise the queue is marked dirty so Update
		// rewrites it.
		if(queryQueue.Count == 0)
			ClearQueryBackup();
		else
			queueDirty = true;
	}

	#endregion

	#region Nested type: PostProcessQueryDelegate

	/// <summary>
	/// Called after data is received
	/// </summary>
	public delegate object PostProcessQueryDelegate(object response);

	#endregion

	#region Nested type: PreProcessQueryDelegate

	/// <summary>
	/// Called prior data is sent
	/// </summary>
	public delegate void PreProcessQueryDelegate(IDictionary<string, string> data);

	#endregion
}
