namespace Lorvilio.NightWatch.Models.Channels.Dto
{
    /// <summary>
    /// Microsoft Teams "MessageCard" posted to an incoming webhook. Property names follow the card
    /// schema.
    /// </summary>
    public class MSTeamsChannelMessageDto
    {
        [JsonPropertyName("@type")]
        public string type { get; set; }

        [JsonPropertyName("@context")]
        public string context { get; set; }

        public string summary { get; set; }

        public string title { get; set; }

        public string themeColor { get; set; }

        public List<MSTeamsChannelMessageSection> sections { get; set; } = new List<MSTeamsChannelMessageSection>();
    }

    public class MSTeamsChannelMessageSection
    {
        public string activityTitle { get; set; }

        public string activitySubtitle { get; set; }

        public string activityImage { get; set; }

        public string text { get; set; }

        /// <summary>
        /// No initializer, unlike sections, so it is null until set.
        /// </summary>
        public List<MSTeamsChannelMessageFact> facts { get; set; }
    }

    public class MSTeamsChannelMessageFact
    {
        public string name { get; set; }

        public string value { get; set; }
    }
}
