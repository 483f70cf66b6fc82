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
    /// Post数据接口
    /// </summary>
    static string m_sUrl = "";
    /// <summary>
    /// Shared by every call: a second HttpPost before the worker thread reads these overwrites the
    /// first request's url and body.
    /// </summary>
    static string m_sPostDataStr = "";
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
    static void post()
    {
        string retString = "";

        try
        {
            // Runs on a background thread; only the log call touches Unity, and no result is
            // handed back.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(m_sUrl);
            request.Method = "POST";
            request.ContentType = "application / octet - stream";
            // Length counts chars; with ASCII encoding below this equals the byte count only for
            // ASCII text.
            request.ContentLength = m_sPostDataStr.Length;

            StreamWriter myStreamWriter = new StreamWriter(request.GetRequestStream(), System.Text.Encoding.ASCII);
            myStreamWriter.Write(m_sPostDataStr);
            myStreamWriter.Flush();

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string encoding = response.ContentEncoding;
            // Falls back to UTF-8 when the server sends no content encoding.
            if (encoding == null || encoding.Length < 1)
            {
                encoding = "UTF-8"; 
            }
            StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding));
            retString = reader.ReadToEnd();
            Debug.Log("retString:" + retString);
        }
        catch (Exception)
        {
            // Any failure, including a bad encoding name, is swallowed and only logged.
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

        m_sUrl = Url;
        m_sPostDataStr = postDataStr;

        // Background thread so a pending request never keeps the process alive on exit.
        ThreadStart ts = new ThreadStart(post);
        Thread myThread = new Thread(ts);
        myThread.IsBackground = true;
        myThread.Start();
    }
}
