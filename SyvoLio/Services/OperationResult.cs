/*
 * Generic result wrapper: a value, a success flag and a message.
 */
namespace SyvoLio.Services
{
    public class OperationResult<T> : IOperationResult<T>
    {
        public T Result { get; set; }

        public bool Status { get; set; }

        public string Message { get; set; }
    }
}
