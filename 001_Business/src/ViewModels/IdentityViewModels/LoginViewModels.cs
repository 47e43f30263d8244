using System.ComponentModel.DataAnnotations;

namespace Business.ViewModels.IdentityViewModels
{
    /// <summary>
    /// Login by email.
    /// </summary>
    public class LoginViewModel
    {
        [Required]
        public string Email { get; set; }

        [Required]
        public string Password { get; set; }
    }

    /// <summary>
    /// Login by user name.
    /// </summary>
    public class LoginUsernameViewModel
    {
        [Required]
        public string Username { get; set; }

        [Required]
        public string Password { get; set; }
    }
}
