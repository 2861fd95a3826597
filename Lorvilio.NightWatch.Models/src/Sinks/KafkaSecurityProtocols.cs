namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Kafka security set-ups; null on the sink leaves the client default.
    /// </summary>
    public enum KafkaSecurityProtocols
    {
        Ssl = 10,
        SaslSSL_OIDC = 20,
        SaslOAuthToken = 30,
    }
}
