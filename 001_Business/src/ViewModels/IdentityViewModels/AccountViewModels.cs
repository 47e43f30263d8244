using System.ComponentModel.DataAnnotations;

namespace Business.ViewModels.IdentityViewModels
{
    /// <summary>
    /// Names the account to activate, disable or enable.
    /// </summary>
    public class DisableAccountViewModel
    {
        [Required]
        public string UserId { get; set; }
    }

    /// <summary>
    /// An account's details, as read and as updated.
    /// </summary>
    public class UserDetailViewModel
    {
        [Required]
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public string CompanyName { get; set; }
        public string PhoneNumber { get; set; }
        public bool EmailConfirmed { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// An account as it shows in a list of users.
    /// </summary>
    public class UserListingViewModel
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string FullName { get; set; }
        public bool EmailConfirmed { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>
    /// A new account; it gets the PortalUser role and must confirm its email.
    /// </summary>
    public class NewAccountViewModel
    {
        [Required]
        public string UserName { get; set; }

        [Required]
        public string Email { get; set; }

        [Required]
        public string Password { get; set; }

        public string FullName { get; set; }
        public string CompanyName { get; set; }
    }
}
