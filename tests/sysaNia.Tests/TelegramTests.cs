/*
 * Tests the Telegram code against the Bot API held by Services. Each test either queues updates or
 * builds an order with subscribers, then runs TelegramHelper. It then reads back what the bot
 * sent, which offsets it was asked for and what was stored in the database. The constructor points
 * the helper at Services.Url through environment variables and empties the Bot, so every test
 * starts with no queued updates and no messages. CheckUpdates waits on the running total of sent
 * messages. Broadcast clears the Bot before each notification so its two messages are compared on
 * their own.
 */
using ServicesStandIn;
using sysaNia.Models;
using sysaNia.Utils.Helper;

namespace sysaNia.Tests;

/// <summary>The Telegram bot against the Bot API of the services stand-in, emptied for each test.</summary>
public class TelegramTests : DbTest
{
    // Services keeps its server to itself: its Bot API is read through the field.
    static BotApi Bot => Services.Server.Bot;

    public TelegramTests()
    {
        // Start has to come first, because the lines after it read Services.Url and the Bot
        // through the running server.
        Services.Start();
        Environment.SetEnvironmentVariable("SYSANIA_TELEGRAM_TOKEN", "123456:TEST-token");
        Environment.SetEnvironmentVariable("SYSANIA_TELEGRAM_API", Services.Url);
        // Only users 7 and 8 are listed here; the first test shows a /start from user 9 getting
        // neither a subscription nor a reply.
        Environment.SetEnvironmentVariable("SYSANIA_TELEGRAM_USERS", "7, 8");
        // Clearing after the variables are set drops any updates and messages left by an earlier
        // test.
        Bot.Clear();
    }

    /// <summary>
    /// Runs CheckUpdates (async void) on the thread pool, where the program's blocking SendMessage().Wait()
    /// doesn't hold one of xunit's few worker threads, and waits until the bot has sent this many messages in all.
    /// </summary>
    static void CheckUpdates(int sentInAll)
    {
        // Fire and forget: the loop below watches Bot.Messages, not the task, so a run that throws
        // or answers too few updates fails at the 30-second deadline.
        Task.Run(TelegramHelper.CheckUpdates);
        DateTime until = DateTime.Now.AddSeconds(30);
        // The count is a total since the last Bot.Clear, so a second run in the same test waits
        // for the earlier messages plus its own, for example 2 and then 3.
        while (Bot.Messages.Count < sentInAll)
        {
            Assert.True(DateTime.Now < until, "CheckUpdates answered too few updates");
            Thread.Sleep(20);
        }
    }

    [Fact]
    public void CheckUpdatesStoresEachUpdateAndStartSubscribesTheSenderOnce()
    {
        // QueueUpdate returns the update's id, and ids rise by one per queued update: the user-8
        // text gets first + 1 and the padded " /Start " gets first + 2.
        Bot.QueueUpdate(90, 9, "cizi", "en", "/start");
        int first = Bot.QueueUpdate(70, 7, "jana", "cs", "/start");
        Bot.QueueUpdate(80, 8, null, null, "Dobrý den");
        Bot.QueueUpdate(70, 7, "jana", "cs", " /Start ");

        // Two replies are expected, both to chat 70. The padded, capitalised " /Start " still
        // counts as a start, while user 9's /start and user 8's plain text get no reply.
        CheckUpdates(2);

        // All four updates are stored, whether answered or not.
        Assert.Equal(4, Scalar("SELECT COUNT(*) FROM [telegram_updates]"));
        Assert.Equal("Dobrý den", Scalar("SELECT [text] FROM [telegram_updates] WHERE [id]=@id AND [chat_id]=@chat AND [from_id]=@from AND [from_name] IS NULL", new { id = first + 1, chat = 80, from = 8 }));
        TelegramUpdate last = TelegramUpdate.GetLast();
        Assert.Equal((first + 2, 70L, 7L, "jana", "cs", " /Start "), (last.Id, last.ChatId, last.FromId, last.FromUsername, last.FromLang, last.MessageText));
        TelegramSubscriber subscriber = Assert.Single(TelegramSubscriber.GetList());
        // Still a single subscriber for user 7, and ByUpdateId keeps the first /start rather than
        // the repeat.
        Assert.Equal((7L, "jana", "cs", 70L, first), (subscriber.UserId, subscriber.UserName, subscriber.UserLang, subscriber.ChatId, subscriber.ByUpdateId));
        Assert.Equal(new[] { (70L, "Подписка активна"), (70L, "Подписка активна") }, Bot.Messages);
    }

    [Fact]
    public void EndUnsubscribesTheSenderAndTheNextRunAsksFromAfterTheLastStoredUpdate()
    {
        Bot.QueueUpdate(70, 7, "jana", "cs", "/start");
        int last = Bot.QueueUpdate(80, 8, "petr", "ru", "/start");
        CheckUpdates(2);
        Bot.QueueUpdate(70, 7, "jana", "cs", "/end");
        CheckUpdates(3);

        // The first poll asks with no offset; the second asks from one past the last stored
        // update.
        Assert.Equal(new long?[] { null, last + 1 }, Bot.Offsets);
        Assert.Equal(3, Scalar("SELECT COUNT(*) FROM [telegram_updates]"));
        Assert.Equal(8, Assert.Single(TelegramSubscriber.GetList()).UserId);
        Assert.Equal((70L, "Подписка приостановлена"), Bot.Messages[2]);
    }

