using Lorvilio.NightWatch.IoBox.Dcas;
using Lorvilio.NightWatch.IoBox.Dcas.Commands;
using Xunit;

namespace Backend.Tests.IoBox
{
    // IoBox command builders, the text written to the card through SerialPortSignalSource.WriteCommands.
    public class IoCardCommandBuilderTests
    {
        [Fact]
        public void D_card_commands_come_out_in_order_framed_and_one_per_key()
        {
            var commands = new IoBoxCommandBuilder(IoCardSubTypes.ID11)
                .WithCounterValue(1, 5)
                .WithOutput(true, 9) // ID11 has 4 outputs: ignored
                .Query()
                .WithCounterValue(1, 7) // same key: replaces the first in its place
                .Build();

            Assert.Equal(new[] { (1, "CMD+CNT1=7\n"), (2, "CMD+INF\n") }, commands.Select(c => (c.Order, c.Value)));
        }

        [Fact]
        public void Work_mode_is_sent_only_to_cards_that_support_it()
        {
            Assert.Equal("CW1", new IoMiniMidiCommandBuilder(IoCardSubTypes.M24).WithWorkMode(IoMiniMidiWorkModes.Mode1).Build().Single().Value);
            Assert.Empty(new IoMiniMidiCommandBuilder(IoCardSubTypes.M25_Mini_Cns).WithWorkMode(IoMiniMidiWorkModes.Mode1).Build());
        }
    }
}
