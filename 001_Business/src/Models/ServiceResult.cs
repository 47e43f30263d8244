namespace Business.Models
{
    /// <summary>
    /// Result of a service call: Code 1 is success, any other code a failure told by Message.
    /// </summary>
    public class ServiceResult<T>
    {
        public int Code { get; set; }
        public T Model { get; set; }
        public string Message { get; set; }
    }
}
