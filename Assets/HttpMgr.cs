using System;
using System.Text;
using System.IO;
using System.Net;
using UnityEngine;
using System.Threading;

/// <summary>
/// http访问
/// </summary>
public class HttpMgr
{
    /// <summary>
    /// Get方式请求
    /// </summary>
    /// <param name="Url">接口</param>
    /// <param name="postDataStr">参数</param>
    /// <returns></returns>
    public static string HttpGet(string Url, string postDataStr)
    {
        // The "?" is added only when there are parameters, so an empty postDataStr gives the bare
        // url.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
        request.Method = "GET";
        request.ContentType = "text/html;charset=UTF-8";

        // Throws on network or HTTP errors; nothing here catches, so callers must.
        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
        Stream myResponseStream = response.GetResponseStream();
        StreamReader myStreamReader = new StreamReader(myResponseStream, System.Text.Encoding.UTF8);
        string retString = myStreamReader.ReadToEnd();
        // The response object itself is never closed; only the reader and stream are.
        myStreamReader.Close();
        myResponseStream.Close();

        return retString;
    }

    /// <summary>
    /// 线程
    /// </summary>
    static void post(string Url, string postDataStr)
    {
        string retString = "";

        try
        {
            // Runs on a background thread; only the log call touches Unity, and no result is
            // handed back.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "application / octet - stream";
            // Length counts chars; with ASCII encoding below this equals the byte count only for
            // ASCII text.
            request.ContentLength = postDataStr.Length;

            using StreamWriter myStreamWriter = new StreamWriter(request.GetRequestStream(), System.Text.Encoding.ASCII);
            myStreamWriter.Write(postDataStr);
            myStreamWriter.Flush();

            using HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string encoding = response.ContentEncoding;
            // Falls back to UTF-8 when the server sends no content encoding.
            if (encoding == null || encoding.Length < 1)
            {
                encoding = "UTF-8"; 
            }
            using StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));
            retString = reader.ReadToEnd();
            Debug.Log("retString:" + retString);
        }
        catch (Exception)
        {
            // Any failure, including a bad encoding name, is swallowed and only logged; the writer,
            // response and reader are disposed on the way out.
            Debug.Log("HttpPost error!");
        }   
    }

    /// <summary>
    /// Post方式请求
    /// </summary>
    /// <param name="Url">接口</param>
    /// <param name="postDataStr">参数</param>
    /// <returns></returns>
    public static void HttpPost(string Url, string postDataStr)
    {
        // 网络不可用，那么停止执行下面的逻辑
        if (NetworkReachability.NotReachable == Application.internetReachability)
            return;

        // Background thread so a pending request never keeps the process alive on exit. Each
        // thread gets its own url and body, so a second call cannot overwrite the first.
        ThreadStart ts = new ThreadStart(() => post(Url, postDataStr));
        Thread myThread = new Thread(ts);
        myThread.IsBackground = true;
        myThread.Start();
    }
}
