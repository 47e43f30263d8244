using Microsoft.AspNetCore.Mvc.Filters;

namespace Common.Helpers
{
    /// <summary>
    /// Action filter with no overrides, so it adds no behaviour.
    /// </summary>
    public class GenericTokenHelper1 : ActionFilterAttribute
    {
        
    }
}
