// Stand-in replacement of the maker's Prireto.Common.Core library (not served by any registry):
// only the members that src/ calls.
namespace Prireto.Common.Core
{
    /// <summary>
    /// The result of an operation: a value on success, a message on error, and the name of the
    /// method that made it.
    /// </summary>
    public class Response<T>
    {
        public bool IsSuccess { get; private set; }
        public T? Value { get; private set; }
        public string Message { get; private set; } = string.Empty;
        public string Source { get; private set; } = string.Empty;

        public static Response<T> Success(T? value, string message, string source) =>
            new() { IsSuccess = true, Value = value, Message = message, Source = source };

        public static Response<T> Error(string message, string source) =>
            new() { IsSuccess = false, Message = message, Source = source };
    }
}
