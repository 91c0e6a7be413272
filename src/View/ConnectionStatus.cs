/*
 * A coin's result over its pools; Unknown also covers a coin with none.
 */
namespace BriteNo.View
{
    public enum ConnectionStatus
    {
        Unknown,
        Success,
        Failed,
        PartialSuccess
    }
}
