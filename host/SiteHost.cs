// Stand-in for the xsp4 web server: Debian's xsp4 4.2 no longer loads on Debian's Mono 6.8
// (the SSL types it names are gone from Mono.Security), so this plain host serves the site
// through System.Web's own hosting (ApplicationHost, HttpRuntime) on a local HttpListener.
// Usage: mono SiteHost.exe PORT SITE-FOLDER   (the folder's bin/ must hold SiteHost.exe)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

public class SiteHost : MarshalByRefObject
{
    public static void Main(string[] args)
    {
        SiteHost host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Path.GetFullPath(args[1]));
        host.Listen(int.Parse(args[0]));
    }

    public override object InitializeLifetimeService()
    {
        return null;
    }

    public void Listen(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Listening on http://127.0.0.1:" + port + "/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(delegate { HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)); });
        }
    }
}

internal class ListenerWorkerRequest : SimpleWorkerRequest
{
    private readonly HttpListenerContext context;
    private readonly byte[] body;

    public ListenerWorkerRequest(HttpListenerContext context)
        : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), null)
    {
        this.context = context;
        MemoryStream data = new MemoryStream();
        context.Request.InputStream.CopyTo(data);
        body = data.ToArray();
    }

    public override string GetHttpVerbName() { return context.Request.HttpMethod; }
    // HTTP/1.0 to System.Web, so that it leaves the framing of a flushed response to the listener.
    public override string GetHttpVersion() { return "HTTP/1.0"; }
    public override string GetRawUrl() { return context.Request.RawUrl; }
    public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
    public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
    public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
    public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
    public override string GetServerName() { return context.Request.Url.Host; }
    public override string GetKnownRequestHeader(int index) { return context.Request.Headers[GetKnownRequestHeaderName(index)]; }
    public override string GetUnknownRequestHeader(string name) { return context.Request.Headers[name]; }

    public override string[][] GetUnknownRequestHeaders()
    {
        List<string[]> headers = new List<string[]>();
        foreach (string name in context.Request.Headers.AllKeys)
        {
            if (GetKnownRequestHeaderIndex(name) < 0)
            {
                headers.Add(new string[] { name, context.Request.Headers[name] });
            }
        }
        return headers.ToArray();
    }

    public override byte[] GetPreloadedEntityBody() { return body; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }
    public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
    public override void SendStatus(int statusCode, string statusDescription) { context.Response.StatusCode = statusCode; }

    public override void SendKnownResponseHeader(int index, string value)
    {
        SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
        if (name == "Content-Length") { context.Response.ContentLength64 = long.Parse(value); }
        else if (name == "Content-Type") { context.Response.ContentType = value; }
        else if (name != "Transfer-Encoding" && name != "Connection") { context.Response.Headers[name] = value; }
    }

    public override void SendResponseFromMemory(byte[] data, int length) { context.Response.OutputStream.Write(data, 0, length); }

    public override void SendResponseFromFile(string filename, long offset, long length)
    {
        using (FileStream file = File.OpenRead(filename))
        {
            byte[] data = new byte[length < 0 ? file.Length - offset : length];
            file.Position = offset;
            int read = file.Read(data, 0, data.Length);
            SendResponseFromMemory(data, read);
        }
    }

    public override void FlushResponse(bool finalFlush) { context.Response.OutputStream.Flush(); }
    public override void EndOfRequest() { context.Response.Close(); }
}
