using Business.Models;
using Business.ViewModels;
using Business.ViewModels.IdentityViewModels;
using Business.ViewModels.RegistrationViewModels;
using Common.Models;
using Common.Models.SearchModels;
using Data.Models;
using Data.Models.Entity;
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

        IEnumerable<RegCompanyType> GetRegCompanyTypes();
        IEnumerable<Sector> GetSectors();
        IEnumerable<Reason> GetReasons();
        IEnumerable<RegActivityOption> GetRegActivities();

        /// <summary>
        /// The sign-ups below create a PortalUser and mail the confirmation link; the result holds
        /// the Identity result, and on success the new user's id in Message.
        /// </summary>
        Task<GenericErrorHandlerModel<IdentityResult>> RegisterUser(RegistrationCreateViewModel model);
        Task<GenericErrorHandlerModel<IdentityResult>> RegisteredUser(UserCreateViewModel model);

        /// <summary>
        /// Creates the user when id is empty, else updates the user with this id.
        /// </summary>
        Task<GenericErrorHandlerModel<IdentityResult>> CreateOrUpdateUser(UserCreateViewModel model, string id);
        Task<GenericErrorHandlerModel<IdentityResult>> UpdateUser(UserCreateViewModel model, string id);

        /// <summary>
        /// One page of users whose user name, email, name or company holds the search key.
        /// </summary>
        Task<GenericCollectionResultModel<SearchBaseModel, UserViewModel>> GetUserList(int page, int limit, string searchKey);
        Task<UserModel> GetUser(string id);
        Task<GenericErrorHandlerModel<IdentityResult>> DeleteUser(string id);
    }
}
