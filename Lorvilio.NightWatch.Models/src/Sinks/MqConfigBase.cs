/*
 * Common base for message-queue connection settings: server, port, credentials, a validity check
 * and a ToString that summarizes the connection. MqSinkConfigBase<T> adds a topic list whose
 * element type depends on the sink. Password resolves from a hidden plain-text value first and
 * from the encrypted value second.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public abstract class MqConfigBase : NwSinkBase
    {
        [Category("Connection")]
        public virtual string Server { get; set; }

        [Category("Connection")]
        public virtual Int32? Port { get; set; }

        [Category("Authentication")]
        public virtual string Username { get; set; }

        [Category("Authentication")]
        [PasswordPropertyText(true)]
        [JsonIgnore]
        public string Password
        {
            get
            {
                // A non-whitespace PlainTextPassword wins; otherwise PasswordEnc is decrypted.
                var value = PlainTextPassword;
                if (String.IsNullOrWhiteSpace(value))
                {
                    return EncryiptionUtils.DecryptString(PasswordEnc);
                }
                else
                {
                    return value;
                }
            }
            // Writes only PasswordEnc, so a non-blank PlainTextPassword still takes precedence on
            // later reads.
            set => PasswordEnc = EncryiptionUtils.EncryptString(value);
        }

        [Browsable(false)]
        public virtual string PasswordEnc { get; set; }


        [Browsable(false)]
        public String PlainTextPassword { get; set; } = null;

        [Browsable(false)]
        [JsonIgnore]
        public virtual bool HasCredentials => !String.IsNullOrWhiteSpace(Username) || !String.IsNullOrWhiteSpace(this.Password);

        public virtual Boolean IsValid()
        {
            // Needs a non-blank Server and a positive port. A null Port counts as 0, so Server
            // "broker" with no Port is invalid.
            return !String.IsNullOrWhiteSpace(this.Server) && this.Port.GetValueOrDefault() > 0;
        }

        public override string ToString()
        {
            return $"{this.GetType().Name} - Enabled:{this.Enabled} Server:{this.Server} Port:{Port}";
        }
    }

    public abstract class MqSinkConfigBase : MqConfigBase
    {
        public override string ToString()
        {
            return base.ToString();
        }

    }

    public abstract class MqSinkConfigBase<T> : MqSinkConfigBase
    {
        [Category("Topics")]
        public virtual List<T> Topics { get; set; } = new List<T>();
    }
}
