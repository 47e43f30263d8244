/*
 * Holds a JWT string for one user with an IsActive flag; rows are deleted along with their user.
 */
namespace Data.Models.Domain
{
    public class UserToken
    {
        public int Id { get; set; }

        public string UserId { get; set; }

        public virtual ApplicationUser User { get; set; }

        public string JwtToken { get; set; }

        public bool IsActive { get; set; }
    }
}
