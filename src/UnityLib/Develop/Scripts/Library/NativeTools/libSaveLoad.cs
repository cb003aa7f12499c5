/*
 * Saves and loads a byte buffer as a file under Application.persistentDataPath/save/ through the
 * ES2 API, building an ES2 path that can carry a tag and an encryption password. SaveES2 writes a
 * MemoryStream's bytes. LoadES2 returns them in a new MemoryStream rewound to the start, and the
 * same filename, tag and password select the same data.
 */
using UnityEngine;

using System.Security.Cryptography;
using System.IO;


public class libSaveLoad
{
    static readonly string DEFAULT_PATH = Application.persistentDataPath + "/save/";
    /// <summary>
    /// MemoryStream型のES2保存
    /// filenameはタグ付けすれば複数のセーブデータが出力可能
    /// </summary>
    /// <returns>保存処理を行ったかどうか</returns>
    /// <param name="filename">File name.</param>
    /// <param name="memStream">Mem stream.</param>
    public static bool SaveES2(string filename, MemoryStream memStream, string tag = null, string password = null)
    {

        if (filename == null || memStream == null || filename == string.Empty)
        {
            return false;
        }

        // Creates the save folder if it is missing; an existing folder is left as is.
        Directory.CreateDirectory(DEFAULT_PATH);
        string path = DEFAULT_PATH + filename;
        if (tag != null && tag != string.Empty)
        {
            // With filename "a.dat", tag "s1" and password "pw" the path becomes
            // .../save/a.dat?tag=s1&encrypt=true&password=pw; without a tag the password part
            // starts with "?".
            path += "?tag=" + tag;
        }
        // Copied before the password is appended, so the log line never contains it.
        string logPath = path;
        if (password != null && password != string.Empty)
        {
            path += ((tag != null && tag != string.Empty) ? "&" : "?") + "encrypt=true&password=" + password;
        }


        LibDebugLog.Log("SaveES2  path:" + logPath);

        ES2.Save(memStream.ToArray(), path);

        return true;
    }


    /// <summary>
    /// ES2の読み込み処理
    /// </summary>
    /// <returns>読み込んだデータ</returns>
    /// <param name="filename">File name.</param>
    public static MemoryStream LoadES2(string filename, string tag = null, string password = null)
    {
        if (filename == null || filename == string.Empty)
        {
            return null;
        }

        string path = DEFAULT_PATH + filename;
        if (tag != null && tag != string.Empty)
        {
            path += "?tag=" + tag;
        }
        // Existence is checked on the path before the password part is added; a missing file
        // returns null.
        if (ES2.Exists(path) == false)
        {
            LibDebugLog.Log("LoadES2 File NotExists  path:" + path);
            return null;
        }

        string logPath = path;
        if (password != null && password != string.Empty)
        {
            path += ((tag != null && tag != string.Empty) ? "&" : "?") + "encrypt=true&password=" + password;
        }

        LibDebugLog.Log("LoadES2  path:" + logPath);


        MemoryStream memStream = new MemoryStream();
        byte[] bytes = ES2.LoadArray<byte>(path);
        memStream.Write(bytes, 0, bytes.Length);
        // Rewound so the caller reads from the first byte.
        memStream.Position = 0;
        return memStream;
    }


}
