// Shared by the tests: each starts afresh through the example's own scene builders; web requests
// go through http_proxy to a loopback server of the tests' own, which answers from `served`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    /// <summary>Bodies the loopback server answers, by the requested URL; anything else is a 404.</summary>
    public static readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();

    static GameTest()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        new Thread(() => { while (true) Answer(listener.AcceptTcpClient()); }) { IsBackground = true }.Start();
    }

    static void Answer(TcpClient client)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            var request = new StringBuilder();
            var buffer = new byte[4096];
            while (!request.ToString().Contains("\r\n\r\n")) request.Append(Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
            var url = request.ToString().Split(' ')[1];
            byte[] body;
            lock (served) served.TryGetValue(url, out body);
            var head = body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n" : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            if (body != null) stream.Write(body);
        }
    }

    protected GameTest()
    {
        Scenes.Register();
    }

    /// <summary>Loads the scene as the game does and runs its first frame.</summary>
    protected static void Load(string scene)
    {
        Host.LoadScene(scene);
        Host.Frame();
    }

    protected static T Find<T>() where T : MonoBehaviour => Host.Behaviours().OfType<T>().FirstOrDefault();

    /// <summary>A local platform in Social's place, to read back what the game reported.</summary>
    protected static Local Reports()
    {
        var local = new Local();
        Social.Active = local;
        return local;
    }
}
