/*
 * Request methods the server tells apart: get and put.
 */
namespace Quanotra.Tools.Patty.Server
{
    public enum PattyVerbs
    {
        Get,
        Put,
    }
}
