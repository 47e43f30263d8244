using System.ComponentModel.DataAnnotations;

namespace Business.ViewModels.IdentityViewModels
{
    /// <summary>
    /// Asks for a password reset code for the account with this email.
    /// </summary>
    public class ForgotPasswordViewModel
    {
        [Required]
        public string Email { get; set; }
    }

    /// <summary>
    /// Asks for a password reset code; Email holds the account's user name.
    /// </summary>
    public class ForgotPasswordUsernameViewModel
    {
        [Required]
        public string Email { get; set; }
    }

    /// <summary>
    /// Sets a new password with the code that was mailed.
    /// </summary>
    public class ResetPasswordViewModel
    {
        [Required]
        public string Email { get; set; }

        [Required]
        public string Password { get; set; }

        [Required]
        public string Code { get; set; }
    }

    public class ResetPasswordUsernameViewModel
    {
        [Required]
        public string Username { get; set; }

        [Required]
        public string Password { get; set; }

        [Required]
        public string Code { get; set; }
    }
}
