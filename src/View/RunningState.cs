/*
 * Stage of a coin row's test run; Finished once TestAsync returns.
 */
namespace BriteNo.View
{
    public enum RunningState
    {
        Init,
        Running,
        Finished
    }
}
