// Stand-in of the Telegram Bot API: only the methods the Telegram channel calls (sendMessage,
// sendPhoto, sendDocument) at /bot{token}/{method}. Each answers ok with a message object, for any
// token; the Recorder keeps what was sent (JSON for text, multipart for photo and document).
namespace HttpStandIn;

public static class TelegramBotApi
{
    public static void Map(WebApplication app)
    {
        var messageId = 0;
        foreach (var method in new[] { "sendMessage", "sendPhoto", "sendDocument" })
        {
            app.MapPost("/bot{token}/" + method, () => Results.Json(new
            {
                ok = true,
                result = new
                {
                    message_id = Interlocked.Increment(ref messageId),
                    date = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    chat = new { id = 1, type = "private" }
                }
            }));
        }
    }
}
