/*
 * Event data for a batch of signals, with a new Guid per instance; Signals stays null until
 * assigned.
 */
using System;

namespace Lorvilio.NightWatch.IoBox
{
    public class SignalSourceDataReceivedArgs : EventArgs
    {
        public Guid Uid { get; private set; } = Guid.NewGuid();

        public string Sender { get; private set; }

        public List<Signal> Signals { get; set; }

        public SignalSourceDataReceivedArgs(string sender)
        {
            this.Sender = sender;
        }
    }
}
