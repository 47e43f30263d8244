/*
 * Serves GET api/values: it writes one information log entry and returns a fixed two-item string
 * array, while the logger and email service come in through constructor injection.
 */
using Business.Services.Abstract;
using Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace ApiCore.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ValuesController : ControllerBase
    {
        private readonly ILogger<ValuesController> _logger;
        private readonly IEmailService _emailService;

        public ValuesController(ILogger<ValuesController> logger, 
            IEmailService emailService)
        {
            _logger = logger;
            _emailService = emailService;
        }

        // GET api/values
        [HttpGet]
        public ActionResult<IEnumerable<string>> Get()
        {
            // The event id tags this entry so it can be filtered in the logs.
            _logger.LogInformation(LoggingEvents.GetItem, "Getting values");
            // The array converts implicitly to ActionResult, so the client gets a 200 response
            // with both strings serialized.
            return new string[] { "value1", "value2" };
        }
    }
}
