// Stands in for the game's data server: an HTTP listener on 127.0.0.1 that records and prints what HttpMgr posts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class DataServer : IDisposable
{
	public readonly string Url;
	public readonly List<string> Posts = new List<string>();
	readonly HttpListener m_listener = new HttpListener();
	readonly Action<string> m_log;

	public DataServer(Action<string> log)
	{
		m_log = log;
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		m_listener.Prefixes.Add(Url);
		m_listener.Start();
		m_listener.BeginGetContext(onRequest, null);
	}

	void onRequest(IAsyncResult ar)
	{
		HttpListenerContext ctx;
		try { ctx = m_listener.EndGetContext(ar); m_listener.BeginGetContext(onRequest, null); }
		catch (Exception) { return; }
		string body = new StreamReader(ctx.Request.InputStream, Encoding.ASCII).ReadToEnd();
		string post = ctx.Request.Url.AbsolutePath.TrimStart('/') + " " + body;
		lock (Posts) Posts.Add(post);
		m_log("data post: " + post);
		byte[] answer = Encoding.UTF8.GetBytes("ok");
		ctx.Response.OutputStream.Write(answer, 0, answer.Length);
		ctx.Response.Close();
	}

	public void Dispose()
	{
		m_listener.Close();
	}
}
