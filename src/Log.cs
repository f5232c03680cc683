/*
 * Sends messages to the Unity console and, through the ToFile variants, appends them to text files
 * in a CustomLogs folder under Application.persistentDataPath. Every public method is marked
 * Conditional, so each call to it is dropped at compile time unless its symbol is defined.
 * WriteToFile creates the folder if needed before it opens the file in append mode.
 */
using UnityEngine;
using System.IO;
using System;
using System.Diagnostics;

public class Log
{
    enum ErrorType
    { 
        Log = 0,
        Warning =1,
        Error = 2,
    }

    static string logFolderName = "/CustomLogs/";
    static string path = Application.persistentDataPath + logFolderName;

    [Conditional("DEBUG_LOG")]
    public static void L(object log)
    {
        UnityEngine.Debug.Log(log);
    }

    [Conditional("DEBUG_WARN")]
    public static void W(object log)
    {
        UnityEngine.Debug.LogWarning(log);
    }

    [Conditional("DEBUG_ERROR")]
    public static void E(object log)
    {
        UnityEngine.Debug.LogError(log);
    }

    [Conditional("DEBUG_TO_FILE")]
    public static void LToFile(object log)
    {
        // The console echo appears only if DEBUG_LOG is also defined, because L is conditional on
        // its own symbol.
        L(log+"-to(file)");
        WriteToFile(log, ErrorType.Log);
    }

    [Conditional("DEBUG_TO_FILE")]
    public static void WToFile(object log)
    {
        W(log + "-to(file)");
        WriteToFile(log, ErrorType.Warning);
    }

    [Conditional("DEBUG_TO_FILE")]
    public static void EToFile(object log)
    {
        E(log + "-to(file)");
        WriteToFile(log, ErrorType.Error);
    }

    static void WriteToFile(System.Object log, ErrorType type)
    {
        CheckFolders();
        // The enum name picks the file, so ErrorType.Warning writes to Warning-Log.txt.
        string logPath = path + type + "-Log.txt";
        System.IO.TextWriter writer = new System.IO.StreamWriter(logPath, true);
        writer.WriteLine(log + " ---- " + DateTime.Now);
        writer.Close();
    }

    static void CheckFolders()
    {
        if (Directory.Exists(path))
            return;

        Directory.CreateDirectory(path);
        return;
    }
}
