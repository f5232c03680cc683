/*
 * Downloads a URL through the Service request machinery and writes the response bytes to a file,
 * raising Downloaded with the file path once the write succeeds. download sets the shared path
 * field before Execute, because OnData reads it when the response arrives.
 */
using FLU;
using UnityEngine;
using System.IO;

public class DownloadService : Service
{
    public delegate void DownloadedHandler(string path);
    public event DownloadedHandler Downloaded;

    private string path;

    public DownloadService()
    {
    }

    public void download(string url, string filePath)
    {
        path = filePath;
        if (path == null)
        {
            // With no path given, the file goes under persistentDataPath, named after the URL's
            // last segment; a URL ending in '/files/a.png' saves as 'a.png', and a URL with no '/'
            // is used whole.
            path = Application.persistentDataPath + "/" + url.Substring(url.LastIndexOf("/") + 1);
        }
        Debug.Log("Downloading " + url + " into " + path);
        Execute(url);
    }

    override protected void OnData(byte[] data)
    {
        // Raises Data with the raw bytes before the write, so Data handlers run even when the
        // write then fails and Failed is raised.
        base.OnData(data);
        try
        {
            using (Stream stream = new FileStream(path, FileMode.Create))
            {
                stream.Write(data, 0, data.Length);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to download: " + e.ToString());
            OnFailed(e.Message);
            return;
        }
        if (Downloaded != null)
        {
            Downloaded(path);
        }
    }

    override protected void OnFailed(string error)
    {
        base.OnFailed(error);
    }
}
