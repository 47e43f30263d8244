/*
 * Wraps a single token string so it can pass as one object.
 */
namespace Business.ViewModels
{
    public class TokenViewModel
    {
        public string Token { get; set; }
    }
}
