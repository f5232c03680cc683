/*
 * Keeps a table of named integer prices and a list of sections on sale, filled from a remote text
 * file, a cached copy on disk or a bundled resource. A single persistent instance applies the disk
 * cache in Start and then downloads. A finished download is parsed by applyPrices, cached by
 * writeToDisk and timestamped in PlayerPrefs. The cache is paired with an MD5 hex string kept in
 * PlayerPrefs, and readFromDisk returns the file only when that string is absent or matches. While
 * `trusted` is still false after a request, the bundled resource is applied instead; readers use
 * the static GetData, AnySales and SectionHasSale.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class FetchPrices : MonoBehaviour {

	const string lastSuccessfulDownloadKey = "FetchPricesLastDownload";
	const string trustworthySigKey = "FetchPricesSig";

	/// <summary>
	/// StartDownloadIfNeeded compares this with Unix seconds, so 15 * 60 = 900.
	/// </summary>
	const float minTimeBetweenDownloads = 15 * 60; // 15 minutes in seconds
	const string persistantFileName = "prices.txt";

	/// <summary>
	/// Set when a cache is read back with an accepted signature or written; WaitForRequest falls
	/// back to the bundled resource while it is false.
	/// </summary>
	bool trusted = false;

	private static FetchPrices myInstance = null;
	public static FetchPrices GetInstance {get{return myInstance;}}
	
	public float timeOut = 15.0f;
	private bool didTimeOut = false;
	private bool didSucceed = false;

	/// <summary>
	/// Replaced whole only after a parse finishes, so readers never see a half-built table; null
	/// until the first parse.
	/// </summary>
	private static Dictionary<string, int> myData;
	public static Dictionary<string, int> GetData {get{return myData;}}
	
	private static bool anySales;
	private static List<string> sectionsWithSales;
	
	public static bool AnySales {  get {return anySales; } }
	
	public static bool SectionHasSale(string name) {
		// Null before any parse, so early callers get false rather than an exception.
		if (sectionsWithSales == null) return false;
		return sectionsWithSales.Contains(name);
	}

	void Awake() {
		// A second copy, such as one from reloading the scene that holds this object, destroys
		// itself, which keeps the first instance and its static data.
		if (myInstance != null){
			Destroy(gameObject);
		} else {
			myInstance = this;
			DontDestroyOnLoad(gameObject);
			
		}
	}

	void Start() {

		// The cached copy is applied first so prices exist before the network answers; null here
		// means no file, a read error or a signature mismatch.
		string fileContents = readFromDisk();
		if (fileContents != null) {
			applyPrices(fileContents);
		}

		// Passing true forces a download on every launch, whatever the interval.
		StartDownloadIfNeeded(true);
	}
	
	void OnApplicationPause(bool paused) {
		if (!paused) {
			StartDownloadIfNeeded(false);
		}
	}

	string GetRemoteURL(bool forceDefault, out bool isDefaultUrl) {
		isDefaultUrl = true;
		// The base comes from an environment variable when set, else a built-in host, followed by
		// bucket, platform and minor version folders.
		string s = (System.Environment.GetEnvironmentVariable("GAME_PRICES_URL") ?? "https://content.prices-host.example/") + GameValues.bucketFolder +"/"+GameValues.app_platform + "/" + GameValues.GetMinorVersion() + "/";
		string url = string.Empty;

		if (!forceDefault && !string.IsNullOrEmpty(url)) {
			isDefaultUrl = false;
			s += url + "/";
		}

		// The current Unix time is appended as a query value, so each request URL differs.
		return s + "prices.txt?t=" + GameValues.CurrentUnixTime();
	}

	float LastDownloadTime() {
		float downloadTime = 0;
		if (PlayerPrefs.HasKey(lastSuccessfulDownloadKey)) {
			downloadTime = PlayerPrefs.GetFloat(lastSuccessfulDownloadKey);
		}
		return downloadTime;
	}

	void StartDownloadIfNeeded(bool fullBootup) {

		// 0 means no download has ever succeeded.
		float lastDownload = LastDownloadTime();

		float now = GameValues.CurrentUnixTime();

		// Example: last success at 1000 and resume at 1600 gives 600, which is not above 900, so
		// there is no download; at 1950 it is 950 and a download starts. Abs also covers a clock
		// moved backwards.
		if (fullBootup || lastDownload == 0 || Mathf.Abs(now - lastDownload) > minTimeBetweenDownloads) {
			DownloadLatest();
		}
	}

	void DownloadLatest(bool forceDefault = false) {

		didTimeOut = false;
		didSucceed = false;

		bool isDefaultUrl;
		string pricesUrl = GetRemoteURL(forceDefault, out isDefaultUrl);

		try {
			Debug.Log("Fetching prices from: " + pricesUrl);

			// The timer is started by name so that this StopCoroutine call can cancel the one left
			// from an earlier request.
			StopCoroutine("TimeOut");
			StartCoroutine("TimeOut", timeOut);
		
			WWW wwwReq = new WWW(pricesUrl);
			// The flag tells WaitForRequest whether a retry against the default URL should follow
			// a failure.
			StartCoroutine(WaitForRequest(wwwReq, !isDefaultUrl));

		} catch {
		}
	}

	IEnumerator TimeOut(float timeout) {
		// Real time keeps the deadline independent of Time.timeScale; the loop checks every half
		// second, so the flag can be set up to 0.5 s late.
		float waitTime = Time.realtimeSinceStartup + timeout;
		while(Time.realtimeSinceStartup < waitTime) {
            yield return new WaitForSeconds(0.5f);
		}
		 
		if (!didSucceed) {
			didTimeOut = true;
		}
	}

	IEnumerator WaitForRequest(WWW www, bool tryDefaultOnFailure) {
		// Resumes once the request finishes, however long that takes; the timer only decides
		// whether the result is used.
		yield return www;
		
		// check for timeout
		if (!didTimeOut) {
		
			// Marks the attempt handled even if the body below is an error, which stops TimeOut
			// from setting didTimeOut afterwards.
			didSucceed = true;
				
			// A body containing an XML error code block counts as a failed download even when WWW
			// reports no error.
			if (www.error == null && www.text != null && !www.text.Contains("<Error><Code>")) {
					applyPrices(www.text);
					writeToDisk(www.text);
			
				try {
		        	PlayerPrefs.SetFloat(lastSuccessfulDownloadKey, GameValues.CurrentUnixTime());
		        	PlayerPrefs.Save();
		        } catch {
		        	Debug.Log("Couldn't save player prefs :(");
		        }
			} else {
				Debug.Log("Error downloading prices: WWW Error: " + www.error);
				if (tryDefaultOnFailure) {
					// The retry passes forceDefault, which yields a default URL, so it calls back
					// here with false and cannot chain further.
					DownloadLatest(true);
				}
			}
		}

		// Runs after every finished request, timed out or not; once a cache was accepted or
		// written, the bundled file is skipped.
		if (!trusted) {
			pullResourceData();
		}

	}

	void pullResourceData() {
		TextAsset asset = Resources.Load("prices") as TextAsset;
		if (null == asset) {
			Debug.Log("unable to load prices as resource");
			return;
		}
		applyPrices(asset.text);
		writeToDisk(asset.text);
	}

	string getProperty(string contents, string name) {
		
		// Finds text such as *name*=value and returns what follows the '=' up to the line end.
		// Without a following newline the remainder is trimmed; otherwise it is returned as is,
		// including any trailing carriage return.
		string prefix = "*" + name + "*=";
		int idx = contents.IndexOf(prefix);
		if (idx >= 0) {
			int start = idx + prefix.Length;
			
			int end = contents.IndexOf("\n", start);
			if (end < 0) {
				return contents.Substring(start).Trim();
			} else {
				return contents.Substring(start, end-start);
			}
			
		}
		return null;	
	}
	
	private void applyPrices(string contents) {
        Dictionary<string, int> newDict = new Dictionary<string, int>();
        List<string> newSectionsWithSales = new List<string>();
        // Cleared before parsing; handleLine sets it again for any line whose state is not normal.
        anySales = false;
        
		try {		
        // Splitting on both characters turns Windows line endings into extra empty entries, which
        // the length check skips.
        string[] lines = contents.Split(new char[] { '\n', '\r' });

            foreach (string line in lines)
            {
                if(line.Length == 0)
                {
                    continue;
                }

                //parse each line
                handleLine(newDict, newSectionsWithSales, line);

            }
	        // Any exception in handleLine, such as a duplicate key in dict.Add, skips these two
	        // assignments and leaves the previous data in place.
	        myData = newDict;
	        sectionsWithSales = newSectionsWithSales;
        } catch {
        }
    }

    private void handleLine(Dictionary<string, int> dict, List<string> sectionList, string line)
    {

        // Tokens open on '*' or '[' and close on '*' or ']'; characters outside tokens are
        // dropped. Example: [Coins][100][sale] gives Coins, 100 and sale, stored as SaleCoins =
        // 100 with anySales set, while the same line with normal is stored as Coins.
        char[] chars = line.ToCharArray();
        string currentParseString = "";
        List<string> allParseStrings = new List<string>();
        bool active = false;

        for (int i = 0; i < chars.Length; i++)
        {
             char c = chars[i];
                        
             if (c == '*' || c == '[')
             {
                 if (!active)
                 {
                     active = true;
                     currentParseString = "";
                     continue;
                 }
             }

             if (c == '*' || c == ']')
             {
                    if (active)
                    {
                        active = false;
                        allParseStrings.Add(currentParseString);
                        currentParseString = "";
                        continue;
                    }
             }
                
             if (active)
             {
                 currentParseString += c;
                 continue;
             }
        }

        if (allParseStrings.Count >= 3)
        {
            string name = allParseStrings[0];
            string value = allParseStrings[1];
            string state = allParseStrings[2];
            string key = name;
			if ( state != "normal") {
				key = "Sale" + name;
				anySales = true;
			}
			
			int intVal = 0;
			// A value that is not an integer drops the line without notice.
			if (int.TryParse(value, out intVal)) {
				dict.Add(key, intVal);
			}
            

      } else if (chars[0] == '!')
      {
          // A line with fewer than three tokens that starts with '!' names a section on sale, with
          // '!' trimmed from both ends; chars[0] exists because empty lines are skipped before the
          // call.
          sectionList.Add(line.Trim(new char[] { '!' }));
      }
    }

    public string trustworthySig(string input) {
		
		// Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters, two for each of the
		// 16 hash bytes.
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] msg = new UTF8Encoding().GetBytes(input);
		byte[] hash = md5.ComputeHash(msg);



		StringBuilder sb = new StringBuilder();
		foreach (byte b in hash)
		    sb.Append(b.ToString("x2").ToLower());
		string ret = sb.ToString();
		
		return ret;
	}
	
	string persistantFilePath() {
		return Application.persistentDataPath + "/" + persistantFileName;
	}
	
	void writeToDisk(string contents) {
		string path = persistantFilePath();
		try {
			// The signature is saved and `trusted` is set before the file write, so both happen
			// even if the write then throws.
			PlayerPrefs.SetString(trustworthySigKey, trustworthySig(contents));
			PlayerPrefs.Save();
			Debug.Log("FetchPrices:writeToDisk() ... trusted");
			trusted = true;
			
			StreamWriter sw = File.CreateText(path);
		    sw.Write(contents);
		    sw.Close();
		} catch {
				Debug.Log("Failed to write to path! (" + path + ")");
		}
		
	}
	
	string readFromDisk() {
		string path = persistantFilePath();
		try {
			
			StreamReader sr = File.OpenText(path);
		   	string fileContents = sr.ReadToEnd();
		    sr.Close();
		    
		    string pricesSig = PlayerPrefs.GetString(trustworthySigKey);
		    // A missing or empty stored signature accepts the file without comparison.
		    if (string.IsNullOrEmpty(pricesSig)) {
		    	Debug.Log("FetchPrices:readFromDisk() no key ... trusted");
		    	trusted = true;
		    	return fileContents;
		    }
		    
		    string currentSig = trustworthySig(fileContents);
		    if (pricesSig == currentSig) {
		    	Debug.Log("FetchPrices:readFromDisk() sig match ... trusted");
				trusted = true;
				return fileContents;
		    } else {
		    Debug.Log("FetchPrices:readFromDisk() fail ... !trusted");
		    return null;
		    }
		} catch {
				// A missing file ends up here, leaving `trusted` unchanged and returning null.
				Debug.Log("Failed to open cached prices.txt! (" + path + ")");
		}
		return null;
		
	
	}
	
}
