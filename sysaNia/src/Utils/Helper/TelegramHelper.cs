/*
 * Runs a Telegram bot that notifies subscribers about shop events. CheckUpdates pulls new
 * messages, stores each one as a TelegramUpdate, and handles the /start and /end commands by
 * adding or removing a TelegramSubscriber and replying. The Message methods build multi-line
 * Russian texts about orders, new accounts and stock, and hand them to BroadcastMessage, which
 * sends each text to every stored subscriber. Each method builds its own bot client from
 * environment-variable settings, and every send blocks until it completes.
 */
using System.Text;
using sysaNia.Models;
using Telegram.Bot;

namespace sysaNia.Utils.Helper
{
    public static class TelegramHelper
    {
        /// <summary>
        /// Read again on each access, so a changed environment variable takes effect on the next
        /// client; when it is unset, a fixed literal is used.
        /// </summary>
        private static string BotToken
            => Environment.GetEnvironmentVariable("SYSANIA_TELEGRAM_TOKEN") ?? "<telegram-bot-token>";

        private static TelegramBotClientOptions BotOptions
            => new(BotToken, Environment.GetEnvironmentVariable("SYSANIA_TELEGRAM_API"));

        // Only the Telegram users named in SYSANIA_TELEGRAM_USERS (their ids, comma-separated) may subscribe.
        private static bool IsAllowedUser(long userId)
            => (Environment.GetEnvironmentVariable("SYSANIA_TELEGRAM_USERS") ?? string.Empty)
                .Split(',', StringSplitOptions.TrimEntries).Contains(userId.ToString());

        /// <summary>
        /// Being async void, it returns to its caller at the first await and cannot be awaited, so
        /// callers cannot tell when polling ends or whether it failed.
        /// </summary>
        public static async void CheckUpdates()
        {
            TelegramBotClient botClient = new(BotOptions);

            // Resumes after the newest stored update: a last Id of 500 asks for updates from 501.
            // With no stored update, GetLast() gives null, the offset stays null, and Telegram
            // returns every pending update.
            int? offset = TelegramUpdate.GetLast()?.Id + 1;

            IEnumerable<Telegram.Bot.Types.Update> updates = await botClient.GetUpdates(offset);

            foreach (Telegram.Bot.Types.Update update in updates)
            {
                // Updates that carry no Message are skipped and not stored, so they get fetched
                // again until a later offset passes them.
                if (update.Message == null)
                    continue;
                // Every message update is stored, command or not; the null check below covers the
                // case where Create returns nothing.
                TelegramUpdate createdUpdate = TelegramUpdate.Create(new TelegramUpdate()
                {
                    Id = update.Id,
                    TelegramTimestamp = update.Message.Date,
                    OurTimestamp = DateTime.Now,
                    ChatId = update.Message.Chat.Id,
                    FromId = update.Message.From.Id,
                    FromUsername = update.Message.From.Username,
                    FromLang = update.Message.From.LanguageCode,
                    MessageId = update.Message.MessageId,
                    MessageText = update.Message.Text
                });

                if (createdUpdate != null && !string.IsNullOrEmpty(createdUpdate.MessageText))
                {
                    // Trimming and lower-casing let "/Start " match "/start".
                    string message = createdUpdate.MessageText.Trim().ToLower();
                    // Only ids listed in SYSANIA_TELEGRAM_USERS may subscribe. When that variable
                    // is unset, the list holds just an empty string, which no user id matches, so
                    // nobody can subscribe; /end is accepted from any sender.
                    if (message == "/start" && IsAllowedUser(createdUpdate.FromId))
                        AddSubscriber(createdUpdate);
                    if (message == "/end")
                        RemoveSubscriber(createdUpdate);
                }
            }
        }

        private static void AddSubscriber(TelegramUpdate createdUpdate)
        {
            TelegramSubscriber.Add(createdUpdate);
            TelegramBotClient botClient = new(BotOptions);
            // Stores the subscriber first, then confirms in the sender's chat, blocking until the
            // reply is sent.
            botClient.SendMessage(new Telegram.Bot.Types.ChatId(createdUpdate.ChatId), "Подписка активна").Wait();
        }
        private static void RemoveSubscriber(TelegramUpdate createdUpdate)
        {
            TelegramSubscriber.Remove(createdUpdate);
            TelegramBotClient botClient = new(BotOptions);
            botClient.SendMessage(new Telegram.Bot.Types.ChatId(createdUpdate.ChatId), "Подписка приостановлена").Wait();
        }

