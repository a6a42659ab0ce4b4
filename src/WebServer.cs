/*
 * The game server's HTTP door. LoadDBCode posts the Hashtable's fields, form-encoded, to
 * url/module/action on a background task and hands the reply text to the callback on the main
 * thread, in Update of a later frame. Lives on the manager object that survives scene loads; a
 * reply that arrives after that object is destroyed is dropped, as a web request's would be.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

public class WebServer : MonoBehaviour
{
	public static WebServer mIns;

	/// <summary>
	/// Base address of the game server.
	/// </summary>
	public string url = "http://127.0.0.1:8080";

	public bool isTestModel;

	static readonly HttpClient client = new HttpClient();

	class Reply
	{
		public Action<string> callback;
		public string text;
		public int frame;
	}

	private Queue<Reply> replies = new Queue<Reply>();

	/// <summary>
	/// Counts frames in LateUpdate, so a reply is handed on no sooner than the frame after its
	/// request.
	/// </summary>
	private int frame;

	void Awake()
	{
		mIns = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LoadDBCode(string module, string action, Hashtable args, Action<string> callback)
	{
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		if (args != null)
		{
			foreach (DictionaryEntry entry in args)
			{
				fields.Add(new KeyValuePair<string, string>(entry.Key.ToString(), entry.Value == null ? "" : entry.Value.ToString()));
			}
		}
		string address = url.TrimEnd('/') + "/" + module + "/" + action;
		int requestFrame = frame;
		Task.Run(async () =>
		{
			try
			{
				using (HttpResponseMessage response = await client.PostAsync(address, new FormUrlEncodedContent(fields)))
				{
					string text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode)
					{
						Debug.LogError("WebServer " + module + "/" + action + ": " + (int)response.StatusCode + " " + text);
						return;
					}
					lock (replies)
					{
						replies.Enqueue(new Reply { callback = callback, text = text, frame = requestFrame });
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("WebServer " + module + "/" + action + ": " + e.Message);
			}
		});
	}

	void Update()
	{
		while (true)
		{
			Reply reply;
			lock (replies)
			{
				if (replies.Count == 0 || replies.Peek().frame >= frame)
					return;
				reply = replies.Dequeue();
			}
			if (reply.callback != null)
				reply.callback(reply.text);
		}
	}

	void LateUpdate()
	{
		frame++;
	}
}
