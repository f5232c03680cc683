/*
 * Estimates network time by running one SNTP query on a worker thread and storing only the
 * difference between the device clock and the fetched time. FetchTime is a persistent singleton
 * that starts a fetch in Start and again whenever the app resumes. Its coroutine polls
 * FetchTimeThread's locked result each frame, retries after 30 seconds without a result, and
 * passes the value to SetToday. GetNtpTime and GetNtpUtcTime apply the stored difference to the
 * current clock, and return DateTime.MinValue until a fetch has succeeded.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using System;

/// <summary>
/// Attempts to fetch the most current date from a time server. Falls back to
/// the phone's date if this fails. The time is unfortunately not cached, so attempts
/// to access the time should be wrapped behind internet connectivity and time initiatlization.
/// </summary>
public class FetchTime : MonoBehaviour
{
	// constant, how long to wait before giving up on the thread
	private const float THREAD_DEATH_TIMEOUT = 30f; // 30 seconds
	// pool.ntp.org is a handy public pool of time servers. Typically, in a
	// decent-robust game, I'd expect you'd build up an array of times servers
	// and load balance them when contacting them.
    private const string TIME_SERVER = "pool.ntp.org"; 

	/// <summary>
	/// Device clock minus network time, both in local time; null means there has been no successful
	/// fetch. If the device reads 10 s ahead of the server, this holds +10 s and every later read
	/// subtracts those 10 s.
	/// </summary>
	private TimeSpan? ntpError;
	private static FetchTime instance;
	private DateTime networkDateTime;
	/// <summary>
	/// True while a fetch coroutine owns the worker thread; any further fetch returns at once until
	/// it clears.
	/// </summary>
	private bool running;
	
	#region static methods

    public static FetchTime GetInstance()
    {
        return instance;
    }

    #endregion

	#region Unity calls

	void Awake()
	{
		// Any later copy destroys its GameObject, so GetInstance keeps returning the first
		// instance.
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
	        instance = this;
            // don't destroy the singleton instance
	        DontDestroyOnLoad(gameObject);
		}
    }

    void Start()
    {
        GetNetworkTime(TIME_SERVER);
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            GetNetworkTime(TIME_SERVER); //Update when they come back.
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Determines whether a time has been fetched successfully from the network
    /// </summary>
    /// <returns><c>true</c> if time has been fetched; otherwise, <c>false</c>.</returns>
    public bool TimeHasBeenFetched()
    {
        bool valid = DateTime.MinValue != GetNtpTime();
        return valid;
    }
        
    /// <summary>
    /// Gets the network time from the specified server, or a default if none is provided.
    /// The result will be available in GetNtpTime()
    /// </summary>
    /// <param name="ntpServer">optional ntp server address.</param>
    public void GetNetworkTime(string ntpServer = TIME_SERVER)
    {
		StartCoroutine(GetNetworkTimeInternal(ntpServer));
    }

	private IEnumerator GetNetworkTimeInternal(string ntpServer)
	{
		// A fetch started while one is already running, such as on a resume during the first
		// fetch, ends here without touching the result.
		if(running) 
			yield break;
		
		running = true;

		// W8 for 5 frames before actually doing anything for stability
		for(int i=0;i<5;i++) yield return null;

        FetchTimeThread threadObj = new FetchTimeThread(ntpServer);
		Thread thread = new Thread(new ThreadStart(threadObj.Run));
		
		// The deadline uses Time.time, the scaled game clock, so it measures game time rather than
		// wall time.
		float stop = Time.time + THREAD_DEATH_TIMEOUT;
		thread.Start();
		// The worker sets result from its own thread. A DNS failure sets it to DateTime.MinValue,
		// which ends this loop and clears ntpError. A failed send or receive leaves it null, so
		// the loop runs into the deadline.
		while(!threadObj.result.HasValue)
		{
			if(stop < Time.time)
			{
				// Clears any earlier offset, so GetNtpTime reports MinValue until the retry
				// succeeds.
				SetToday(DateTime.MinValue);
				
	            if (thread.IsAlive)
	            {
	                // Where a thread cannot be aborted, Join waits out the fetch's own timeouts.
	                try { thread.Abort(); }
	                catch (PlatformNotSupportedException) { }
	            }
	                
	            thread.Join();
				// running must be reset before the retry, or the new coroutine would stop at the
				// running check; the retries repeat for as long as no result arrives.
				running = false;
				GetNetworkTime(ntpServer);
				yield break;
			}
			yield return null;
		}

        SetToday(threadObj.result.Value);
		running = false;
	}

	private void SetToday(DateTime today)
	{
        if (DateTime.MinValue != today)
		{
			ntpError = System.DateTime.Now.Subtract(today);
		}
		else
		{
			ntpError = null;
		}
	}

	

	/// <summary>
	/// Gets the current network time. NOT THE UTC TIME!
	/// </summary>
	/// <returns>network time, or DateTime.MinValue if unable to retrieve.</returns>
	public DateTime GetNtpTime()
	{
        if (!ntpError.HasValue)
		{
            return DateTime.MinValue;
		}
        // Applies the stored offset to the current local clock, so the result keeps advancing
        // without a new fetch.
        return System.DateTime.Now.Subtract(ntpError.Value);
	}
	
	public DateTime GetNtpUtcTime()
	{
        if (!ntpError.HasValue)
		{
            return DateTime.MinValue;
		}
        // The offset was taken between two local times, so subtracting it from UtcNow gives the
        // network time in UTC.
        return System.DateTime.UtcNow.Subtract(ntpError.Value);
	}

	#endregion
}

public class FetchTimeThread
{
    public FetchTimeThread(string address)
    {
        locker = new object();
        result = null;
        ntpServer = address;
    }

	private object locker;

	private string ntpServer;

	// protected internal backing fields
	private DateTime? _dateTime;
	private DateTime? _ncDateTime;

	// properties prevent simultaneous read/write operations on these critical fields
	public DateTime? result {
	    // Locked because the worker thread writes these values while the main thread polls them.
	    get { lock (locker) { return _dateTime; } }
	    set { lock (locker) { _dateTime = value; } }
	}
	public DateTime? nonClobberResult {
	    get { lock (locker) { return _ncDateTime; } }
	    set { lock (locker) { _ncDateTime = value; } }
	}

	// the actual code where work in the thread occurs, very simple.
	public void Run()
	{
        Debug.LogError("FetchTimeThread.Run() start");

        System.Net.IPAddress[] addressList = null;
        try
        {
            // Uses the GAME_NTP_HOST environment variable when it is set, and ntpServer otherwise.
            var addressAsyncResult = System.Net.Dns.BeginGetHostEntry( System.Environment.GetEnvironmentVariable("GAME_NTP_HOST") ?? ntpServer, null, null );
            int checkCount = 0;
            while( !addressAsyncResult.IsCompleted )
            {
              System.Threading.Thread.Sleep( 200 );
              checkCount++;
              // The loop sleeps 200 ms per check and gives up on the 16th check, after 3.2 s, with
              // result set to MinValue.
              if( checkCount > 15 ) // timeout after three seconds
              {
                Debug.LogError("FetchTimeThread.Run() stop TIMEOUT");

                result = DateTime.MinValue;
                nonClobberResult = DateTime.MinValue;
                return;
              }
            }
            addressList = System.Net.Dns.EndGetHostEntry( addressAsyncResult ).AddressList;
        } 
        catch (System.Net.Sockets.SocketException e) 
        { // unable to resolve DNS

            Debug.LogError("FetchTimeThread.Run() stop SOCKET EXCEPTION");

            result = DateTime.MinValue;
            nonClobberResult = DateTime.MinValue;
            return;
        }

        if (addressList == null || addressList.Length == 0)
        {
            result = DateTime.MinValue;
            nonClobberResult = DateTime.MinValue;

            Debug.LogError("FetchTimeThread.Run() stop NO ADDRESS");
            return;
        }
        // Only the first resolved address is used; the port comes from GAME_NTP_PORT, or 123 when
        // that is unset.
        System.Net.IPEndPoint possibleAddress = new System.Net.IPEndPoint(addressList[0], int.Parse(System.Environment.GetEnvironmentVariable("GAME_NTP_PORT") ?? "123"));
		
		System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, 
				System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
				
		var ntpData = new byte[48];

		// SNTP allows pretty much all the fields to be 0, except for the first byte,
		// which needs to contain special versioning byte
		ntpData[0] = 27; 
		for (int i = 1; i < 48; i++)
			ntpData[i] = 0;

		// updated because sometimes we update multiple times, and we don't
		// want this to chew up too much time.
		socket.ReceiveTimeout = 1500;

		// if this fails due to time-out, the IP might be dummy.
		try
		{
			socket.Connect(possibleAddress);
			socket.Send(ntpData);
			socket.Receive(ntpData);
		}
		catch (System.Net.Sockets.SocketException e)
		{ // no connection or no answer: like a thread that died, leave no result and let the caller's timeout retry

			Debug.LogError("FetchTimeThread.Run() stop RECEIVE EXCEPTION");

			socket.Close();
			return;
		}
		// Offset to get to the "Transmit Timestamp" field (time at which the reply 
		// departed the server for the client, in 64-bit timestamp format."
		const byte serverReplyTime = 40;

		// Get the seconds part
		ulong intPart = 0L;

		// Get the seconds fraction
		ulong fractPart = 0L;

		// Bytes 40 to 43 are read big-endian as whole seconds, and bytes 44 to 47 as a fraction of
		// a second in units of 1/2^32.
		for (int i = 0; i <= 3; i++)
		{
            intPart = 256UL * intPart + ntpData[serverReplyTime + i];
        }

		for (int i = 4; i <= 7; i++)
		{
            fractPart = 256UL * fractPart + ntpData[serverReplyTime + i];
        }

		// A fraction of 0x80000000 adds 500 ms; the fraction is below 2^32, so multiplying it by
		// 1000 fits in a ulong.
		ulong milliseconds = (intPart * 1000UL + (fractPart * 1000UL) / 0x100000000UL);

		// don't need this no more
		socket.Close();

		// The milliseconds become ticks added to the epoch built below, and the local UTC offset
		// for that moment is then added, so result holds local time.
		var span = TimeSpan.FromTicks((long)milliseconds * TimeSpan.TicksPerMillisecond);
		var dt = new DateTime(1900, 1, 1);
		dt += span;

		// adjust to local time
		TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(dt);
		// store the result in our retrieval method.
		result = dt + offset; 
        // I feel like multiple fetches over the network should never revert the time in a game.
        nonClobberResult = dt + offset;

        Debug.LogError("FetchTimeThread.Run() stop NORMAL");
	}
}
