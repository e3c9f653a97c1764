/*
 * Stand-in of the game's server, which cannot be had: it answers the requests of the game's own
 * client (CommunicationManager) from state kept in memory, so what one player sends another sees.
 * HTTP on 127.0.0.1: every request is a form POST to /<RequestName> carrying the device ID
 * ("uuid"), answered with a JSON object {"result":0,...}. The requests and their fields are in
 * ServerState. It runs as a console program (Program) or in-process (tests: new GameServer(port)).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable
{
    public const int DEFAULT_PORT = 8765;

    private readonly HttpListener mListener = new HttpListener();
    private readonly ServerState mState = new ServerState();

    public GameServer(int port)
    {
        Port = port;
        mListener.Prefixes.Add(Address);
    }

    public int Port { get; }
    public string Address { get { return "http://127.0.0.1:" + Port + "/"; } }

    /// <summary>A loopback port that is free now.</summary>
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public void Start()
    {
        mListener.Start();
        Task.Run(Loop);
    }

    public void Stop()
    {
        if (mListener.IsListening) mListener.Stop();
    }

    public void Dispose()
    {
        Stop();
        mListener.Close();
    }

    private async Task Loop()
    {
        while (mListener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await mListener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        try
        {
            string name = context.Request.Url.AbsolutePath.Trim('/');
            Dictionary<string, string> form = ReadForm(context.Request);
            Dictionary<string, object> answer = mState.Handle(name, form);
            if (answer == null)
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
        }
        catch (ObjectDisposedException)
        {
            // HttpListener answered it already (e.g. 411 for a POST without a length).
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("game server: " + e);
            context.Response.StatusCode = 500;
        }
        finally
        {
            try { context.Response.Close(); } catch (ObjectDisposedException) { }
        }
    }

    /// <summary>The fields of an application/x-www-form-urlencoded body (and of the query).</summary>
    private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        string text = request.Url.Query.TrimStart('?');
        if (request.HasEntityBody)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) text += "&" + reader.ReadToEnd();
        }
        foreach (string pair in text.Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return form;
    }
}
