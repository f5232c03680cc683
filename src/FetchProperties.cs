using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.IO;

/// <summary>
/// Singleton that loads the remote settings: a properties file of "*name*=value" lines setting the
/// four GameValues its readers use (see SetValue). The last file downloaded is
/// cached and applied on start, then a newer one is fetched from GAME_PROPERTIES_URL (no fetch when
/// it is unset). Every time values are applied, propertiesReloadedEvent is raised.
/// </summary>
public class FetchProperties : MonoBehaviour
{
	public delegate void PropertiesReloaded();
	public static event PropertiesReloaded propertiesReloadedEvent;

	const string persistantFileName = "properties.txt";

	private static FetchProperties myInstance = null;

	public float timeOut = 15.0f;
	private bool downloading = false;

	void Awake()
	{
		if (myInstance != null)
		{
			Destroy(gameObject);
			return;
		}
		myInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		string cached = ReadFromDisk();
		if (cached != null)
			Apply(cached);
		Download();
	}

	void OnApplicationPause(bool paused)
	{
		if (!paused)
			Download();
	}

	void Download()
	{
		string url = Environment.GetEnvironmentVariable("GAME_PROPERTIES_URL");
		if (string.IsNullOrEmpty(url) || downloading)
			return;
		downloading = true;
		// A new query value each time so no cached copy is served.
		StartCoroutine(WaitForRequest(new WWW(url + (url.Contains("?") ? "&" : "?") + "t=" + (long)GameValues.CurrentUnixTime())));
	}

	IEnumerator WaitForRequest(WWW www)
	{
		float giveUpAt = Time.realtimeSinceStartup + timeOut;
		while (!www.isDone && Time.realtimeSinceStartup < giveUpAt)
			yield return null;
		downloading = false;

		if (!www.isDone)
		{
			Debug.Log("FetchProperties: timed out");
		}
		else if (www.error != null || www.text == null || www.text.Contains("<Error><Code>"))
		{
			Debug.Log("FetchProperties: download failed: " + www.error);
		}
		else
		{
			Apply(www.text);
			WriteToDisk(www.text);
		}
		www.Dispose();
	}

	void Apply(string contents)
	{
		foreach (string rawLine in contents.Split('\n', '\r'))
		{
			string line = rawLine.Trim();
			int close = line.StartsWith("*") ? line.IndexOf("*=", 1) : -1;
			if (close > 1)
				SetValue(line.Substring(1, close - 1).Trim(), line.Substring(close + 2).Trim());
		}

		if (propertiesReloadedEvent != null)
			propertiesReloadedEvent();
	}

	/// <summary>
	/// Sets featuredScene, collectionsStartBuckAmount, collectionsEndBuckAmount or sessionMEnabled,
	/// the values the readers of propertiesReloadedEvent use; other names (the trial limits among
	/// them) and values that do not parse are skipped.
	/// </summary>
	void SetValue(string name, string value)
	{
		try
		{
			switch (name)
			{
			case "featuredScene": GameValues.featuredScene = value; break;
			case "collectionsStartBuckAmount": GameValues.collectionsStartBuckAmount = int.Parse(value, CultureInfo.InvariantCulture); break;
			case "collectionsEndBuckAmount": GameValues.collectionsEndBuckAmount = int.Parse(value, CultureInfo.InvariantCulture); break;
			case "sessionMEnabled": GameValues.sessionMEnabled = bool.Parse(value); break;
			}
		}
		catch (Exception)
		{
			Debug.Log("FetchProperties: bad value for " + name + ": " + value);
		}
	}

	string PersistantFilePath()
	{
		return Application.persistentDataPath + "/" + persistantFileName;
	}

	void WriteToDisk(string contents)
	{
		try
		{
			File.WriteAllText(PersistantFilePath(), contents);
		}
		catch (Exception)
		{
			Debug.Log("FetchProperties: could not write " + PersistantFilePath());
		}
	}

	string ReadFromDisk()
	{
		try
		{
			if (File.Exists(PersistantFilePath()))
				return File.ReadAllText(PersistantFilePath());
		}
		catch (Exception)
		{
			Debug.Log("FetchProperties: could not read " + PersistantFilePath());
		}
		return null;
	}
}
