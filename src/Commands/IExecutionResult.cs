/*
 * A command's outcome: a success flag and its read-only errors.
 */
using System.Collections.Generic;

namespace BriteNo.Commands
{
    public interface IExecutionResult
    {
        bool IsSuccess { get; }
        IReadOnlyCollection<IError> Errors { get; }
    }
}
