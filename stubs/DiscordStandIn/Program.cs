// A stand-in for the Discord desktop client's local IPC socket, for running and testing the
// program where the Discord client is missing. It is not Discord: it keeps each client's activity,
// prints it, and sends a join when told to on its standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Mono.Unix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DiscordStandIn
{
    /// <summary>
    /// One connected client: its stream, its activity and the events it subscribed to.
    /// </summary>
    class Client
    {
        public Stream Stream;
        public JObject Activity;
        public HashSet<string> Events = new HashSet<string>();
        DateTime lastSent;

        /// <summary>
        /// Writes one frame: opcode and payload length, both little-endian int32, then UTF-8 JSON.
        /// The package reads one frame per read: a frame is written whole, and frames to one client
        /// go at least 50 ms apart, since what follows a frame in the same read is dropped.
        /// </summary>
        public void Send(int opcode, JObject payload)
        {
            byte[] body = Encoding.UTF8.GetBytes(payload.ToString(Formatting.None));
            byte[] frame = BitConverter.GetBytes(opcode).Concat(BitConverter.GetBytes(body.Length))
                .Concat(body).ToArray();
            lock (this)
            {
                TimeSpan wait = lastSent.AddMilliseconds(50) - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                Stream.Write(frame, 0, frame.Length);
                Stream.Flush();
                lastSent = DateTime.UtcNow;
            }
        }
    }

    static class Program
    {
        const int Handshake = 0, Frame = 1, Close = 2, Ping = 3, Pong = 4;
        static readonly List<Client> clients = new List<Client>();

        /// <summary>
        /// Listens on discord-ipc-0 in the folder the package uses, and reads commands from stdin.
        /// </summary>
        static void Main()
        {
            string folder = new[] { "XDG_RUNTIME_DIR", "TMPDIR", "TMP", "TEMP" }
                .Select(Environment.GetEnvironmentVariable)
                .FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "/tmp";
            string path = Path.Combine(folder, "discord-ipc-0");
            File.Delete(path);
            UnixListener listener = new UnixListener(path);
            listener.Start();
            Console.Error.WriteLine("Listening on " + path + "; type join to send a join.");

            new Thread(() =>
            {
                while (true)
                {
                    Client client = new Client { Stream = listener.AcceptUnixClient().GetStream() };
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "join")
                {
                    SendJoin();
                }
            }
            // Without a standard input, keep serving until the process is ended.
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Sends ACTIVITY_JOIN with its activity's join secret to each client that subscribed.
        /// </summary>
        static void SendJoin()
        {
            lock (clients)
            {
                foreach (Client client in clients)
                {
                    string secret = (string)client.Activity?.SelectToken("secrets.join");
                    if (secret != null && client.Events.Contains("ACTIVITY_JOIN"))
                    {
                        client.Send(Frame, new JObject
                        {
                            ["cmd"] = "DISPATCH",
                            ["evt"] = "ACTIVITY_JOIN",
                            ["data"] = new JObject { ["secret"] = secret },
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Reads the client's frames until it closes or its stream ends.
        /// </summary>
        static void Serve(Client client)
        {
            BinaryReader reader = new BinaryReader(client.Stream);
            try
            {
                while (true)
                {
                    int opcode = reader.ReadInt32();
                    byte[] body = reader.ReadBytes(reader.ReadInt32());
                    JObject payload = JObject.Parse(Encoding.UTF8.GetString(body));
                    if (opcode == Handshake)
                    {
                        lock (clients)
                        {
                            clients.Add(client);
                        }
                        client.Send(Frame, new JObject
                        {
                            ["cmd"] = "DISPATCH",
                            ["evt"] = "READY",
                            ["data"] = new JObject
                            {
                                ["v"] = 1,
                                ["config"] = new JObject
                                {
                                    ["cdn_host"] = "localhost", ["api_endpoint"] = "//localhost/api",
                                    ["environment"] = "production",
                                },
                                ["user"] = new JObject
                                {
                                    ["id"] = "1", ["username"] = "local", ["discriminator"] = "0",
                                },
                            },
                        });
                    }
                    else if (opcode == Ping)
                    {
                        client.Send(Pong, payload);
                    }
                    else if (opcode == Close)
                    {
                        break;
                    }
                    else
                    {
                        Command(client, payload);
                    }
                }
            }
            catch (IOException)
            {
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Stream.Close();
        }

        /// <summary>
        /// Answers SET_ACTIVITY and SUBSCRIBE with the same cmd and nonce.
        /// </summary>
        static void Command(Client client, JObject payload)
        {
            string cmd = (string)payload["cmd"];
            JObject reply = new JObject { ["cmd"] = cmd, ["nonce"] = payload["nonce"] };
            if (cmd == "SET_ACTIVITY")
            {
                // Discord echoes the activity without its empty parts.
                JToken activity = WithoutEmptyParts(payload["args"]?["activity"]);
                client.Activity = activity as JObject;
                Console.WriteLine(activity == null ? "null" : activity.ToString(Formatting.None));
                reply["data"] = activity;
            }
            else if (cmd == "SUBSCRIBE")
            {
                client.Events.Add((string)payload["evt"]);
                reply["data"] = new JObject { ["evt"] = payload["evt"] };
            }
            client.Send(Frame, reply);
        }

        /// <summary>
        /// A copy of the token without nulls, empty strings and empty objects, or null if nothing
        /// is left.
        /// </summary>
        static JToken WithoutEmptyParts(JToken token)
        {
            if (token is JObject obj)
            {
                JObject copy = new JObject();
                foreach (JProperty property in obj.Properties())
                {
                    JToken value = WithoutEmptyParts(property.Value);
                    if (value != null)
                    {
                        copy[property.Name] = value;
                    }
                }
                return copy.HasValues ? copy : null;
            }
            bool empty = token == null || token.Type == JTokenType.Null
                || (token.Type == JTokenType.String && (string)token == "");
            return empty ? null : token;
        }
    }
}
