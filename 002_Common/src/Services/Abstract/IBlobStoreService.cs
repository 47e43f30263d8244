/*
 * Declares blob storage calls that create, locate, update and delete files from form files, byte
 * arrays or URLs, wrapping each result in GenericErrorHandlerModel. Seven of the nine calls are
 * asynchronous, and seven name their target with an integer upload type.
 */
using Common.Enums;
using Common.Models;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;

namespace Common.Services.Abstract
{
    public interface IBlobStoreService
    {
        Task<GenericErrorHandlerModel<string>> Create(IFormFile file, int uploadType);
        Task<GenericErrorHandlerModel<string>> CreateFile(byte[] bytes, string fileName, int uploadType);
        Task<GenericErrorHandlerModel<T>> CreateFromFilePath<T>(byte[] imageByteArr, string fileName, int uploadType);
        /// <summary>
        /// This is the only call that names its container with the BlobContainerNames enum instead
        /// of an integer, and it runs synchronously.
        /// </summary>
        GenericErrorHandlerModel<string> CreateFromUrl(string fileName, string url, BlobContainerNames blobContainerType);
        GenericErrorHandlerModel<string> GetBlobUri(string fileName, int uploadType);
        Task<GenericErrorHandlerModel<string>> Update(IFormFile newFile, string currentBlobUri, int uploadType);
        Task<GenericErrorHandlerModel<string>> UpdateFile(byte[] bytes, string fileName, string currentBlobUri, int uploadType);
        Task<GenericErrorHandlerModel<bool>> DeleteIfExists(string blobUri);
        Task<GenericErrorHandlerModel<bool>> DeleteBlobFile(string blobUri, int uploadType);
    }
}
