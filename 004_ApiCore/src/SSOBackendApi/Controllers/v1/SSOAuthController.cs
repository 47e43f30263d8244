/*
 * Exposes login, logout and token-check endpoints under api/SSOAuth with the SiteCors policy.
 * Login checks the posted credentials and asks the token service for a JWT built from the Jwt:Key
 * and Jwt:Issuer configuration values. It then saves that token against the returned user id in
 * the UserToken table and in the session under TokenId. Logout and CheckToken pass the posted
 * TokenViewModel straight to the token service. Each endpoint maps a service Status of 200 to Ok
 * and anything else to BadRequest, returning the whole result model either way.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using model = Business.ViewModels;
using Business.Services.Abstract;
using Data.Models.Domain;
using Common.Models;
using Microsoft.Extensions.Options;
using Common;
using Business.ViewModels;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration.UserSecrets;
using Newtonsoft.Json;
using Swashbuckle.AspNetCore.Swagger;

namespace SSOBackendApi.Controllers.v1
{
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("SiteCors")]
    [Produces("application/json")]
    public class SSOAuthController : ControllerBase
    {
        private readonly IConfiguration _config;
        private readonly ITokenService _tokenService;
        private readonly VALSANOContext _context;
        private readonly UserManager<Data.Models.ApplicationUser> _userManager;
        private readonly AppSettings _appSettings;
       

        public SSOAuthController(IConfiguration config, ITokenService tokenService, VALSANOContext context, UserManager<Data.Models.ApplicationUser> userManager
           , IOptions<AppSettings> appSettings)
        {
            _config = config;
            _tokenService = tokenService;
            _context = context;
            _userManager = userManager;
            _appSettings = appSettings.Value;
        }

        [Route("login")]
        [AcceptVerbs("POST")] 
        public async Task<IActionResult> login([FromBody] model.UserTokenModel user)
        {
         // An empty or missing email or password returns a plain 400 before the token service is
         // called.
         if (string.IsNullOrEmpty(user.Email) || string.IsNullOrEmpty(user.Password)) {

                return BadRequest("Error");

            }

            GenericErrorHandlerModel<string> result = await _tokenService.BuildToken(_config["Jwt:Key"], _config["Jwt:Issuer"], user);
            // A non-empty Data holds the new token, and Message then carries the user id used as
            // the UserToken key; the token is stored and put in session before Status is checked.
            if (!string.IsNullOrEmpty(result.Data))
            {
                // Only the first matching row is updated, and its IsActive flag is left unchanged.
                var existsusertoken = _context.UserToken.Where(u => u.UserId == result.Message).FirstOrDefault();
                UserToken usertoken = new UserToken();
                if (existsusertoken != null)
                {
                    existsusertoken.JwtToken = result.Data;
                    _context.SaveChanges();
                    HttpContext.Session.SetString("TokenId", existsusertoken.JwtToken);
                }
                else
                {
                    usertoken.UserId = result.Message;
                    usertoken.JwtToken = result.Data;
                    // New rows start active.
                    usertoken.IsActive = true;

                    _context.UserToken.Add(usertoken);
                    _context.SaveChanges();
                    HttpContext.Session.SetString("TokenId", usertoken.JwtToken);
                }
                if (result.Status == 200)
                    return Ok(result);
                else
                    return BadRequest(result);
            }
            else
                return BadRequest(result);
        }

        /// <summary>
        /// ProducesResponseType(400) only documents the failure response for API descriptions such
        /// as Swagger and does not change behavior.
        /// </summary>
        [HttpPost("logout")]
        [ProducesResponseType(400)]
        public async Task<IActionResult> logout([FromBody] TokenViewModel model)
        {
            // No validation happens here; the service alone decides the status.
            GenericErrorHandlerModel<string> result = await _tokenService.LogoutToken(model);
            if (result.Status == 200)
                return Ok(result);
            else
                return BadRequest(result);
        }

        [HttpPost("CheckToken")]
        [ProducesResponseType(400)]        
        public async Task<IActionResult> CheckToken([FromBody]TokenViewModel model)
        {
            GenericErrorHandlerModel<string> result = await _tokenService.CheckToken(model);
            if (result.Status == 200)
                return Ok(result);
            else
                return BadRequest(result);
        }
    }
}
