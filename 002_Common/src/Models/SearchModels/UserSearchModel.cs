/*
 * User search inputs adding a role name and an active-only flag to the inherited paging fields.
 */
namespace Common.Models.SearchModels
{
    public class UserSearchModel : SearchBaseModel
    {
        public string RoleName { get; set; }

        public bool ActiveOnly { get; set; }
    }
}
