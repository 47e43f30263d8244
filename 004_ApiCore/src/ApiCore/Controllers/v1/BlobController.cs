/*
 * Exposes blob storage over HTTP by passing each request to the injected IBlobStoreService. One
 * endpoint resolves a URI for a file name and upload type. Another copies a blob, read from a URL
 * carrying the configured SAS token, into the RssFeeds container. AppSettings is read once, when
 * the controller is built.
 */
using Common;
using Common.Services.Abstract;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using System;

namespace ApiCore.Controllers.v1
{
    [ApiController]
    [EnableCors("SiteCors")]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class BlobController : ControllerBase
    {
        private readonly IBlobStoreService _blobStoreService;
        private readonly AppSettings _appSettings;

        public BlobController(IBlobStoreService blobStoreService, IOptions<AppSettings> appSettings)
        {
            _blobStoreService = blobStoreService;
            // Only the bound settings object is kept; Test reads AzureSASToken from it.
            _appSettings = appSettings.Value;
        }

        [HttpGet("GetBlobUriFromFilename")]
        [ProducesResponseType(typeof(Common.Models.GenericErrorHandlerModel<string>), 200)]
        public IActionResult GetBlobUriFromFilename(string fileName, int uploadType)
        {
            // Only the Data member of the service result goes into the 200 body, so other fields
            // the wrapper carries are not sent.
            var response = _blobStoreService.GetBlobUri(fileName, uploadType);
            try 
            {
                return Ok(response.Data);
            }
            catch (Exception ex) {
                return BadRequest(ex.Message);
            }
        }

        [HttpGet("Test")]
        [Authorize]
        public IActionResult Test()
        {
            string filename = "logo.svg";
            // The SAS token from settings is added as the query string so the storage service lets
            // the source blob be read for the copy.
            string url = "https://samplestorage.blob.example/rss-feeds/logo.svg?" + _appSettings.AzureSASToken;
            // The target container is fixed to RssFeeds, and the stored name is the same as the
            // source file name.
            _blobStoreService.CreateFromUrl(filename, url, Common.Enums.BlobContainerNames.RssFeeds);
            return Ok();
        }

        [HttpPost("UploadBlobFile")]
        [AllowAnonymous]
        public string UploadBlobFile()
        {
            return "success";
        }




    }
}
