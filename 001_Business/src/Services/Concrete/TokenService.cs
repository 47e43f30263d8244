/*
 * Issues signed JWT bearer tokens after checking a user's email and password with ASP.NET Core
 * Identity, registers new users and then signs them in, and checks or revokes tokens stored in the
 * UserToken table. Results come back in GenericErrorHandlerModel with an HTTP-style Status, and on
 * success Message carries the user's id rather than text. The caller passes the signing key and
 * issuer on every call, and RegisteredUser reuses BuildToken.
 */
using AutoMapper;
using Business.Services.Abstract;
using Business.ViewModels;
using Common.Models;
using Data.Models;
using Data.Models.Domain;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class TokenService : ITokenService
    {
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly VALSANOContext _context;
        private readonly IMapper _mapper;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public TokenService(UserManager<ApplicationUser> userManager, VALSANOContext context, IMapper mapper, IHttpContextAccessor httpContextAccessor)
        {
            _userManager = userManager;
            _context = context;
            _mapper = mapper;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<string>> BuildToken(string key, string issuer, UserTokenModel user)
        {
            var appUser = await _userManager.FindByEmailAsync(user.Email);
            // An unknown email and a wrong password give the same 401 and message, so the response
            // does not tell which one failed.
            if (appUser == null || !await _userManager.CheckPasswordAsync(appUser, user.Password))
            {
                return new GenericErrorHandlerModel<string>(null) { Status = 401, Message = "Invalid email or password.", error = true };
            }

            // Sub holds the email, Jti is a fresh GUID so every token differs, and NameIdentifier
            // holds the Identity user id.
            var claims = new[]
            {
                new Claim(JwtRegisteredClaimNames.Sub, appUser.Email),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                new Claim(ClaimTypes.NameIdentifier, appUser.Id)
            };
            // The UTF-8 bytes of the key sign with HMAC-SHA256; Program validates with the same
            // bytes of SigningKey.
            var credentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256);
            // The issuer doubles as the audience; the token expires 120 minutes after issue, in
            // UTC.
            var token = new JwtSecurityToken(issuer, issuer, claims, expires: DateTime.UtcNow.AddMinutes(120), signingCredentials: credentials);

            return new GenericErrorHandlerModel<string>(new JwtSecurityTokenHandler().WriteToken(token))
            {
                Status = 200,
                Message = appUser.Id,
                success = true
            };
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<TokenViewModel>> RegisteredUser(string key, string issuer, UserCreateViewModel model)
        {
            var user = _mapper.Map<ApplicationUser>(model);
            // On failure every Identity error description is joined with spaces into one 400
            // message, and no token is built.
            var created = await _userManager.CreateAsync(user, model.Password);
            if (!created.Succeeded)
            {
                return new GenericErrorHandlerModel<TokenViewModel>(null)
                {
                    Status = 400,
                    Message = string.Join(" ", created.Errors.Select(e => e.Description)),
                    error = true
                };
            }

            // Signs the new user in with the same email and password; Status and success come from
            // BuildToken, while Message always holds the created user's id.
            var token = await BuildToken(key, issuer, new UserTokenModel { Email = model.Email, Password = model.Password });
            return new GenericErrorHandlerModel<TokenViewModel>(new TokenViewModel { Token = token.Data })
            {
                Status = token.Status,
                Message = user.Id,
                success = token.success
            };
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<string>> LogoutToken(TokenViewModel model)
        {
            var stored = _context.UserToken.Where(t => t.JwtToken == model.Token).ToList();
            // A null or empty token and a token with no stored rows both give 404; otherwise every
            // matching row is removed and the session's TokenId entry is cleared.
            if (string.IsNullOrEmpty(model.Token) || !stored.Any())
            {
                return new GenericErrorHandlerModel<string>(model.Token) { Status = 404, Message = "Token not found.", error = true };
            }

            _context.UserToken.RemoveRange(stored);
            await _context.SaveChangesAsync();
            _httpContextAccessor.HttpContext?.Session.Remove("TokenId");
            return new GenericErrorHandlerModel<string>(model.Token) { Status = 200, Message = "Logged out.", success = true };
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<string>> CheckToken(TokenViewModel model)
        {
            // A token is active only if it is non-empty and at least one stored row for it has
            // IsActive set.
            var active = !string.IsNullOrEmpty(model.Token) && _context.UserToken.Any(t => t.JwtToken == model.Token && t.IsActive);
            return new GenericErrorHandlerModel<string>(model.Token)
            {
                Status = active ? 200 : 401,
                Message = active ? "Token is active." : "Token is not active.",
                success = active,
                error = !active
            };
        }
    }
}
