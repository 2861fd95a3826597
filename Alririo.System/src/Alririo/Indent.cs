namespace Alririo
{
    /// <summary>
    /// An indent; ToString gives the text put in front of each line.
    /// </summary>
    public interface IIndent
    {
    }

    public sealed class Indent : IIndent
    {
        public static readonly Indent Zero = new Indent(string.Empty);

        private readonly string text;

        public Indent(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
