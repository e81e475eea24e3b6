/*
 * Declares one parameterless operation that returns an untyped object result.
 */
namespace LORVETRO.Sync2.PublicFolderSync
{
    public interface IExecuting
    {
        object ExecutionFunc();
    }
}
