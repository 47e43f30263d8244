/*
 * Generic wrapper pairing a payload with a status number, a message and lower-case error and
 * success flags; the constructor sets only Data.
 */
namespace Common.Models
{
    public class GenericErrorHandlerModel<T>
    {
        public T Data { get; set; }

        public int Status { get; set; }
        public string Message { get; set; }
        public bool error { get; set; }
        public bool success { get; set; }

        public GenericErrorHandlerModel(T value)
        {
            Data = value;
        }
    }
}