        /// <summary>
        /// Does nothing for a null or empty text.
        /// </summary>
        private static void BroadcastMessage(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            TelegramBotClient botClient = new(BotOptions);

            IEnumerable<TelegramSubscriber> subscribers = TelegramSubscriber.GetList();

            foreach (TelegramSubscriber subItem in subscribers)
            {
                // Sends one subscriber at a time; if a send throws, the loop stops and later
                // subscribers get nothing.
                botClient.SendMessage(new Telegram.Bot.Types.ChatId(subItem.ChatId), message).Wait();
            }
        }

        public static void NewOrderMessage(Order order)
        {
            StringBuilder stringBuilder = new();
            stringBuilder.AppendLine($"Новый заказ {order.StringOrderNumber}");
            stringBuilder.AppendLine($"Клиент {order.ClientName}");
            stringBuilder.AppendLine("Продукты");
            foreach (OrderProduct item in order.Products)
            {
                // Lists each ordered product with its name in Translate.DefLangId and its count.
                stringBuilder.AppendLine($"{Translate.GetProductName(Translate.DefLangId, item.ProductId)} {item.Count}шт");
            }

            stringBuilder.AppendLine($"Сумма заказа {order.TotalSumm} {Currency.Get(order.CurrencyId).Symbol}");
            // Codes 1 to 3 match OrderPaymentTypeValueConverter; any other code keeps the "Не
            // известно" label.
            string paymentMethod = "Не известно";
            if (order.PaymentType == 1)
                paymentMethod = "Наложный платеж";
            if (order.PaymentType == 2)
                paymentMethod = "Банковская карта";
            if (order.PaymentType == 3)
                paymentMethod = "Банковский перевод";

            stringBuilder.AppendLine($"Тип оплаты ({paymentMethod})");

            BroadcastMessage(stringBuilder.ToString());
        }
        /// <summary>
        /// Sends a shorter shipping notice without the product or payment lines.
        /// </summary>
        public static void SendedOrderMessage(Order order)
        {
            StringBuilder stringBuilder = new();
            stringBuilder.AppendLine($"Заказ отправлен {order.StringOrderNumber}");
            stringBuilder.AppendLine($"Клиент {order.ClientName}");
            stringBuilder.AppendLine($"Сумма заказа {order.TotalSumm} {Currency.Get(order.CurrencyId).Symbol}");

            BroadcastMessage(stringBuilder.ToString());
        }
        /// <summary>
        /// Like the shipping notice, but adds the invoice number.
        /// </summary>
        public static void PaidOrderMessage(Order order)
        {
            StringBuilder stringBuilder = new();
            stringBuilder.AppendLine($"Заказ оплачен {order.StringOrderNumber}");
            stringBuilder.AppendLine($"Клиент {order.ClientName}");
            stringBuilder.AppendLine($"Номер инвойса {order.StringInvoiceNumber}");
            stringBuilder.AppendLine($"Сумма заказа {order.TotalSumm} {Currency.Get(order.CurrencyId).Symbol}");

            BroadcastMessage(stringBuilder.ToString());
        }
        public static void DeliveredOrderMessage(Order order)
        {
            StringBuilder stringBuilder = new();
            stringBuilder.AppendLine($"Заказ доставлен {order.StringOrderNumber}");
            stringBuilder.AppendLine($"Клиент {order.ClientName}");
            stringBuilder.AppendLine($"Сумма заказа {order.TotalSumm} {Currency.Get(order.CurrencyId).Symbol}");

            BroadcastMessage(stringBuilder.ToString());
        }

        /// <summary>
        /// Sends three lines: the header, the full name with the id string in brackets, and the
        /// city with its postcode.
        /// </summary>
        public static void NewAccountMessage(string name, string family, string idString, string city, string postcode)
        {
            StringBuilder stringBuilder = new();
            stringBuilder.AppendLine("Регистрация нового клиента");
            stringBuilder.AppendLine($"{name} {family} ({idString})");
            stringBuilder.AppendLine($"{city} (Индекс {postcode})");


            BroadcastMessage(stringBuilder.ToString());
        }
        /// <summary>
        /// Keys are product ids and values are stock counts; an empty dictionary sends nothing.
        /// </summary>
        public static void SkladMessage(IDictionary<int, int> skladItems)
        {
            if (!skladItems.Any()) return;

            StringBuilder stringBuilder = new();
            stringBuilder.AppendLine("Остатки на складе");
            foreach (KeyValuePair<int, int> item in skladItems)
            {
                stringBuilder.AppendLine($"{Translate.GetProductName(Translate.DefLangId, item.Key)} {item.Value}шт");
            }

            BroadcastMessage(stringBuilder.ToString());
        }
    }
}
