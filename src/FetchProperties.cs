using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;

/// <summary>
/// Singleton that loads the remote settings: a properties file of "*name*=value" lines (or
/// "name=value"), each setting the GameValues static of that name. The last file downloaded is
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
			string name = null, value = null;
			if (line.StartsWith("*"))
			{
				int close = line.IndexOf("*=", 1);
				if (close > 1)
				{
					name = line.Substring(1, close - 1);
					value = line.Substring(close + 2);
				}
			}
			else if (line.Length > 0 && !line.StartsWith("#") && line.IndexOf('=') > 0)
			{
				name = line.Substring(0, line.IndexOf('='));
				value = line.Substring(line.IndexOf('=') + 1);
			}
			if (name != null)
				SetValue(name.Trim(), value.Trim());
		}

		if (propertiesReloadedEvent != null)
			propertiesReloadedEvent();
	}

	/// <summary>
	/// Sets a writable bool, int, float or string static of GameValues; other names and values that
	/// do not parse are skipped.
	/// </summary>
	void SetValue(string name, string value)
	{
		try
		{
			FieldInfo field = typeof(GameValues).GetField(name, BindingFlags.Public | BindingFlags.Static);
			if (field != null && !field.IsLiteral && !field.IsInitOnly)
			{
				object parsed = Parse(value, field.FieldType);
				if (parsed != null)
					field.SetValue(null, parsed);
				return;
			}
			PropertyInfo property = typeof(GameValues).GetProperty(name, BindingFlags.Public | BindingFlags.Static);
			if (property != null && property.CanWrite)
			{
				object parsed = Parse(value, property.PropertyType);
				if (parsed != null)
					property.SetValue(null, parsed, null);
			}
		}
		catch (Exception)
		{
			Debug.Log("FetchProperties: bad value for " + name + ": " + value);
		}
	}

	static object Parse(string value, Type type)
	{
		if (type == typeof(string))
			return value;
		if (type == typeof(bool))
		{
			string v = value.ToLower();
			return v == "true" || v == "1" || v == "yes" || v == "on";
		}
		if (type == typeof(int))
			return int.Parse(value, CultureInfo.InvariantCulture);
		if (type == typeof(float))
			return float.Parse(value, CultureInfo.InvariantCulture);
		return null;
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
