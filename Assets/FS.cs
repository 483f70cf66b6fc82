/*
 * Resolves a platform-specific path into the streaming assets folder and opens it as a stream, and
 * loads Resources assets, including CSV text split into lines.
 */
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;

public class FS
{
    public static Stream LoadStreamFromStreamingAssetsPath(string filename)
    {
        string path = "";

        if (Application.platform == RuntimePlatform.Android)
        {
            path = Application.streamingAssetsPath + "/" + filename;

            // On Android the file is read through WWW instead of a file stream; the empty loop
            // blocks until the download finishes, and then the bytes are wrapped in a memory
            // stream.
            WWW www = new WWW(path);
            while (!www.isDone) { }
            Stream stream = new MemoryStream(www.bytes);
            www = null;
            return stream;
        }
        else {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                path = Application.dataPath + "/Raw/" + filename;
            }
            else {                
                path = Application.dataPath + "/StreamingAssets/" + filename;
            }
            // The caller owns the returned stream; FileShare.ReadWrite lets other handles keep the
            // file open.
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
    }

    public static UnityEngine.Object Load(string strResPath)
    {
        return Resources.Load(strResPath);
    }

    public static string[] ReadCSV(string path)
    {
        TextAsset textAsset = Resources.Load(path, typeof(TextAsset)) as TextAsset; //获取文本的内容
        // Splitting on '\r' alone leaves the '\n' of CRLF endings at the start of each later
        // element, e.g. "id,hp\r\n1,50\r\n" gives "id,hp", "\n1,50", "\n"; CSVReadMgr depends on
        // this.
        string[] arr = textAsset.text.Split('\r');//将文本中的内容以\r 为参数 分割 并保存至string类型的以恶搞数组中

        return arr;
    }

}
