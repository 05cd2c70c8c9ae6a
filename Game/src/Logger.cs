/*
 * Sends error text to Unity's console, while Log discards its text.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;

public static class Logger {
    public static void LogError(string errorText) {
        UnityEngine.Debug.LogError(errorText);
    }
    public static void Log(string logText) {
    }
}
