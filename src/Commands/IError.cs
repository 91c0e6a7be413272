/*
 * One error in a result, as a code and a message.
 */
namespace BriteNo.Commands
{
    public interface IError
    {
        string Code { get; }
        string Message { get; }
    }
}
