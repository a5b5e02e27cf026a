/*
 * Test helpers for driving the monitor OSD and serving files locally. Osd builds command strings
 * with MonitorCmd, sends them through OSD.Get_SetCapability_wpf, fails the test if the call
 * returns false, and returns the reply for the test to inspect. LocalHttp is a loopback HTTP
 * server. A background thread handles one connection at a time: it reads the request line, skips
 * the headers, looks the path up in Files, records the request, writes a 200 or 404 reply and then
 * closes the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Monitor_Comm_Lib;
using OSDSidekick;
using Xunit;

namespace Tests.OSDSidekick
{
    /// <summary>Commands as the monitor pages build them (SubFunc.GetCmdString / GetHotKeyCmdString).</summary>
    internal static class Osd
    {
        /// <summary>
        /// The wire form is whatever MonitorCmd.ToString produces. data goes into ItemDataOrTemp
        /// and stays null unless given.
        /// </summary>
        public static string Cmd(CMD_Order order, int id, int value, CMD_Action action = CMD_Action.Normal, string data = null)
        {
            return new MonitorCmd { Cmd = order, Action = action, ItemID = id, ItemValue = value, ItemDataOrTemp = data }.ToString();
        }

        public static string Set(this OSD osd, int id, int value, CMD_Action action = CMD_Action.Normal, string data = null)
        {
            // The test fails here if the OSD rejects the command, so callers only ever get replies
            // to accepted commands.
            Assert.True(osd.Get_SetCapability_wpf(Cmd(CMD_Order.Set, id, value, action, data), out string reply));
            return reply;
        }

        public static string Get(this OSD osd, int id, int value = 0)
        {
            Assert.True(osd.Get_SetCapability_wpf(Cmd(CMD_Order.Get, id, value), out string reply));
            return reply;
        }

        public static string Hotkey(this OSD osd, int id, CMD_Action action, HotKeyItem item)
        {
            // The hotkey's Id travels as the item value and the whole item travels as JSON data.
            return osd.Set(id, item.Id, action, JsonFunc.Serialize(item));
        }

        public static List<MonitorItem> All(this OSD osd)
        {
            // A Get with id 0 is treated as a request for every item, and the reply is parsed as a
            // JSON list.
            return JsonFunc.Deserialize<List<MonitorItem>>(osd.Get(0));
        }

        public static MonitorItem Item(this List<MonitorItem> list, int id)
        {
            // First throws if no item has this id, which fails the test.
            return list.First(i => i.ItemID == id);
        }
    }

    /// <summary>
    /// A small HTTP server on 127.0.0.1 that answers GET and HEAD from a table of paths; it also
    /// serves requests sent to it as a proxy (absolute URL in the request line).
    /// </summary>
    internal sealed class LocalHttp : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, and Url reads it back once the listener has
        /// started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Keys are request paths such as "/x.bin", matched exactly and case-sensitively.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>
        /// Each entry is the method plus the target exactly as sent. Entries are appended under a
        /// lock on this list.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        public LocalHttp()
        {
            listener.Start();
            // The thread is a background thread, so it does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        // A closed connection yields a null line, which becomes a single empty
                        // field and is skipped by the length check.
                        string[] first = (reader.ReadLine() ?? "").Split(' ');
                        // Headers are discarded up to the blank line. Request bodies are never
                        // read.
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        if (first.Length < 2) continue;
                        string path = first[1].StartsWith("http://") ? new Uri(first[1]).AbsolutePath : first[1];
                        lock (Requests) Requests.Add(first[0] + " " + first[1]);
                        byte[] body;
                        bool found = Files.TryGetValue(path, out body);
                        // An unknown path gets an empty body, so Content-Length is 0.
                        body = body ?? new byte[0];
                        string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
                            "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                        // With ASCII, head.Length equals the byte count.
                        stream.Write(Encoding.ASCII.GetBytes(head), 0, head.Length);
                        // HEAD receives the real Content-Length but no body.
                        if (first[0] != "HEAD") stream.Write(body, 0, body.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            // Stopping the listener makes AcceptTcpClient throw, and the empty catch then ends the
            // server thread.
            listener.Stop();
        }
    }
}
