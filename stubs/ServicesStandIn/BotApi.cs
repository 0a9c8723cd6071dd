/*
 * Stand-in for the Telegram Bot API (https://core.telegram.org/bots/api), as Telegram.Bot 22 calls it:
 * POST /bot<token>/<method> with a JSON body (a query string serves too, for curl). getUpdates serves
 * the updates queued here from the offset on, and an offset forgets the updates before it (it confirms
 * them); sendMessage keeps each message and answers with it as a Message. Any token is taken.
 *
 * For the tester: POST /test/updates with {"chat_id", "from_id", "username", "language_code", "text"}
 * queues a message to the bot as the next update (and answers with it; "kind": "edited_message", say,
 * sends it as that kind of update instead); GET /test/messages lists the
 * messages the bot sent. In-process tests call the public methods.
 */
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ServicesStandIn
{
    /// <summary>The Bot API: the updates queued for the bot and the messages it sent.</summary>
    public class BotApi
    {
        static readonly JsonSerializerOptions Readable = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly List<JsonObject> m_Updates = new();
        readonly List<(long ChatId, string Text)> m_Messages = new();
        readonly List<long?> m_Offsets = new();
        int m_NextUpdateId = 1;
        int m_NextMessageId = 1;

        public void Handle(HttpListenerContext context, string path, string body)
        {
            int status = 200;
            JsonNode answer;
            lock (this)
            {
                try
                {
                    JsonObject args = body.Trim().Length > 0 ? JsonNode.Parse(body).AsObject() : new JsonObject();
                    foreach (string key in context.Request.QueryString.AllKeys.Where(k => k != null))
                        args[key] ??= context.Request.QueryString[key];

                    if (path == "/test/updates" && context.Request.HttpMethod == "POST")
                        answer = TestUpdate(args);
                    else if (path == "/test/messages")
                        answer = new JsonArray(Messages.Select(m => (JsonNode)new JsonObject { ["chat_id"] = m.ChatId, ["text"] = m.Text }).ToArray());
                    else if (path.StartsWith("/bot") && path.IndexOf('/', 1) > 0)
                        answer = new JsonObject
                        {
                            ["ok"] = true,
                            ["result"] = path[(path.IndexOf('/', 1) + 1)..].ToLowerInvariant() switch
                            {
                                "getupdates" => GetUpdates(Long(args, "offset"), (int)(Long(args, "limit") ?? 100)),
                                "sendmessage" => SendMessage(args),
                                _ => throw new BotError("method not found", 404)
                            }
                        };
                    else
                        throw new BotError("method not found", 404);
                }
                catch (Exception e) when (e is BotError or JsonException or InvalidOperationException)
                {
                    status = e is BotError error ? error.Code : 400;
                    answer = new JsonObject { ["ok"] = false, ["error_code"] = status, ["description"] = (status == 404 ? "Not Found: " : "Bad Request: ") + e.Message };
                }
            }
            StandInServer.Reply(context, status, "application/json; charset=utf-8", answer.ToJsonString(Readable));
        }

        /// <summary>A tester's update: the chat (else the sender's own) and the sender, queued as a full Update.</summary>
        JsonNode TestUpdate(JsonObject args)
        {
            long chatId = Long(args, "chat_id") ?? Long(args, "from_id") ?? throw new BotError("chat_id is empty");
            QueueUpdate(chatId, Long(args, "from_id") ?? chatId, (string)args["username"], (string)args["language_code"], (string)args["text"], (string)args["kind"] ?? "message");
            return m_Updates[^1].DeepClone();
        }

        /// <summary>Queues a text message sent to the bot as the next update (of that kind) and returns its update_id.</summary>
        public int QueueUpdate(long chatId, long fromId, string username, string languageCode, string text, string kind = "message")
        {
            lock (this)
            {
                var from = new JsonObject { ["id"] = fromId, ["is_bot"] = false, ["first_name"] = username ?? fromId.ToString() };
                if (username != null)
                    from["username"] = username;
                if (languageCode != null)
                    from["language_code"] = languageCode;
                JsonObject message = Message(chatId, text);
                message["from"] = from;
                m_Updates.Add(new JsonObject { ["update_id"] = m_NextUpdateId, [kind] = message });
                return m_NextUpdateId++;
            }
        }

        /// <summary>The messages sent with sendMessage, in the order they came.</summary>
        public IReadOnlyList<(long ChatId, string Text)> Messages
        {
            get { lock (this) return m_Messages.ToList(); }
        }

        /// <summary>The offset that each getUpdates call asked from (null when it gave none).</summary>
        public IReadOnlyList<long?> Offsets
        {
            get { lock (this) return m_Offsets.ToList(); }
        }

        /// <summary>Forgets the queued updates, the kept messages and the offsets asked (update ids go on counting).</summary>
        public void Clear()
        {
            lock (this)
            {
                m_Updates.Clear();
                m_Messages.Clear();
                m_Offsets.Clear();
            }
        }

        JsonArray GetUpdates(long? offset, int limit)
        {
            m_Offsets.Add(offset);
            if (offset != null)
                m_Updates.RemoveAll(u => (int)u["update_id"] < offset);
            return new JsonArray(m_Updates.Take(limit).Select(u => u.DeepClone()).ToArray());
        }

        JsonObject SendMessage(JsonObject args)
        {
            long chatId = Long(args, "chat_id") ?? throw new BotError("chat not found");
            string text = (string)args["text"];
            if (string.IsNullOrEmpty(text))
                throw new BotError("message text is empty");
            m_Messages.Add((chatId, text));
            return Message(chatId, text);
        }

        JsonObject Message(long chatId, string text) => new()
        {
            ["message_id"] = m_NextMessageId++,
            ["date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ["chat"] = new JsonObject { ["id"] = chatId, ["type"] = chatId < 0 ? "group" : "private" },
            ["text"] = text
        };

        /// <summary>A whole number given as a JSON number or as a string, or null.</summary>
        static long? Long(JsonObject args, string name)
            => args[name] is JsonValue value && (value.TryGetValue(out long number) || long.TryParse(value.ToString(), out number)) ? number : null;
    }

    /// <summary>A request the Bot API refuses: answered with ok false, the code and a description.</summary>
    public class BotError(string message, int code = 400) : Exception(message)
    {
        public int Code { get; } = code;
    }
}
