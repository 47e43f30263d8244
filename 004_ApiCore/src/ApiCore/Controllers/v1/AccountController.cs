/*
 * Exposes HTTP endpoints for portal accounts: login that issues a signed JWT, password and
 * username recovery, email confirmation, activation and disabling, role and claim lookups, account
 * creation and deletion, and per-user tags. Most actions first check ModelState. They then call
 * UserManager or SignInManager directly, or hand the view model to IAccountService, and turn
 * Identity errors into ModelState entries returned with 400. All four login routes go through
 * ProcessLogin, which finds the user, checks the password with lockout counting, applies the
 * inactive and IP white-list rules, and only then builds the token from base, user, role and
 * service-supplied claims. The recovery and confirmation actions answer 200 for unknown users, so
 * a caller can't tell which accounts exist. The tag actions resolve the caller's principal back to
 * an ApplicationUser, which matches because issued tokens carry the user id as the NameIdentifier
 * claim.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using ApiCore.Extensions;
using Business.Helpers;
using Business.Models;
using Business.Services.Abstract;
using Business.Services.Concrete;
using Business.ViewModels;
using Business.ViewModels.IdentityViewModels;
using Common;
using Common.Models;
using Data.Models;
using Data.Models.Domain;
using Data.Models.Entity;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

namespace ApiCore.Controllers.v1
{
    /// <summary>
    /// Routes resolve under api/account. Only GetRoleClaims and DeleteCustomRole carry an explicit
    /// Authorize policy in this class, and ConfirmEmailUsername is marked AllowAnonymous.
    /// </summary>
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class AccountController : ControllerBase
    {
        /// <summary>
        /// Read once from IOptions at construction. It supplies SiteUrl, used as both token issuer
        /// and audience, and SigningKey, whose UTF-8 bytes sign every token.
        /// </summary>
        private readonly AppSettings _appSettings;
        private readonly IAccountService _accountService;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly SignInManager<ApplicationUser> _signInManager;
        private readonly ILogger<AccountController> _logger;
        private readonly IMapper _mapper;
        /// <summary>
        /// Built by dependency injection; the collaborators that are kept are stored in read-only
        /// fields, so they are fixed for the controller's lifetime.
        /// </summary>
        public AccountController(
            IOptions<AppSettings> appSettings,
            IAccountService accountService,
            UserManager<ApplicationUser> userManager,
            SignInManager<ApplicationUser> signInManager,
            ILogger<AccountController> logger,
            IEmailService emailService, VALSANOContext dbContext, IMapper mapper)
           
        {
            _accountService = accountService;
            _userManager = userManager;
            _signInManager = signInManager;
            _logger = logger;
            _appSettings = appSettings.Value;
            _mapper = mapper;
        }

        /// <summary>
        /// Authenticates a portal user and returns a JSON Web Token (JWT) to use in further requests.
        /// </summary>
        /// <param name="model">Contains the email and password.</param>
        /// <returns>Returns a Bearer JWT to add to header for future requests.</returns>
        /// <response code="200">Request OK.</response>
        /// <response code="400">Bad request.</response>
        [HttpPost("login")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> Login([FromBody]LoginViewModel model)
        {
            // Passing only emailModel makes ProcessLogin look the user up by email address and
            // take the password from this model.
            return await ProcessLogin(emailModel: model);
        }


        /// <summary>
        /// Authenticates a portal user and returns a JSON Web Token (JWT) to use in further requests.
        /// </summary>
        /// <param name="model">Contains the username and password.</param>
        /// <returns>Returns a Bearer JWT to add to header for future requests.</returns>
        /// <response code="200">Request OK.</response>
        /// <response code="400">Bad request.</response>
        [HttpPost("login-username")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> LoginWithUsername([FromBody]LoginUsernameViewModel model)
        {
            // Leaving emailModel null switches ProcessLogin to FindByNameAsync and the
            // username/password pair of this model.
            return await ProcessLogin(usernameModel: model);
        }

        /// <summary>
        /// Authenticates a client user and returns a JSON Web Token (JWT) to use in further requests.
        /// </summary>
        /// <param name="model">Contains the email and password.</param>
        /// <param name="id">Client's GUID</param>
        /// <returns>Returns a Bearer JWT to add to header for future requests.</returns>
        /// <response code="200">Request OK.</response>
        /// <response code="400">Bad request.</response>
        [HttpPost("{id}/login")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> LoginClient([FromBody]LoginViewModel model, Guid id)
        {
            // An all-zero GUID in the route is rejected before any lookup; any other value is
            // forwarded as clientId.
            if (id == Guid.Empty) return BadRequest();
            return await ProcessLogin(emailModel: model, clientId: id);
        }


        /// <summary>
        /// Authenticates a client user and returns a JSON Web Token (JWT) to use in further requests.
        /// </summary>
        /// <param name="model">Contains the username and password.</param>
        /// <param name="id">Client's GUID</param>
        /// <returns>Returns a Bearer JWT to add to header for future requests.</returns>
        /// <response code="200">Request OK.</response>
        /// <response code="400">Bad request.</response>
        [HttpPost("{id}/login-username")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> LoginClientWithUsername([FromBody]LoginUsernameViewModel model, Guid id)
        {
            // Same guard as LoginClient: Guid.Empty, which is also what an absent or unbindable id
            // becomes, answers 400 with no body.
            if (id == Guid.Empty) return BadRequest();
            return await ProcessLogin(usernameModel: model, clientId: id);
        }

        /// <summary>
        /// Check whether a user has an account for the portal with the associated email.
        /// </summary>
        /// <param name="email">Email of the user to find.</param>
        /// <returns>True if the user is found</returns>
        [HttpGet("Exists")]
        [ProducesResponseType(typeof(bool), 200)]
        public async Task<bool> Exists(string email)
        {
            // UserManager normalises the address before searching, so a difference in letter case
            // still matches; null means no account.
            var u = await _userManager.FindByEmailAsync(email);
            if (u == null) return false;
            // Side effect: asking about an unconfirmed address triggers a fresh confirmation email
            // through ResendEmailUserAccount, whose action result is discarded, and the answer is
            // still true.
            if (!u.EmailConfirmed) await ResendEmailUserAccount(u.Id.ToString());
            return true;
        }


        /// <summary>
        /// Forgot password method
        /// </summary>
        /// <param name="model">Contains email</param>
        /// <returns>Bad request if password reset failed.</returns>
        [HttpPost("ForgotPassword")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> ForgotPassword([FromBody] ForgotPasswordViewModel model)
        {
            // Rejects a body that fails the view model's validation before any lookup, so
            // model.Email is read only after validation passes.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The placeholder instance is always replaced by the lookup result, which may be null.
            var user = new ApplicationUser();

            try
            {
                user = await _userManager.FindByEmailAsync(model.Email.Trim());
            }
            catch (Exception e)
            {
                // Any exception thrown by the email lookup, whatever its cause, is reported to the
                // caller as this duplicate-email error.
                ModelState.AddModelError("DuplicateEmail", "More than one account exists for this email.");
                return BadRequest(ModelState);
            }

            if (user == null)

            {
                // Don't reveal that the user does not exist or is not confirmed
                return Ok();
            }
            // Only reached for an existing account. The service's outcome isn't inspected, so the
            // response is 200 whether or not it succeeds.
            await _accountService.ForgottenPassword(model);

            return Ok();
        }

        /// <summary>
        /// Forgot username method
        /// </summary>
        /// <param name="model">Contains email</param>
        /// <returns>Bad request if username reset failed.</returns>
        [HttpPost("ForgotPassword-Username")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> ForgotPasswordUsername([FromBody] ForgotPasswordUsernameViewModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The value in the model's Email property is looked up as a user name, without
            // trimming, so surrounding whitespace makes the lookup miss and the call answers 200
            // silently.
            var user = await _userManager.FindByNameAsync(model.Email);

            if (user == null)
            {
                // Don't reveal that the user does not exist or is not confirmed
                return Ok();
            }
            // As in ForgotPassword, the service result is ignored and the caller always gets an
            // empty 200.
            await _accountService.ForgottenPasswordUsername(model);
            return Ok();
        }

        /// <summary>
        /// Reset Password method
        /// </summary>
        /// <param name="model">Contains email and password</param>
        /// <returns>Bad Request if reset fails</returns>
        [HttpPost("ResetPassword")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> ResetPassword([FromBody]ResetPasswordViewModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }


            var user = new ApplicationUser();

            try
            {
                // Trimmed here, so surrounding whitespace in the submitted email still finds the
                // account. The username variant below doesn't trim.
                user = await _userManager.FindByEmailAsync(model.Email.Trim());
            }
            catch (Exception e)
            {
                ModelState.AddModelError("DuplicateEmail", "More than one account exists for this email.");
                return BadRequest(ModelState);
            }

            if (user == null)
            {
                // Don't reveal that the user does not exist
                return Ok();
            }

            // ResetPasswordAsync checks Code as a reset token for this user and applies the
            // configured password rules. Each Identity error becomes a ResetPassword entry in the
            // 400 body.
            var result = await _userManager.ResetPasswordAsync(user, model.Code, model.Password);
            if (result.Succeeded) return Ok();
            foreach (var error in result.Errors)
            {
                ModelState.AddModelError("ResetPassword", error.Description);
            }
            return BadRequest(ModelState);
        }

        /// <summary>
        /// Reset Password method
        /// </summary>
        /// <param name="model">Contains username and password</param>
        /// <returns>Bad Request if reset fails</returns>
        [HttpPost("ResetPassword-Username")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> ResetPasswordUsername([FromBody]ResetPasswordUsernameViewModel model)
        {
            if (!ModelState.IsValid) return BadRequest(ModelState);

            // The user is found by Username exactly as sent. An unknown name gets the same empty
            // 200 as a successful reset.
            var user = await _userManager.FindByNameAsync(model.Username);

            if (user == null)
            {
                // Don't reveal that the user does not exist
                return Ok();
            }

            // Same token and password validation as ResetPassword. A wrong or expired code comes
            // back as Identity error descriptions.
            var result = await _userManager.ResetPasswordAsync(user, model.Code, model.Password);
            if (result.Succeeded) return Ok();
            foreach (var error in result.Errors)
            {
                ModelState.AddModelError("ResetPassword", error.Description);
            }
            return BadRequest(ModelState);
        }

        /// <summary>
        /// used to confirm email when signing up 
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpGet("ConfirmEmail-Username")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> ConfirmEmailUsername(string userId, string code)
        {
            // Only null is rejected here; empty strings go on to the lookup.
            if (userId == null || code == null) return BadRequest("Invalid Request");

            // An id that matches no user falls through to the 200 below, so the response never
            // confirms whether the account exists.
            var user = await _userManager.FindByIdAsync(userId);

            // Don't reveal that the user does not exist
            if (user == null) return Ok();
            // An already confirmed account returns before the code is checked, so opening an old
            // link again answers 200 with this message.
            if (user.EmailConfirmed) return Ok("The account activation step has already been completed.");


            var newCode = code.Replace(" ", "+"); // a '+' in the code arrives from the uri as ' ' (space),
                                                  // so it is put back as it was at its time of creation.
            var confirmResult = await _userManager.ConfirmEmailAsync(user, newCode);
            if (!confirmResult.Succeeded)
            {
                // Errors are walked in order. The first one coded InvalidToken ends the loop by
                // mailing a new confirmation and returning 200, and errors added before it are
                // never returned.
                foreach (var error in confirmResult.Errors)
                {
                    if (error.Code == "InvalidToken")
                    {
                        await _accountService.SendNewUserConfirmEmail(user);
                        // Checked after the new email has already been sent. An empty Id turns the
                        // response into 400 even though the send was attempted.
                        if (String.IsNullOrEmpty(user.Id)) return BadRequest();
                        return Ok("Sorry, the account activation code has expired so a new one has been sent. Please check your email.");
                    }
                    ModelState.AddModelError("ConfirmAccount", error.Description);
                }
                return BadRequest(ModelState);
            }
            // Reached only when ConfirmEmailAsync succeeds; after that the user's EmailConfirmed
            // is set, so later calls stop at the already-completed check.
            return Ok("Account confirmed - this page should automatically redirect to the login page.");
        }

        /// <summary>
        /// Activates an account
        /// </summary>
        /// <returns></returns>
        [HttpPost("ActivateAccount")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> ActivateAccount([FromBody]DisableAccountViewModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The service carries out the activation and reports only success or failure, which
            // maps to 200 or an empty 400.
            bool result = await _accountService.ActivateAccount(model);
            if (!result) return BadRequest();

            return Ok();
        }

        /// <summary>
        /// Disables an account so it cannot log in.
        /// </summary>
        /// <returns></returns>
        [HttpPost("DisableAccount")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> DisableAccount([FromBody]DisableAccountViewModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Takes the same request shape as ActivateAccount and EnableAccount. A false result
            // yields a 400 with no detail.
            bool result = await _accountService.DisableAccount(model);
            if (!result) return BadRequest();

            return Ok();
        }

        /// <summary>
        /// Enables an account so it can log in again after being disabled.
        /// </summary>
        /// <returns></returns>
        [HttpPost("EnableAccount")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> EnableAccount([FromBody]DisableAccountViewModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The service reverses DisableAccount and reports a bool. As with the other two, no
            // reason is passed back on failure.
            bool result = await _accountService.EnableAccount(model);
            if (!result) return BadRequest();

            return Ok();
        }

        /// <summary>
        /// Returns the roles in portal's asp net role table.
        /// </summary>
        /// <returns>IEnumerable<string></returns>
        [HttpGet("GetStubsRoles")]
        [ProducesResponseType(typeof(IEnumerable<string>), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetStubsRoles()
        {
            // The service's list is returned as is, without filtering by the caller's roles;
            // GetAvailableStubsRoles below is the filtered version.
            var result = await _accountService.GetRolesStubs();
            return Ok(result);
        }

        /// <summary>
        /// Log a user out
        /// </summary>
        /// <returns>Nothing</returns>
        [HttpPost("Logout")]
        [ServiceFilter(typeof(GenericTokenHelper))]
        public async Task<IActionResult> Logout()
        {
            // A null principal or a missing id skips sign-out, and the response is 200 in every
            // case.
            string userId = User?.GetCurrentUserId();
            // SignOutAsync acts on Identity's sign-in cookies; it doesn't itself change JWTs
            // already issued by ProcessLogin.
            if (userId != null) await _signInManager.SignOutAsync();
            return Ok();
        }

        /// <summary>
        /// Returns the claims assigned to a role
        /// </summary>
        /// <returns>IEnumerable<string></returns>
        [Authorize(Policy = "Super Administrator")]
        [HttpGet("GetRoleClaims")]
        [ProducesResponseType(typeof(IEnumerable<string>), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetRoleClaims(string role)
        {
            // The role name is passed on exactly as given in the query string, and whatever the
            // service returns is wrapped in a 200.
            var result = await _accountService.GetRoleClaims(role);

            return Ok(result);
        }



        /// <summary>
        /// Updates a users account
        /// </summary>
        /// <returns>an updated user detail view model</returns>
        [HttpPut("UpdateUserAccount")]
        [ProducesResponseType(typeof(UserDetailViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> UpdateUserAccount(UserDetailViewModel vm)
        {
            // The service returns a wrapper with Code, Message and Model. Only
            // LoggingEvents.GenericOk counts as success, and then only Model is sent back.
            var result = await _accountService.UpdateUser(vm);
            if (result.Code == LoggingEvents.GenericOk) return Ok(result.Model);
            // Without a Message, the 400 carries an empty ModelState and gives the caller no
            // reason. With one, the numeric Code becomes the error key.
            if (result.Message != null)
            {
                ModelState.AddModelError(result.Code.ToString(), result.Message);
            }
            return BadRequest(ModelState);


        }


        /// <summary>
        /// Re-send email to user when an account is unconfirmed
        /// </summary>
        /// <returns></returns>
        [HttpPut("ResendEmailUserAccount")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> ResendEmailUserAccount(string id)
        {
            Guid used;
            // A non-GUID id is rejected before the service runs; the ModelState returned at this
            // point is empty.
            if (!Guid.TryParse(id, out used))
            {
                return BadRequest(ModelState);
            }
            // The user returned here goes straight to SendNewUserConfirmEmail. Only afterwards
            // does an empty Id turn the response into 400, and on success the requested id is
            // echoed back.
            var result = await _accountService.GetUserById<ApplicationUser>(id);
            await _accountService.SendNewUserConfirmEmail(result);
            if (String.IsNullOrEmpty(result.Id)) return BadRequest();
            return Ok(id);


        }


        /// <summary>
        /// Gets all roles that are able to be assigned to a user. If the user has super administrator role they will see that, but no other role will be able to see it. 
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAvailableStubsRoles")]
        [ProducesResponseType(typeof(IEnumerable<string>), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetAvailableStubsRoles()
        {
            // The caller's current roles, taken from its principal, are handed to the service,
            // which decides which roles the caller may assign.
            var currentRoles = User.GetRoles();
            var result = await _accountService.GetAvailableRolesStubs(currentRoles);
            return Ok(result);
        }

        /// <summary>
        /// Deletes Role
        /// </summary>
        /// <returns></returns>
        [Authorize(Policy = "Super Administrator")]
        [HttpPost("DeleteCustomRole")]
        [ProducesResponseType(typeof(GenericErrorHandlerModel<Guid>), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> DeleteCustomRole(Guid id)
        {
            // Guid.Empty is what a missing or unbindable id becomes, so it is rejected before the
            // service runs.
            if (Guid.Empty.Equals(id))
            {
                return BadRequest();
            }

            // The service's wrapper is returned inside a 200 whether the deletion worked or not,
            // so callers must read the wrapper itself.
            var resp = await _accountService.DeleteCustomRole(id);

            return Ok(resp);
        }



        /// <summary>
        /// Gets every claim the portal recognises.
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAllClaims")]
        [ProducesResponseType(typeof(IEnumerable<KeyValuePair<string, string>>), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetAllClaims()
        {
            var res = await _accountService.GetAllClaims();

            // Each claim becomes a Type/Value pair. Because the result is a sequence of pairs and
            // not a dictionary, several claims sharing one Type all survive.
            var kvp = res.Select(c => new KeyValuePair<string, string>(c.Type, c.Value));

            return Ok(kvp);
        }



        /// <summary>
        /// Gets an account by the ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet("GetAccount")]
        [ProducesResponseType(typeof(UserDetailViewModel), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> GetAccount(string id)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            ApplicationUser user = new ApplicationUser();

            try
            {
                // Any exception from the lookup is returned to the caller with its message under
                // the Exception key.
                user = await _userManager.FindByIdAsync(id);
            }
            catch (System.Exception e)
            {
                ModelState.AddModelError("Exception", e.Message);
                return BadRequest(ModelState);
            }

            if (user != null)
            {
                // AutoMapper builds the view model, so only mapped properties reach the response,
                // not the whole ApplicationUser entity.
                UserDetailViewModel userViewModel = _mapper.Map<UserDetailViewModel>(user);

                return Ok(userViewModel);
            }
            else
            {
                ModelState.AddModelError("NoUser", "User with specified ID not found");
                return BadRequest(ModelState);
            }
        }

        /// <summary>
        /// Register a new user to the portal. A success response does not
        /// mean the registration is complete. A confirmation email has been sent
        /// to the new user's email contact.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("NewAccount")]
        [ProducesResponseType(typeof(UserListingViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> NewAccount([FromBody]NewAccountViewModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Checked before the service runs, so a clash gets a message naming the taken user
            // name instead of a generic failure.
            if (_userManager.Users.Any(o => o.UserName == model.UserName))
            {
                ModelState.AddModelError("NewAccount", "User Name '" + model.UserName + "' is already taken.");
                return BadRequest(ModelState);
            }

            // NewUser returns a result with Succeeded and Errors, and each of its errors becomes a
            // NewAccount entry.
            var result = await _accountService.NewUser(model);

            if (!result.Succeeded)
            {
                foreach (var error in result.Errors)
                {
                    ModelState.AddModelError("NewAccount", error.Description);
                }
                return BadRequest(ModelState);
            }

            // A second service call builds the listing wrapper. Its Model.Id is used below to
            // reload the stored user.
            var userModelOK = await _accountService.NewUserList(model);

            if (userModelOK.Code != LoggingEvents.GenericOk)
            {
                ModelState.AddModelError("NewAccount", "Failed to add user");
                return BadRequest(ModelState);
            }

            // Reloading through UserManager gives the persisted ApplicationUser that
            // SendNewUserConfirmEmail receives. A miss aborts before any email is sent.
            var user = await _userManager.FindByIdAsync(userModelOK.Model.Id);

            if (user == null)
            {
                ModelState.AddModelError("NewAccount", "Failed to add user");
                return BadRequest(ModelState);
            }

            // send confirm email
            await _accountService.SendNewUserConfirmEmail(user);

            // The whole wrapper is returned, not just its Model, so callers read the new user's
            // listing from inside it.
            return Ok(userModelOK);
        }

        /// <summary>
        /// Removes the user through UserManager.DeleteAsync, unlike DisableAccount, which goes
        /// through the service. It answers 200 with a plain message, or 400 with Identity's errors
        /// or a not-found entry.
        /// </summary>
        [HttpPost("DeleteAccount")]
        [ProducesResponseType(typeof(UserDetailViewModel), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> DeleteAccount(string id)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            ApplicationUser user = new ApplicationUser();

            try
            {
                user = await _userManager.FindByIdAsync(id);
            }
            catch (System.Exception e)
            {
                ModelState.AddModelError("Exception", e.Message);
                return BadRequest(ModelState);
            }

            if (user != null)
            {
                var result = await _userManager.DeleteAsync(user);
                if (result.Succeeded) return Ok("Deleted User");
                foreach (var error in result.Errors)
                {
                    ModelState.AddModelError("DeleteAccount", error.Description);
                }
                return BadRequest(ModelState);
            }
            else
            {
                ModelState.AddModelError("NoUser", "User with specified ID not found");
                return BadRequest(ModelState);
            }
        }

        #region aste
        #region tagstuff

        /// <summary>
        /// Creates new user tag
        /// </summary>
        /// <param name="model"></param>
        /// <param name="tagShortDesc"></param>
        /// <returns></returns>
        [HttpPost("CreateNewTag")]
        [ServiceFilter(typeof(GenericTokenHelper))]
        [ProducesResponseType(typeof(UserTagCreateViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> CreateNewTag(UserTagModel model, string tagShortDesc)
        {
            // GetUserAsync resolves the ApplicationUser from the caller's principal, and a
            // principal with no matching user gets 400.
            var user = await _userManager.GetUserAsync(User);
            if (user == null) return BadRequest("User not found");

            // The parse result is ignored. If user.Id isn't a GUID, userId stays Guid.Empty and
            // that value is passed on.
            Guid.TryParse(user.Id, out var userId);

            // tagShortDesc comes from the query string alongside the model, and the service's
            // result is returned unchanged in a 200.
            var actionResult = await _accountService.CreateNewTag(model, userId, tagShortDesc);

            return Ok(actionResult);
        }

        /// <summary>
        /// Gets all tags for all users
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAllTags")]
        [ProducesResponseType(typeof(UserTagViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetAllTags()
        {

            // Returns every user's tags with no per-user filter. A null from the service becomes
            // 404, while an empty collection is still 200.
            var result =await _accountService.GetAllTags();
            if (result == null) return NotFound();
            return Ok(result);
        }

        /// <summary>
        /// gets a user's tags
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetTags")]
        [ServiceFilter(typeof(GenericTokenHelper))]
        [ProducesResponseType(typeof(UserTagViewModel), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> GetTags()
        {
            // Same principal-to-user resolution as CreateNewTag, so the tags returned belong only
            // to the caller.
            var user = await _userManager.GetUserAsync(User);
            if (user == null) return BadRequest("User not found");

            Guid.TryParse(user.Id, out var userId);

            var result = await _accountService.GetTags(userId);

            if (result == null) return NotFound();
            return Ok(result);
        }

        /// <summary>
        /// Updates a user tag
        /// </summary>
        /// <param name="model"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost("UpdateTag")]
        [ServiceFilter(typeof(GenericTokenHelper))]
        [ProducesResponseType(typeof(UserTagUpdateViewModel), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> UpdateTag(UserTagModel model,Guid id)
        {

            var user = await _userManager.GetUserAsync(User);
            if (user == null) return BadRequest("User not found");

            Guid.TryParse(user.Id, out var userId);

            // The owner id from the caller's principal and the tag id from the request both go to
            // the service, and its result is returned in a 200.
            var actionResult = await _accountService.UpdateTag(model, userId,id);

            return Ok(actionResult);
        }

        #endregion

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Jti gets a fresh GUID on each call, so two tokens issued for the same user in the same
        /// instant still differ.
        /// </summary>
        private IEnumerable<Claim> GetTokenBaseClaims()
        {
            var result = new List<Claim>
            {
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
            };

            return result;
        }

        /// <summary>
        /// Called only after a successful password check. It gathers the claim sources, sets
        /// lifetime and signing, and hands the token back for ProcessLogin to serialise.
        /// </summary>
        private JwtSecurityToken GetJwtSecurityTokenClient(ApplicationUser user, IList<string> roles,
           IEnumerable<Claim> claims)
        {
            // Both values come from SiteUrl, so the token's issuer and audience are identical.
            var audience = _appSettings.SiteUrl;
            var issuer = _appSettings.SiteUrl;

            // Claims are combined from four sources: a unique token id, name and user id, one role
            // claim per role plus an optional groupId, and the claims the account service supplied
            // for this user.
            var jwtTokenClaims = GetTokenBaseClaims()
                .Union(GetTokenUserClaims(user))
                .Union(GetTokenUserRoles(roles))
                .Union(claims);

            // With no not-before time, the token is valid at once; it expires 120 minutes after
            // issue, measured in UTC.
            var notBefore = (DateTime?)null;
            var expires = DateTime.UtcNow.AddMinutes(120);
            // Uses symmetric HMAC-SHA256 over the UTF-8 bytes of SigningKey, so whatever validates
            // these tokens needs the same key.
            var signingCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_appSettings.SigningKey)), "HS256");

            var result = new JwtSecurityToken(audience, issuer, jwtTokenClaims, notBefore, expires, signingCredentials);

            return result;
        }

        private IEnumerable<Claim> GetTokenUserClaims(ApplicationUser user)
        {
            // NameIdentifier carries user.Id, which lets UserManager.GetUserAsync map a token's
            // principal back to this user in the tag actions.
            var result = new List<Claim>
            {
                new Claim(ClaimTypes.Name, user.UserName),
                new Claim(ClaimTypes.NameIdentifier, user.Id)
            };

            return result;
        }

        private IEnumerable<Claim> GetTokenUserRoles(IList<string> roles)
        {
            var result = new List<Claim>();

            foreach (var role in roles)
            {
                result.Add(new Claim(ClaimTypes.Role, role));
            }

            // Admin wins over PortalUser. Roles [PortalUser, Admin] give two role claims and
            // groupId "0"; [PortalUser] alone gives "1"; any other set gets no groupId claim.
            if (roles.Contains("Admin")) result.Add(new Claim("groupId", "0"));
            else if (roles.Contains("PortalUser")) result.Add(new Claim("groupId", "1"));
            return result;
        }

        /// <summary>
        /// Shared by all login routes. A non-null emailModel selects the email path; otherwise
        /// usernameModel is used. Checks run in a fixed order: validation, lookup, password with
        /// lockout, not-allowed, inactive, IP white-list, and only then the token.
        /// </summary>
        private async Task<IActionResult> ProcessLogin(LoginViewModel emailModel = null, LoginUsernameViewModel usernameModel = null, Guid? clientId = null)
        {
            var useEmailModel = emailModel != null;

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            ApplicationUser user;
            if (useEmailModel)
            {
                try
                {
                    // Trimmed before lookup, and any exception is reported as several accounts
                    // sharing this email.
                    user = await _userManager.FindByEmailAsync(emailModel.Email.Trim());
                }
                catch (Exception e)
                {
                    ModelState.AddModelError("DuplicateEmail", "More than one account exists for this email.");
                    return BadRequest(ModelState);
                }
            }
            else
            {
                // The username lookup doesn't trim, so stray whitespace makes the login fail as
                // unknown credentials.
                user = await _userManager.FindByNameAsync(usernameModel.Username);
            }

            // The submitted identifier, used only in the log and error messages below.
            var creds = useEmailModel ? emailModel.Email : usernameModel.Username;

            if (user == null)
            {
                string error = "User login failed. Incorrect credentials provided. ";
                ModelState.AddModelError("Incorrect credentials", error + creds);
                return BadRequest(ModelState);
            }

            // check the user's password
            var password = useEmailModel ? emailModel.Password : usernameModel.Password;

            // The third argument turns on lockout counting, so every wrong password here counts
            // toward Identity's lockout. No sign-in cookie is issued; only the result is used.
            var result = await _signInManager.CheckPasswordSignInAsync(user, password, true);

            // Checked before Succeeded. A locked account gets this response even when the right
            // password is supplied.
            if (result.IsLockedOut)
            {
                string error = $"Incorrect password entered too many times. Account is temporarily locked out, please try again later. ";
                _logger.LogInformation(error);
                ModelState.AddModelError($"Account locked out", error);
                return BadRequest(ModelState);
            }

            // IsNotAllowed is set by Identity's sign-in requirements, such as a required confirmed
            // email, before the password is compared.
            if (result.IsNotAllowed)
            {
                string error = $"User login failed for {creds}. Login is only permitted for a confirmed accounts.";
                _logger.LogInformation(error);
                ModelState.AddModelError($"Login not permitted", error);
                return BadRequest(ModelState);
            }

            if (result.Succeeded)
            {
                // Deleted is checked only after the password succeeds, so wrong passwords on an
                // inactive account still get the generic failure at the end.
                if (user.Deleted)
                {
                    string error = $"User login failed. Account is inactive. ";
                    ModelState.AddModelError($"Inactive Account", error);
                    return BadRequest(ModelState);
                }

                var roles = await _userManager.GetRolesAsync(user);

                // The service decides whether the white-list applies at all; when it is off, no
                // address is checked for any role.
                if (_accountService.UseRestrictIpAddressFeature())
                {
                    // verify that the role this user has includes the ip white-list role
                    if (!IsRoleStrictIpValid(roles))
                    {
                        string error = $"User login failed for {creds}. Login is not permitted for your IP: {HttpContext.Connection.RemoteIpAddress}";
                        _logger.LogInformation(error);
                        ModelState.AddModelError($"Login not permitted", error);
                        return BadRequest(ModelState);
                    }
                }

                // Extra claims for this user come from the service and are merged into the token
                // alongside the role claims.
                var claims = await _accountService.GetClaimsForUser(user);

                var token = GetJwtSecurityTokenClient(user, roles, claims);

                // The body is an anonymous object with a single token field holding the compact
                // serialised JWT.
                return Ok(new
                {
                    token = new JwtSecurityTokenHandler().WriteToken(token)
                });

            }
            // Reached when the password is wrong without triggering lockout or not-allowed. The
            // response omits creds, while the log message has them appended directly after the
            // text.
            string errorall = "Incorrect credentials entered.";
            _logger.LogInformation(errorall + creds);
            ModelState.AddModelError("Incorrect credentials", errorall);
            return BadRequest(ModelState);
        }



        /// <summary>
        /// Verify that the current role(s) that this user has includes the ip white-list role. Only applies to 'Admin'
        /// </summary>
        /// <param name="roles">The role(s) the current user has</param>
        /// <returns></returns>
        private bool IsRoleStrictIpValid(IList<string> roles)
        {
            // Only Admin logins are restricted; every other role set passes without an address
            // check.
            if (!roles.Contains("Admin")) return true;

            var restrictedIpAddresses = _accountService.GetRestrictedIpAddresses();
            // The setting is a semicolon-separated list with empty entries dropped, so "a;;b;"
            // yields two addresses.
            string[] lines = restrictedIpAddresses.Split(";", StringSplitOptions.RemoveEmptyEntries);
            string myIp = HttpContext.Connection.RemoteIpAddress.ToString();
            // An empty list blocks every Admin login instead of allowing all addresses.
            if (!lines.Any()) return false;
            // Compares the remote address's text form against each entry as an exact string, so
            // ranges or masks are never matched.
            bool result = lines.Any(ip => myIp.Equals(ip));

            return result;
        }


        #endregion
    }
}
