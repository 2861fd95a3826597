/*
 * Wraps an array of reading payloads, which stays null until assigned.
 */
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Messages
{
    public class MqDataReadingMessage
    {
        public ReadingPayload[] Payload { get; set; } 

    }
}
