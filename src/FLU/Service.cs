/*
 * Base class for one-shot web requests run on a MonoBehaviour. Execute starts a WWW request plus
 * two coroutines, one waiting for the response and one watching the timeout. Whichever finishes
 * first settles the outcome through OnData or OnFailed, which raise the Data and Failed events.
 * The running flag blocks overlapping requests, didTimeOut tells the response coroutine to drop a
 * late reply, and with destroyWhenFinished the component removes itself after each outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FLU {
    public abstract class Service : MonoBehaviour {
        /// <summary>
        /// In seconds of real time, counted from Execute by WaitForTimeout.
        /// </summary>
        public float     timeout = 30f;
        public bool         destroyWhenFinished = true;

        public delegate void DataHandler(byte[] data);
        public event DataHandler Data;

        public delegate void FailedHandler(string error);
        public event FailedHandler Failed;

        private bool        running = false;
        private bool        didTimeOut = false;
        private WWW         www;

        public void Awake() {
            // Keeps the service alive across scene loads so that a request in flight is not lost.
            DontDestroyOnLoad(this);
        }

        public void Execute(string requestURL) {
            if (running) {
                Debug.LogError("Service is already running.");
                return;
            }
            running = true;
            didTimeOut = false;
            www = new WWW(requestURL);
            StartCoroutine(WaitForRequest(www));
            StartCoroutine(WaitForTimeout());
        }

        public void Execute(string requestURL, WWWForm form) {
            if (running) {
                Debug.LogError("Service is already running.");
                return;
            }
            running = true;
            didTimeOut = false;
            www = new WWW(requestURL, form);
            StartCoroutine(WaitForRequest(www));
            StartCoroutine(WaitForTimeout());
        }

        public void Cancel() {
            if (running) {
                running = false;
                // Clearing running also ends the timeout loop on its next check, without reporting
                // a failure.
                www.Dispose();
                www = null;
                if (destroyWhenFinished) {
                    Destroy(this);
                }
            }
        }

        public bool IsRunning() {
            return running;
        }

        public float progress {
            get {
                return www.progress;
            }
        }

        // Just a little coroutine to handle a timeout
        IEnumerator WaitForTimeout()
        {
            // Uses real time, so it keeps counting when the game's time scale changes; started at
            // 100 s with a timeout of 30, the first frame at or after 130 s fails the request.
            float timeoutTime = Time.realtimeSinceStartup + timeout;
            while (running && !didTimeOut && !www.isDone)
            {
                didTimeOut = Time.realtimeSinceStartup >= timeoutTime;
                if (!didTimeOut) {
                    yield return 0;
                }
            }
            if (didTimeOut) {
                // Cancel runs before OnFailed, so the request is already stopped and running is
                // false when Failed handlers see the error.
                Cancel();
                OnFailed("Request timed out");
            }
        }

        IEnumerator WaitForRequest(WWW www)
        {
            yield return www;

            // Skipped after a timeout, because WaitForTimeout has already reported the failure.
            if (!didTimeOut) {
                running = false;
                if (www.error != null) {
                    OnFailed(www.error);
                } else {
                    OnData(www.bytes);
                }
                if (destroyWhenFinished) {
                    Destroy(this);
                }
            }
        }

        virtual protected void OnData(byte[] data) {
            if (Data != null) {
                Data(data);
            }
        }

        virtual protected void OnFailed(string error) {
            if (Failed != null) {
                Failed(error);
            }
        }
    }
}
