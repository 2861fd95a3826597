// Stand-in HTTP server host: builds the loopback web application and maps every stand-in API on it.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;

namespace HttpStandIn;

public record RecordedRequest(string Method, string Path, string Query, Dictionary<string, string> Headers, string Body);

/// <summary>What the stand-in received, in arrival order; also appended to requests.jsonl under the data folder.</summary>
public class Recorder
{
    private readonly string _file;
    public ConcurrentQueue<RecordedRequest> Requests { get; } = new();

    public Recorder(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        _file = Path.Combine(dataFolder, "requests.jsonl");
    }

    public RecordedRequest Add(HttpRequest request, string body)
    {
        var item = new RecordedRequest(request.Method, request.Path, request.QueryString.Value,
            request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString()), body);
        Requests.Enqueue(item);
        lock (_file) File.AppendAllText(_file, JsonSerializer.Serialize(item) + "\n");
        return item;
    }

    public List<RecordedRequest> For(string pathPrefix) =>
        Requests.Where(r => r.Path.StartsWith(pathPrefix, StringComparison.OrdinalIgnoreCase)).ToList();
}

public static class StandIn
{
    /// <summary>Builds the stand-in on the given --urls (loopback), with its data folder from --data.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var dataFolder = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "standin-data");
        var recorder = new Recorder(dataFolder);
        builder.Services.AddSingleton(recorder);
        var app = builder.Build();

        // Record every request before it reaches its route.
        app.Use(async (ctx, next) =>
        {
            ctx.Request.EnableBuffering();
            var body = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
            ctx.Request.Body.Position = 0;
            recorder.Add(ctx.Request, body);
            await next();
        });

        TokenEndpoint.Map(app);
        EasyMesApi.Map(app);
        TelegramBotApi.Map(app);
        WebHooks.Map(app);
        InfluxWrite.Map(app);
        EasyThingsSinkApi.Map(app);
        WemsApi.Map(app);
        ConfigProvider.Map(app);
        SchemaRegistryApi.Map(app);
        return app;
    }
}
