using Business.Models;
using Business.ViewModels.IdentityViewModels;
using Common.Models;
using Data.Models;
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    /// <summary>
    /// Accounts, their passwords and state, roles and claims, and the tags users choose.
    /// </summary>
    public interface IAccountService
    {
        /// <summary>
        /// Mails a password reset code to the account with the model's email.
        /// </summary>
        Task<bool> ForgottenPassword(ForgotPasswordViewModel model);

        /// <summary>
        /// Mails a password reset code to the account whose user name is the model's Email.
        /// </summary>
        Task<bool> ForgottenPasswordUsername(ForgotPasswordUsernameViewModel model);

        /// <summary>
        /// Mails the link that confirms the account; does nothing for a user with no id or email.
        /// </summary>
        Task SendNewUserConfirmEmail(ApplicationUser user);

        Task<bool> ActivateAccount(DisableAccountViewModel model);
        Task<bool> DisableAccount(DisableAccountViewModel model);
        Task<bool> EnableAccount(DisableAccountViewModel model);

        Task<IEnumerable<StubViewModel>> GetRolesStubs();
        Task<IEnumerable<string>> GetRoleClaims(string role);

        /// <summary>
        /// Roles the caller may assign: Admin only when the caller is an Admin.
        /// </summary>
        Task<IEnumerable<StubViewModel>> GetAvailableRolesStubs(ICollection<string> currentRoles);

        /// <summary>
        /// Deletes a role marked IsCustomRole; the seeded roles stay.
        /// </summary>
        Task<GenericErrorHandlerModel<Guid>> DeleteCustomRole(Guid id);

        Task<IEnumerable<Claim>> GetAllClaims();
        Task<IEnumerable<Claim>> GetClaimsForUser(ApplicationUser user);

        Task<ServiceResult<UserDetailViewModel>> UpdateUser(UserDetailViewModel model);

        /// <summary>
        /// The user with this id; for an unknown id, a user with no id.
        /// </summary>
        Task<T> GetUserById<T>(string id) where T : class;

        Task<IdentityResult> NewUser(NewAccountViewModel model);
        Task<ServiceResult<UserListingViewModel>> NewUserList(NewAccountViewModel model);

        Task<UserTagCreateViewModel> CreateNewTag(UserTagModel model, Guid userId, string tagShortDesc);
        Task<IEnumerable<UserTagViewModel>> GetAllTags();
        Task<IEnumerable<UserTagViewModel>> GetTags(Guid userId);
        Task<UserTagUpdateViewModel> UpdateTag(UserTagModel model, Guid userId, Guid id);

        bool UseRestrictIpAddressFeature();

        /// <summary>
        /// The addresses an Admin may log in from, separated by ';'.
        /// </summary>
        string GetRestrictedIpAddresses();
    }
}
