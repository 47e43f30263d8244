/*
 * Handles account work on top of ASP.NET Core Identity. This covers creating, updating, deleting,
 * enabling and disabling users, listing roles and claims, and sending password-reset and
 * confirmation emails. It also handles user tags and lookup lists. Identity data changes through
 * UserManager and RoleManager, while tags and lookup tables go straight through VALSANOContext.
 * Emails are composed here and handed to IEmailService with the sender taken from AppSettings.
 * Outcomes come back as GenericErrorHandlerModel or ServiceResult carrying LoggingEvents codes,
 * and IdentityOutcome and UserNotFound build the identity-based ones.
 */
using AutoMapper;
using Business.Helpers;
using Business.Models;
using Business.Services.Abstract;
using Business.ViewModels;
using Business.ViewModels.IdentityViewModels;
using Business.ViewModels.RegistrationViewModels;
using Common;
using Common.Models;
using Common.Models.SearchModels;
using Common.SecurityItems;
using Data.Models;
using Data.Models.Domain;
using Data.Models.Entity;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class AccountService : IAccountService
    {
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly RoleManager<ApplicationRole> _roleManager;
        private readonly VALSANOContext _context;
        private readonly IEmailService _emailService;
        private readonly IMapper _mapper;
        private readonly AppSettings _appSettings;

        public AccountService(UserManager<ApplicationUser> userManager, RoleManager<ApplicationRole> roleManager, VALSANOContext context,
            IEmailService emailService, IMapper mapper, IOptions<AppSettings> appSettings)
        {
            _userManager = userManager;
            _roleManager = roleManager;
            _context = context;
            _emailService = emailService;
            _mapper = mapper;
            _appSettings = appSettings.Value;
        }

        /// <inheritdoc/>
        public async Task<bool> ForgottenPassword(ForgotPasswordViewModel model)
        {
            // The email is trimmed before lookup. An unknown address gives false, and no email is
            // sent.
            return await SendPasswordResetEmail(await _userManager.FindByEmailAsync(model.Email.Trim()));
        }

        /// <inheritdoc/>
        public async Task<bool> ForgottenPasswordUsername(ForgotPasswordUsernameViewModel model)
        {
            // Looks the user up by user name, using the value in the model's Email property
            // without trimming it.
            return await SendPasswordResetEmail(await _userManager.FindByNameAsync(model.Email));
        }

        /// <inheritdoc/>
        public async Task SendNewUserConfirmEmail(ApplicationUser user)
        {
            // Returns without sending anything when the user is null or lacks an Id or Email, so
            // callers can pass a user straight from creation. The token is escaped because it
            // travels in a query string.
            if (string.IsNullOrEmpty(user?.Id) || string.IsNullOrEmpty(user.Email)) return;

            var code = await _userManager.GenerateEmailConfirmationTokenAsync(user);
            var link = $"{_appSettings.SiteUrl}/api/Account/ConfirmEmail-Username?userId={user.Id}&code={Uri.EscapeDataString(code)}";
            await SendEmail(user.Email, $"Confirm your {_appSettings.SiteName} account",
                $"<p>Please confirm your account by opening this link:</p><p><a href=\"{link}\">{link}</a></p>");
        }

        /// <inheritdoc/>
        public async Task<bool> ActivateAccount(DisableAccountViewModel model)
        {
            // Activate, Disable and Enable all go through UpdateAccount and differ only in the
            // flag they set. They give false when the user is missing or the update fails.
            return await UpdateAccount(model.UserId, user => user.EmailConfirmed = true);
        }

        /// <inheritdoc/>
        public async Task<bool> DisableAccount(DisableAccountViewModel model)
        {
            return await UpdateAccount(model.UserId, user => user.Deleted = true);
        }

        /// <inheritdoc/>
        public async Task<bool> EnableAccount(DisableAccountViewModel model)
        {
            return await UpdateAccount(model.UserId, user => user.Deleted = false);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<StubViewModel>> GetRolesStubs()
        {
            // Role ids must be GUID strings for Guid.Parse to succeed. Roles are sorted by name.
            return await _roleManager.Roles.OrderBy(r => r.Name)
                .Select(r => new StubViewModel { Id = Guid.Parse(r.Id), Desc = r.Name }).ToListAsync();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<string>> GetRoleClaims(string role)
        {
            // A null role name is looked up as an empty name, which yields an empty list instead
            // of an exception.
            var applicationRole = await _roleManager.FindByNameAsync(role ?? string.Empty);
            if (applicationRole == null) return new List<string>();
            return (await _roleManager.GetClaimsAsync(applicationRole)).Select(c => c.Value);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<StubViewModel>> GetAvailableRolesStubs(ICollection<string> currentRoles)
        {
            // Only a caller holding the Admin role is offered the Admin role. Everyone else sees
            // every other role. currentRoles must not be null.
            var isAdmin = currentRoles.Contains(RoleNames.Admin);
            return (await GetRolesStubs()).Where(r => isAdmin || r.Desc != RoleNames.Admin);
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<Guid>> DeleteCustomRole(Guid id)
        {
            // The checks run in order: missing role first, then non-custom role, then deletion.
            // Only a successful DeleteAsync produces GenericOk.
            var result = new GenericErrorHandlerModel<Guid>(id);
            var role = await _roleManager.FindByIdAsync(id.ToString());
            if (role == null)
            {
                result.Status = LoggingEvents.GetItemErrorNotExists;
                result.Message = "Role not found.";
            }
            else if (!role.IsCustomRole)
            {
                result.Status = LoggingEvents.NotAllowed;
                result.Message = "Only a custom role can be deleted.";
            }
            else
            {
                var deleted = await _roleManager.DeleteAsync(role);
                result.Status = deleted.Succeeded ? LoggingEvents.GenericOk : LoggingEvents.RemoveItemError;
                result.Message = deleted.Succeeded ? "Ok" : string.Join(" ", deleted.Errors.Select(e => e.Description));
            }
            // success and error are derived from Status rather than set in each branch, so they
            // cannot disagree.
            result.success = result.Status == LoggingEvents.GenericOk;
            result.error = !result.success;
            return result;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Claim>> GetAllClaims()
        {
            // Union removes duplicate type and value pairs across role and user claims. The fixed
            // token-policy claims are then concatenated, so a stored claim equal to one of those
            // appears twice.
            var stored = await _context.RoleClaims.Select(c => new { c.ClaimType, c.ClaimValue })
                .Union(_context.UserClaims.Select(c => new { c.ClaimType, c.ClaimValue })).ToListAsync();
            return TokenPolicyClaimTypes.ClaimValues.Select(c => new Claim(c.Key, c.Value))
                .Concat(stored.Select(c => new Claim(c.ClaimType, c.ClaimValue)));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Claim>> GetClaimsForUser(ApplicationUser user)
        {
            return await _userManager.GetClaimsAsync(user);
        }

        /// <inheritdoc/>
        public async Task<ServiceResult<UserDetailViewModel>> UpdateUser(UserDetailViewModel model)
        {
            var user = await _userManager.FindByIdAsync(model.Id);
            if (user == null)
            {
                return new ServiceResult<UserDetailViewModel> { Code = LoggingEvents.GetItemErrorNotExists, Message = "User with specified ID not found" };
            }

            // FullName, CompanyName and PhoneNumber are always overwritten, even with null or
            // empty values. Email and UserName change only when the model supplies a non-empty
            // value.
            user.FullName = model.FullName;
            user.CompanyName = model.CompanyName;
            user.PhoneNumber = model.PhoneNumber;
            if (!string.IsNullOrEmpty(model.Email)) user.Email = model.Email;
            if (!string.IsNullOrEmpty(model.UserName)) user.UserName = model.UserName;

            var updated = await _userManager.UpdateAsync(user);
            // The mapped user is returned even when the update fails. On success the Message is
            // empty, because there are no errors to join.
            return new ServiceResult<UserDetailViewModel>
            {
                Code = updated.Succeeded ? LoggingEvents.GenericOk : LoggingEvents.UpdateItemError,
                Model = _mapper.Map<UserDetailViewModel>(user),
                Message = string.Join(" ", updated.Errors.Select(e => e.Description))
            };
        }

        /// <inheritdoc/>
        public async Task<T> GetUserById<T>(string id) where T : class
        {
            // An unknown id yields a placeholder user whose Id is null rather than null itself.
            // The "as" cast gives null when T is not ApplicationUser or one of its base types.
            var user = await _userManager.FindByIdAsync(id) ?? new ApplicationUser { Id = null };
            return user as T;
        }

        /// <inheritdoc/>
        public async Task<IdentityResult> NewUser(NewAccountViewModel model)
        {
            var user = new ApplicationUser { UserName = model.UserName, Email = model.Email, FullName = model.FullName, CompanyName = model.CompanyName };
            // The PortalUser role is added only after creation succeeds. The returned result is
            // the one from CreateAsync alone.
            var result = await _userManager.CreateAsync(user, model.Password);
            if (result.Succeeded) await _userManager.AddToRoleAsync(user, RoleNames.PortalUser);
            return result;
        }

        /// <inheritdoc/>
        public async Task<ServiceResult<UserListingViewModel>> NewUserList(NewAccountViewModel model)
        {
            // Reads back the user that NewUser created, by user name, so the listing view reflects
            // what was stored.
            var user = await _userManager.FindByNameAsync(model.UserName);
            if (user == null)
            {
                return new ServiceResult<UserListingViewModel> { Code = LoggingEvents.GetItemErrorNotExists, Message = "Failed to add user" };
            }
            return new ServiceResult<UserListingViewModel> { Code = LoggingEvents.GenericOk, Model = _mapper.Map<UserListingViewModel>(user), Message = "Ok" };
        }

        /// <inheritdoc/>
        public async Task<UserTagCreateViewModel> CreateNewTag(UserTagModel model, Guid userId, string tagShortDesc)
        {
            // A tagShortDesc selects lookup by description and, when no tag matches, creates a new
            // Tag. Without a tagShortDesc the lookup uses model.TagId. Null is returned when
            // neither finds or creates a tag, and nothing is saved in that case.
            var tag = string.IsNullOrEmpty(tagShortDesc)
                ? await _context.Tag.FindAsync(model.TagId)
                : await _context.Tag.FirstOrDefaultAsync(t => t.TagShortDesc == tagShortDesc);
            if (tag == null && !string.IsNullOrEmpty(tagShortDesc))
            {
                tag = new Tag { TagType = model.TagType, TagShortDesc = tagShortDesc, CreatedBy = userId, CreatedOn = DateTime.UtcNow };
                _context.Tag.Add(tag);
            }
            if (tag == null) return null;

            var userTag = new UserTag { UserId = userId, Tag = tag, CreatedBy = userId, CreatedOn = DateTime.UtcNow };
            _context.UserTag.Add(userTag);
            // One SaveChangesAsync stores a new Tag and its UserTag together. EF fills in TagId,
            // which ToUserTagView then reads.
            await _context.SaveChangesAsync();
            return ToUserTagView<UserTagCreateViewModel>(userTag);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<UserTagViewModel>> GetAllTags()
        {
            // The Include is needed because ToUserTagView reads Tag.TagType and Tag.TagShortDesc.
            return (await _context.UserTag.Include(t => t.Tag).ToListAsync()).Select(ToUserTagView<UserTagViewModel>);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<UserTagViewModel>> GetTags(Guid userId)
        {
            return (await _context.UserTag.Include(t => t.Tag).Where(t => t.UserId == userId).ToListAsync()).Select(ToUserTagView<UserTagViewModel>);
        }

        /// <inheritdoc/>
        public async Task<UserTagUpdateViewModel> UpdateTag(UserTagModel model, Guid userId, Guid id)
        {
            // The user tag must belong to userId, and the target tag must exist. If either lookup
            // fails, null is returned and nothing changes.
            var userTag = await _context.UserTag.FirstOrDefaultAsync(t => t.Id == id && t.UserId == userId);
            var tag = await _context.Tag.FindAsync(model.TagId);
            if (userTag == null || tag == null) return null;

            userTag.Tag = tag;
            userTag.ModifiedBy = userId;
            userTag.ModifiedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return ToUserTagView<UserTagUpdateViewModel>(userTag);
        }

        /// <inheritdoc/>
        public bool UseRestrictIpAddressFeature()
        {
            return _appSettings.RestrictIpAddressFeature;
        }

        /// <inheritdoc/>
        public string GetRestrictedIpAddresses()
        {
            return _appSettings.RestrictedIpAddresses ?? string.Empty;
        }

        /// <inheritdoc/>
        public IEnumerable<RegCompanyType> GetRegCompanyTypes()
        {
            return _context.RegCompanyTypes.ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<Sector> GetSectors()
        {
            return _context.Sectors.OrderBy(s => s.Description).ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<Reason> GetReasons()
        {
            return _context.Reasons.ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<RegActivityOption> GetRegActivities()
        {
            return _context.RegActivityOptions.ToList();
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<IdentityResult>> RegisterUser(RegistrationCreateViewModel model)
        {
            // The identity fields on the model are ignored by the base map, so only profile data
            // and the user name reach the new user.
            return await CreateUser(_mapper.Map<ApplicationUser>(model), model.Password);
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<IdentityResult>> RegisteredUser(UserCreateViewModel model)
        {
            return await CreateUser(_mapper.Map<ApplicationUser>(model), model.Password);
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<IdentityResult>> CreateOrUpdateUser(UserCreateViewModel model, string id)
        {
            // An empty or null id means create, and anything else means update that user.
            return string.IsNullOrEmpty(id) ? await RegisteredUser(model) : await UpdateUser(model, id);
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<IdentityResult>> UpdateUser(UserCreateViewModel model, string id)
        {
            var user = await _userManager.FindByIdAsync(id);
            if (user == null) return UserNotFound();

            // Maps onto the tracked user. Null values in the model keep the stored ones, through
            // the profile's Condition.
            _mapper.Map(model, user);
            return IdentityOutcome(await _userManager.UpdateAsync(user), user.Id);
        }

        /// <inheritdoc/>
        public async Task<GenericCollectionResultModel<SearchBaseModel, UserViewModel>> GetUserList(int page, int limit, string searchKey)
        {
            var users = _userManager.Users;
            if (!string.IsNullOrEmpty(searchKey))
            {
                // Matches by substring on four columns. A "%" or "_" inside searchKey acts as a
                // LIKE wildcard. Ordering by UserName keeps the pages stable.
                var pattern = $"%{searchKey}%";
                users = users.Where(u => EF.Functions.Like(u.UserName, pattern) || EF.Functions.Like(u.Email, pattern)
                    || EF.Functions.Like(u.FullName, pattern) || EF.Functions.Like(u.CompanyName, pattern));
            }
            return await PagedResult.Create(users.OrderBy(u => u.UserName), page, limit, searchKey, _mapper.Map<List<UserViewModel>>);
        }

        /// <inheritdoc/>
        public async Task<UserModel> GetUser(string id)
        {
            var user = await _userManager.FindByIdAsync(id);
            return user == null ? null : _mapper.Map<UserModel>(user);
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<IdentityResult>> DeleteUser(string id)
        {
            var user = await _userManager.FindByIdAsync(id);
            if (user == null) return UserNotFound();
            return IdentityOutcome(await _userManager.DeleteAsync(user), id);
        }

        private async Task<GenericErrorHandlerModel<IdentityResult>> CreateUser(ApplicationUser user, string password)
        {
            // A null password is passed as an empty string. The role and the confirmation email
            // follow only a successful create, in that order.
            var result = await _userManager.CreateAsync(user, password ?? string.Empty);
            if (result.Succeeded)
            {
                await _userManager.AddToRoleAsync(user, RoleNames.PortalUser);
                await SendNewUserConfirmEmail(user);
            }
            return IdentityOutcome(result, user.Id);
        }

        private static GenericErrorHandlerModel<IdentityResult> UserNotFound()
        {
            // The Status is replaced with GetItemErrorNotExists so callers can tell a missing user
            // from a failed identity operation. The Message still holds the error description.
            var result = IdentityOutcome(IdentityResult.Failed(new IdentityError { Code = "UserNotFound", Description = "User not found." }), null);
            result.Status = LoggingEvents.GetItemErrorNotExists;
            return result;
        }

        private static GenericErrorHandlerModel<IdentityResult> IdentityOutcome(IdentityResult result, string userId)
        {
            return new GenericErrorHandlerModel<IdentityResult>(result)
            {
                Status = result.Succeeded ? LoggingEvents.GenericOk : LoggingEvents.InvalidItem,
                Message = result.Succeeded ? userId : string.Join(" ", result.Errors.Select(e => e.Description)),
                success = result.Succeeded,
                error = !result.Succeeded
            };
        }

        private async Task<bool> UpdateAccount(string userId, Action<ApplicationUser> change)
        {
            var user = await _userManager.FindByIdAsync(userId);
            if (user == null) return false;
            // The change is applied in memory and then saved through UpdateAsync, which gives
            // false when the update does not succeed.
            change(user);
            return (await _userManager.UpdateAsync(user)).Succeeded;
        }

        private async Task<bool> SendPasswordResetEmail(ApplicationUser user)
        {
            if (user == null) return false;

            var code = await _userManager.GeneratePasswordResetTokenAsync(user);
            // Both the email and the token are escaped for the query string.
            var link = $"{_appSettings.SiteUrl}/reset-password?email={Uri.EscapeDataString(user.Email)}&code={Uri.EscapeDataString(code)}";
            await SendEmail(user.Email, $"Reset your {_appSettings.SiteName} password",
                $"<p>Use this code to reset the password of {user.UserName}:</p><p><a href=\"{link}\">{link}</a></p>");
            return true;
        }

        private async Task SendEmail(string emailTo, string subject, string body)
        {
            await _emailService.SendEmailMessageViaSendGrid(new EmailViewModel
            {
                EmailFrom = _appSettings.EmailSenderAddress,
                EmailTo = emailTo,
                EmailSubject = subject,
                EmailBody = body
            });
        }

        /// <summary>
        /// userTag.Tag must be loaded or assigned beforehand, since TagType and TagShortDesc are
        /// read from it.
        /// </summary>
        private static T ToUserTagView<T>(UserTag userTag) where T : UserTagViewModel, new()
        {
            return new T
            {
                Id = userTag.Id,
                UserId = userTag.UserId,
                TagId = userTag.TagId,
                TagType = userTag.Tag.TagType,
                TagShortDesc = userTag.Tag.TagShortDesc
            };
        }
    }
}
