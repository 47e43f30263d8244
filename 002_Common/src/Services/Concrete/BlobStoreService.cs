/*
 * Uploads, locates, downloads and deletes files in Azure Blob Storage containers, using the
 * "BlobStoreConnection" connection string. The container name always comes from casting an integer
 * upload type, or a given value, to BlobContainerNames and taking its Description. Some methods
 * use the Azure.Storage.Blobs client and others use the older Microsoft.WindowsAzure.Storage
 * client, but both address the same account. Failures are caught and reported through the Status
 * and Message of a GenericErrorHandlerModel instead of being rethrown. Update and UpdateFile chain
 * a delete and then a create, and the generated names keep only the uploaded file's extension.
 */
#pragma warning disable SA1625 // Element documentation should not be copied and pasted
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using Common.Enums;
using Common.Extensions;
using Common.Models;
using Common.Services.Abstract;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Common.Services.Concrete
{
    /// <inheritdoc/>
    public class BlobStoreService : IBlobStoreService
    {
        /// <summary>
        /// Read on every call to get the connection string, because no storage client is cached
        /// between calls.
        /// </summary>
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Constructs a new instance of <see cref="BlobStoreService"/>
        /// </summary>
        /// <param name="configuration"></param>
        public BlobStoreService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<string>> Create(IFormFile file, int uploadType)
        {
            var result = new GenericErrorHandlerModel<string>(String.Empty);

            try
            {
                // The int is cast straight to the enum with no range check, so the caller must
                // pass a value that BlobContainerNames defines.
                var containerName = (BlobContainerNames)uploadType;
                var container = new BlobContainerClient(_configuration.GetConnectionString("BlobStoreConnection"), containerName.Description());

                // The stored name has the form "yyyy-MM-dd/yyyyMMddTHHmmssfff.ext", so it keeps
                // only the extension of the original file name.
                var fileName = GenerateFileName(file.FileName);
                BlobClient blob = container.GetBlobClient(fileName);
                // UploadAsync(Stream) does not overwrite by default, so an existing blob with the
                // same generated name makes it throw, and the catch below handles it.
                await blob.UploadAsync(file.OpenReadStream());
                // Fetching properties confirms the blob now exists, and any service error here
                // also falls into the catch.
                var properties = await blob.GetPropertiesAsync();
                if (properties != null)
                {
                    result.Status = LoggingEvents.GenericOk;
                    result.Message = "Ok";
                    // On success Data holds the relative blob name, not a full URI as CreateFile
                    // returns.
                    result.Data = fileName;
                }
                else
                {
                    result.Status = LoggingEvents.FileCreateError;
                    result.Message = "FileCreateError";
                }
            }
            catch (Exception exc)
            {
                // Data stays String.Empty on failure, so callers must check Status before using
                // Data.
                result.Status = LoggingEvents.FileCreateUnexpectedError;
                result.Message = exc.Message;
            }
            return result;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<string>> CreateFile(byte[] ImageByte, string fileName, int uploadType)
        {
            var result = new GenericErrorHandlerModel<string>(String.Empty);

            try
            {
                var containerName = (BlobContainerNames)uploadType;
                var container = new BlobContainerClient(_configuration.GetConnectionString("BlobStoreConnection"), containerName.Description());

                // The legacy SDK account is parsed from the same connection string because the
                // container-creation and permission calls below use that client.
                var storageAccount = Microsoft.WindowsAzure.Storage.CloudStorageAccount.Parse(_configuration.GetConnectionString("BlobStoreConnection"));
                var blobClient = storageAccount.CreateCloudBlobClient();
                var blobContainer = blobClient.GetContainerReference(containerName.Description());

                var genFileName = GenerateFileName(fileName);
                // CreateIfNotExistsAsync returns true only when it has just created the container,
                // so public blob-level read access is set only on new containers and existing ones
                // keep their permissions.
                if (await blobContainer.CreateIfNotExistsAsync())
                {
                    await blobContainer.SetPermissionsAsync(new Microsoft.WindowsAzure.Storage.Blob.BlobContainerPermissions { PublicAccess = Microsoft.WindowsAzure.Storage.Blob.BlobContainerPublicAccessType.Blob });
                }

                // A null array reports FileCreateError, although the container may already have
                // been created above.
                if (ImageByte != null)
                {
                    Microsoft.WindowsAzure.Storage.Blob.CloudBlockBlob blockBlob = blobContainer.GetBlockBlobReference(genFileName);
                    await blockBlob.UploadFromByteArrayAsync(ImageByte, 0, ImageByte.Length);
                    result.Status = LoggingEvents.GenericOk;
                    result.Message = "Ok";
                    result.Data = blockBlob.Uri.AbsoluteUri;
                }
                else
                {
                    result.Status = LoggingEvents.FileCreateError;
                    result.Message = "FileCreateError";
                }
            }
            catch (Exception exc)
            {
                result.Status = LoggingEvents.FileCreateUnexpectedError;
                result.Message = exc.Message;
            }
            return result;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<T>> CreateFromFilePath<T>(byte[] imageByteArr, string fileName, int uploadType)
        {
            var created = await CreateFile(imageByteArr, fileName, uploadType);
            // Convert.ChangeType turns the string in Data into T, so T must accept a string, such
            // as string itself. Any other T throws here, outside CreateFile's catch.
            return new GenericErrorHandlerModel<T>((T)Convert.ChangeType(created.Data, typeof(T))) { Status = created.Status, Message = created.Message };
        }

        public GenericErrorHandlerModel<string> CreateFromUrl(string fileName, string url, BlobContainerNames blobContainerType)
        {
            var result = new GenericErrorHandlerModel<string>(String.Empty);

            try
            {
                // The XML is loaded from the URL and re-serialized with XDocument.ToString(), so
                // the stored text is formatted and has no XML declaration.
                var doc = XDocument.Load(url);

                var container = new BlobContainerClient(_configuration.GetConnectionString("BlobStoreConnection"), blobContainerType.Description());
                // The given fileName is used unchanged, without GenerateFileName, and the upload
                // overwrites any existing blob with that name.
                var blobClient = container.GetBlobClient(fileName);

                using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(doc.ToString())))
                {
                    blobClient.Upload(stream, overwrite: true);
                }
            }
            catch (Exception exc)
            {
                result.Status = LoggingEvents.FileCreateError;
                // The outer message and the innermost exception's message are joined on separate
                // lines. The result is only changed on failure.
                result.Message = exc.Message + Environment.NewLine + exc.GetBaseException().Message;
            }
            return result;
        }

        /// <inheritdoc/>
        public GenericErrorHandlerModel<string> GetBlobUri(string fileName, int uploadType)
        {
            var result = new GenericErrorHandlerModel<string>(String.Empty);

            try
            {
                var containerName = ((BlobContainerNames)uploadType).Description();
                // Building the URI needs no service call, so it is returned whether or not the
                // blob exists.
                var container = new BlobContainerClient(_configuration.GetConnectionString("BlobStoreConnection"), containerName);
                var blobClient = container.GetBlobClient(fileName);
                var uri = blobClient.Uri.AbsoluteUri;
                result.Status = LoggingEvents.GenericOk;
                result.Data = uri;
            }
            catch (Exception exc)
            {
                result.Status = 1000;
                result.Message = exc.Message;
            }

            return result;
        }

        /// <inheritdoc/>
        public async Task<byte[]> GetBlob(string uri)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // No credential is supplied, so the download succeeds only if the URI itself
                    // grants read access.
                    var blob = new BlobClient(new Uri(uri));
                    blob.Download().Value.Content.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
                // Every failure is reported as null, so callers must test for null.
                return null; // Err: file cant find or there is not file.
            }
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<string>> Update(IFormFile newFile, string blobUri, int uploadType)
        {
            var result = new GenericErrorHandlerModel<string>(String.Empty);

            try
            {
                // DeleteIfExists reports errors in its result instead of throwing, and that result
                // is ignored here, so the create runs even if the delete failed. An empty blobUri
                // skips the delete, which makes this a plain create.
                await DeleteIfExists(blobUri);
                return await Create(newFile, uploadType);
            }
            catch (Exception exc)
            {
                result.Status = 1000;
                result.Message = exc.Message;
            }

            return result;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<string>> UpdateFile(byte[] imageByte, string fileName, string blobUri, int uploadType)
        {
            var result = new GenericErrorHandlerModel<string>(String.Empty);

            try
            {
                // The delete result is ignored in the same way, and CreateFile's result is
                // returned as is.
                await DeleteBlobFile(blobUri, uploadType);
                return await CreateFile(imageByte, fileName, uploadType);
            }
            catch (Exception exc)
            {
                result.Status = 1000;
                result.Message = exc.Message;
            }

            return result;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<bool>> DeleteIfExists(string blobUri)
        {
            var result = new GenericErrorHandlerModel<bool>(true);

            // A null or empty URI counts as a successful delete.
            if (string.IsNullOrEmpty(blobUri))
            {
                result.Data = true;
                result.Status = LoggingEvents.GenericOk;
            }
            else
            {
                try
                {
                    var blob = new BlobClient(new Uri(blobUri));
                    // Snapshots are deleted with the blob, and a missing blob is not treated as an
                    // error.
                    await blob.DeleteIfExistsAsync(DeleteSnapshotsOption.IncludeSnapshots);
                }
                catch (Exception exc)
                {
                    result.Data = false;
                    // Data was just set to false, so this always yields RemoveItemsError.
                    result.Status = result.Data ? LoggingEvents.GenericOk : LoggingEvents.RemoveItemsError;
                    result.Message = exc.Message;
                }
            }

            return result;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<bool>> DeleteBlobFile(string blobUri, int uploadType)
        {
            var result = new GenericErrorHandlerModel<bool>(true);

            if (string.IsNullOrEmpty(blobUri))
            {
                result.Data = true;
                result.Status = LoggingEvents.GenericOk;
            }
            else
            {
                try
                {
                    Uri uri = new Uri(blobUri);
                    // The file name is the last path segment of the URI.
                    string filename = Path.GetFileName(uri.LocalPath);

                    var storageAccount = Microsoft.WindowsAzure.Storage.CloudStorageAccount.Parse(_configuration.GetConnectionString("BlobStoreConnection"));
                    var blobClient = storageAccount.CreateCloudBlobClient();
                    var containerName = (BlobContainerNames)uploadType;
                    var blobContainer = blobClient.GetContainerReference(containerName.Description());

                    // For a path "/container/folder/name.png" the Segments are "/", "container/",
                    // "folder/", "name.png", so this picks "folder/". That matches the single
                    // folder level that GenerateFileName creates.
                    string directoryName = uri.Segments[uri.Segments.Length - 2];
                    var blob = blobContainer.GetDirectoryReference(directoryName).GetBlockBlobReference(filename);

                    // Unlike DeleteIfExists, DeleteAsync throws when the blob is missing, which is
                    // reported as RemoveItemsError.
                    await blob.DeleteAsync();
                }
                catch (Exception exc)
                {
                    result.Data = false;
                    result.Status = result.Data ? LoggingEvents.GenericOk : LoggingEvents.RemoveItemsError;
                    result.Message = exc.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// Generate file name.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string GenerateFileName(string fileName)
        {
            // The extension is the text after the last dot, so "a.b.JPG" gives "JPG", a name with
            // no dot becomes its own extension, and a null name throws.
            string[] ar = fileName.Split('.');
            // The UTC time is read twice, once for the date folder and once for the timestamp, and
            // the "\\T" writes a literal T between the date and the time.
            var output = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd") + "/" + DateTime.Now.ToUniversalTime().ToString("yyyyMMdd\\THHmmssfff") + "." + ar[ar.Length - 1];

            return output;
        }
    }
}