    [Fact]
    public void AnUpdateWithoutAMessageIsPassedOver()
    {
        // Queued as an edited_message update, which is neither stored nor answered, so the last
        // stored id is the later /start.
        Bot.QueueUpdate(70, 7, "jana", "cs", "/start", "edited_message");
        int start = Bot.QueueUpdate(80, 8, "petr", "ru", "/start");

        CheckUpdates(1);

        Assert.Equal((80L, "Подписка активна"), Assert.Single(Bot.Messages));
        Assert.Equal(start, TelegramUpdate.GetLast().Id);
        Assert.Equal(1, Scalar("SELECT COUNT(*) FROM [telegram_updates]"));
    }

    /// <summary>An order of Jana's in euros (id 7, week 19 of 2024), of 2 Vitamin C at 10 and 3 Zinek at 5.50, and two subscribers.</summary>
    static Order OrderAndSubscribers(int paymentType)
    {
        AddCurrenciesAndCountries();
        AddProduct(1);
        AddProduct(2);
        TelegramSubscriber.Add(new TelegramUpdate { Id = 1, FromId = 7, ChatId = 70 });
        TelegramSubscriber.Add(new TelegramUpdate { Id = 2, FromId = 8, ChatId = 80 });
        int id = AddOrder("CZ", "100", currencyId: 2, paymentType: paymentType, invoice: 2024001, id: 7);
        AddLine(id, 1, 2, 10m);
        AddLine(id, 2, 3, 5.5m);
        return Order.GetById(id, true);
    }

    /// <summary>Runs a notification and returns its text, checking that each subscriber got it once.</summary>
    static string Broadcast(Action notify)
    {
        // Cleared first so only this notification's messages are checked. The two-element
        // comparison also requires exactly two messages, and the chat ids are sorted so send order
        // does not matter.
        Bot.Clear();
        notify();
        var sent = Bot.Messages;
        Assert.Equal(new[] { 70L, 80L }, sent.Select(m => m.ChatId).Order());
        Assert.Equal(sent[0].Text, sent[1].Text);
        return sent[0].Text;
    }

    /// <summary>
    /// Every line, the last one included, ends with Environment.NewLine, so each expected text ends
    /// in a newline.
    /// </summary>
    static string Lines(params string[] lines) => string.Concat(lines.Select(line => line + Environment.NewLine));

    [Fact]
    public void NotificationsReachEverySubscriberWithTheirContent()
    {
        Order order = OrderAndSubscribers(2);
        // 2 × 10 + 3 × 5.50 = 36.50, formatted by the interpolation with the current culture.
        string sum = $"Сумма заказа {36.50m} €";

        Assert.Equal(Lines("Новый заказ 20241900007", "Клиент Jana Nováková", "Продукты", "Vitamin C 2шт", "Zinek 3шт", sum, "Тип оплаты (Банковская карта)"),
            Broadcast(() => TelegramHelper.NewOrderMessage(order)));
        Assert.Equal(Lines("Заказ отправлен 20241900007", "Клиент Jana Nováková", sum), Broadcast(() => TelegramHelper.SendedOrderMessage(order)));
        Assert.Equal(Lines("Заказ оплачен 20241900007", "Клиент Jana Nováková", "Номер инвойса 2024001", sum), Broadcast(() => TelegramHelper.PaidOrderMessage(order)));
        Assert.Equal(Lines("Заказ доставлен 20241900007", "Клиент Jana Nováková", sum), Broadcast(() => TelegramHelper.DeliveredOrderMessage(order)));
        Assert.Equal(Lines("Регистрация нового клиента", "Jana Nováková (CZ100)", "Brno (Индекс 602 00)"),
            Broadcast(() => TelegramHelper.NewAccountMessage("Jana", "Nováková", "CZ100", "Brno", "602 00")));
        Assert.Equal(Lines("Остатки на складе", "Vitamin C 4шт", "Zinek 0шт"), Broadcast(() => TelegramHelper.SkladMessage(new Dictionary<int, int> { [1] = 4, [2] = 0 })));

        Bot.Clear();
        // An empty stock dictionary sends no message at all.
        TelegramHelper.SkladMessage(new Dictionary<int, int>());
        Assert.Empty(Bot.Messages);
    }

    [Theory]
    [InlineData(1, "Наложный платеж")]
    [InlineData(3, "Банковский перевод")]
    [InlineData(4, "Не известно")]
    public void NewOrderMessageNamesThePaymentType(int paymentType, string name)
    {
        Order order = OrderAndSubscribers(paymentType);

        // EndsWith is enough because the payment type is the last line of the new-order text.
        Assert.EndsWith(Lines($"Тип оплаты ({name})"), Broadcast(() => TelegramHelper.NewOrderMessage(order)));
    }
}
