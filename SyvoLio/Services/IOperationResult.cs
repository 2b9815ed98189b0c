/*
 * Wraps a service call's outcome: typed Result, Status flag and Message.
 */
namespace SyvoLio.Services
{
    public interface IOperationResult<T>
    {
        T Result { get; set; }

        bool Status { get; set; }

        string Message { get; set; }
    }
}
