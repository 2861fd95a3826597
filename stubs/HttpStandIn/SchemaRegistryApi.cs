// Stand-in Confluent Schema Registry under /schema-registry: the call the Kafka JSON schema serializer makes
// (POST subjects/{subject}/versions registers a schema and answers its id). Schemas are kept in memory, ids
// count from 1 and the same schema text keeps its id. The serializer's association lookup gets a 404, which
// it takes as "none".
using System.Text.Json.Nodes;

namespace HttpStandIn;

public static class SchemaRegistryApi
{
    public static void Map(WebApplication app)
    {
        var schemas = new List<string>();

        app.MapPost("/schema-registry/subjects/{subject}/versions", async (string subject, HttpRequest request) =>
        {
            var schema = (string)(await JsonNode.ParseAsync(request.Body))!["schema"];
            lock (schemas)
            {
                if (!schemas.Contains(schema)) schemas.Add(schema);
                return Results.Json(new { id = schemas.IndexOf(schema) + 1 });
            }
        });
    }
}
