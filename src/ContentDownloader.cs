using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Downloads new store content. The content server (GAME_CONTENT_URL; no check when it is unset)
/// keeps per bucket a list "&lt;bucket&gt;/content.txt" of "&lt;file&gt;=&lt;version&gt;" lines. Every file
/// whose version differs from the one saved, or which is missing, is downloaded into
/// GetContentPath() under the same relative path, one after the other with DownloadService. Events
/// stop once the owner object is gone or Dispose was called.
/// </summary>
public class ContentDownloader
{
	public delegate void DownloadingHandler(float progress);
	public delegate void ContentHandler();
	public delegate void FailedHandler(string error);

	public event DownloadingHandler Downloading;
	public event ContentHandler NewContent;
	public event ContentHandler NoNewContent;
	public event FailedHandler Failed;

	const string listFileName = "content.txt";
	const string versionKeyPrefix = "ContentVersion_";

	GameObject host;
	string bucket;
	string serverUrl;
	GameObject worker;
	DownloadService service;
	List<string> files = new List<string>();
	List<string> versions = new List<string>();
	int current;
	bool disposed;

	public ContentDownloader(GameObject host, string bucket)
	{
		this.host = host;
		this.bucket = bucket;
	}

	public static string GetContentPath()
	{
		return Application.persistentDataPath + "/Content";
	}

	public void CheckForNewContent()
	{
		serverUrl = Environment.GetEnvironmentVariable("GAME_CONTENT_URL");
		if (string.IsNullOrEmpty(serverUrl))
		{
			if (NoNewContent != null)
				NoNewContent();
			return;
		}
		if (!serverUrl.EndsWith("/"))
			serverUrl += "/";
		Directory.CreateDirectory(GetContentPath());
		Fetch(serverUrl + bucket + "/" + listFileName, GetContentPath() + "/" + bucket + "." + listFileName, OnListDownloaded);
	}

	public void Dispose()
	{
		disposed = true;
		Cleanup();
	}

	void Cleanup()
	{
		if (service != null && service.IsRunning())
			service.Cancel();
		service = null;
		if (worker != null)
			UnityEngine.Object.Destroy(worker);
		worker = null;
	}

	void Fetch(string url, string path, DownloadService.DownloadedHandler done)
	{
		// The services live on an object of their own: a Service keeps its object across scene loads.
		if (worker == null)
			worker = new GameObject("ContentDownloader");
		service = worker.AddComponent<DownloadService>();
		service.Downloaded += done;
		service.Failed += OnFailed;
		service.download(url, path);
	}

	bool Gone()
	{
		if (!disposed && host == null)
			Dispose();
		return disposed;
	}

	void OnListDownloaded(string path)
	{
		if (Gone())
			return;
		files.Clear();
		versions.Clear();
		string[] lines;
		try
		{
			lines = File.ReadAllLines(path);
		}
		catch (Exception e)
		{
			OnFailed(e.Message);
			return;
		}
		foreach (string rawLine in lines)
		{
			string line = rawLine.Trim();
			int eq = line.IndexOf('=');
			if (eq <= 0)
				continue;
			string file = line.Substring(0, eq).Trim();
			string version = line.Substring(eq + 1).Trim();
			if (PlayerPrefs.GetString(VersionKey(file)) != version || !File.Exists(GetContentPath() + "/" + file))
			{
				files.Add(file);
				versions.Add(version);
			}
		}

		if (files.Count == 0)
		{
			Cleanup();
			if (NoNewContent != null)
				NoNewContent();
			return;
		}
		current = 0;
		DownloadNext();
	}

	void DownloadNext()
	{
		if (current >= files.Count)
		{
			PlayerPrefs.Save();
			Cleanup();
			if (Downloading != null)
				Downloading(1f);
			if (NewContent != null)
				NewContent();
			return;
		}
		if (Downloading != null)
			Downloading((float)current / files.Count);
		string target = GetContentPath() + "/" + files[current];
		Directory.CreateDirectory(Path.GetDirectoryName(target));
		Fetch(serverUrl + bucket + "/" + files[current], target, OnFileDownloaded);
	}

	void OnFileDownloaded(string path)
	{
		if (Gone())
			return;
		PlayerPrefs.SetString(VersionKey(files[current]), versions[current]);
		current++;
		DownloadNext();
	}

	void OnFailed(string error)
	{
		if (Gone())
			return;
		Cleanup();
		if (Failed != null)
			Failed(error);
	}

	string VersionKey(string file)
	{
		return versionKeyPrefix + bucket + "/" + file;
	}
}
