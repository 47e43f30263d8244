/*
 * Action filter attribute with no members of its own; every filter hook keeps
 * ActionFilterAttribute's default behaviour.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace Business.Helpers
{
    public class GenericTokenHelper : ActionFilterAttribute
    {
        
    }
}
