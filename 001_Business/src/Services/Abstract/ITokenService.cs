using Common.Models;
using Business.ViewModels;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    /// <summary>
    /// Service for create and manager web tokens.
    /// </summary>
    public interface ITokenService
    {
        /// <summary>
        /// Method to build a web token.
        /// </summary>
        /// <param name="key">The key to construct the token.</param>
        /// <param name="issuer">The token issuer.</param>
        /// <param name="user">The user for login.</param>
        /// <returns>Task with the created token.</returns>
        Task<GenericErrorHandlerModel<string>> BuildToken(string key, string issuer, UserTokenModel user);


        /// <summary>
        /// Method to create a user in the database and return the new token, with it information.
        /// </summary>
        /// <param name="key">The key to construct the token.</param>
        /// <param name="issuer">The token issuer.</param>
        /// <param name="model">Create user model.</param>
        /// <returns>Task with the status of the operation and the token.</returns>
        Task<GenericErrorHandlerModel<TokenViewModel>> RegisteredUser(string key, string issuer, UserCreateViewModel model);
       
       /// <summary>
       /// Method to sing out deleting the token from the RedisTokenDatabase. Remove the user session.
       /// </summary>
       /// <param name="model">The token view model with all informations needed to find the token.</param>
       /// <returns>Task with the status of the operation and the token message result.</returns>
        Task<GenericErrorHandlerModel<string>> LogoutToken(TokenViewModel model);

        /// <summary>
        /// Method to check if the token has exist and if the user is authenticated.
        /// </summary>
        /// <param name="model">The token view model with all informations needed to check.</param>
        /// <returns>Task with the status of the operation and the token message result.</returns>
        Task<GenericErrorHandlerModel<string>> CheckToken(TokenViewModel model);
    }
}
