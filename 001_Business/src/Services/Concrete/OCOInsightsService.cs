/*
 * Stores, edits, deletes and searches insights with their tag links, and for file-upload insights
 * keeps the uploaded file in blob storage. Every read goes through Insights(), which loads the tag
 * links and their tags, and Find, which filters, sorts newest first and maps to view models.
 * Create and update re-read through GetInsight, so callers get the same shape as a search.
 * SetFields rebuilds the tag links from the requested ids for both create and update. StoreFile
 * and DeleteFile pick the blob container by content type on the way in and by the URI on the way
 * out.
 */
using AutoMapper;
using Business.Services.Abstract;
using Business.ViewModels;
using Common;
using Common.Enums;
using Common.Extensions;
using Common.Models;
using Common.Services.Abstract;
using Data.Models.Domain;
using Data.Models.Entity;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class OCOInsightsService : IOCOInsightsService
    {
        private readonly VALSANOContext _context;
        private readonly IBlobStoreService _blobStore;
        private readonly IMapper _mapper;

        public OCOInsightsService(VALSANOContext context, IBlobStoreService blobStore, IMapper mapper)
        {
            _context = context;
            _blobStore = blobStore;
            _mapper = mapper;
        }

        /// <inheritdoc/>
        public async Task<GenericErrorHandlerModel<VALSANOInsightViewModel>> CreateNewInsight(VALSANOInsightCreateViewModel model, Guid userId, VALSANOInsightTypes insightType)
        {
            var result = new GenericErrorHandlerModel<VALSANOInsightViewModel>(null);
            var insight = new VALSANOInsight { InsightType = insightType, CreatedBy = userId, CreatedOn = DateTime.UtcNow };
            SetFields(insight, model);

            // Only the FileUpload type stores a file; for other types model.File is ignored and
            // FileUri stays unset.
            if (insightType == VALSANOInsightTypes.FileUpload)
            {
                var stored = await StoreFile(model.File);
                // A failed upload returns before anything is added to the context, so no insight
                // row is saved without its file.
                if (stored.Status != LoggingEvents.GenericOk)
                {
                    result.Status = stored.Status;
                    result.Message = stored.Message;
                    result.error = true;
                    return result;
                }
                insight.FileUri = stored.Data;
            }

            _context.VALSANOInsight.Add(insight);
            await _context.SaveChangesAsync();
            // Re-reads the saved row through Find so the returned view model carries the tag links
            // with their tags loaded.
            result.Data = await GetInsight(insight.Id);
            result.Status = LoggingEvents.GenericOk;
            result.Message = "Ok";
            result.success = true;
            return result;
        }

        /// <inheritdoc/>
        public async Task<VALSANOInsightViewModel> UpdateInsight(VALSANOInsightUpdateViewModel model, Guid userId)
        {
            // Loads through Insights() so the current tag links are tracked and can be removed
            // below; an unknown id gives null.
            var insight = await Insights().FirstOrDefaultAsync(i => i.Id == model.Id);
            if (insight == null) return null;

            // The new file is stored first and the old one deleted only after that succeeds, so a
            // failed upload leaves the insight and its old file as they were and the method
            // returns null. Without a new file the existing FileUri is kept.
            if (model.File != null)
            {
                var stored = await StoreFile(model.File);
                if (stored.Status != LoggingEvents.GenericOk) return null;
                await DeleteFile(insight.FileUri);
                insight.FileUri = stored.Data;
            }

            // Marks the existing link rows for deletion before SetFields swaps in a new list, so
            // after saving the links are exactly the requested ones.
            _context.VALSANOInsightTag.RemoveRange(insight.Tags);
            SetFields(insight, model);
            insight.ModifiedBy = userId;
            insight.ModifiedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return await GetInsight(insight.Id);
        }

        /// <inheritdoc/>
        public async Task<int> DeleteInsight(Guid id)
        {
            var insight = await _context.VALSANOInsight.FindAsync(id);
            if (insight == null) return LoggingEvents.GetItemErrorNotExists;

            await DeleteFile(insight.FileUri);
            _context.VALSANOInsight.Remove(insight);
            await _context.SaveChangesAsync();
            return LoggingEvents.GenericOk;
        }

        /// <inheritdoc/>
        public async Task<VALSANOInsightViewModel> GetInsight(Guid id)
        {
            return (await Find(i => i.Id == id)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> GetAllInsights()
        {
            return await Find(i => true);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> GetInsightsByUser(Guid userId)
        {
            return await Find(i => i.CreatedBy == userId);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> GetFeaturedInsights()
        {
            return await Find(i => i.IsFeatured);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTags(Guid tagId)
        {
            return await Find(i => i.Tags.Any(t => t.TagId == tagId));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTagDesc(string tagDesc)
        {
            // An insight matches if any of its tags contains the text in either description; a
            // null or empty tagDesc gives the pattern "%%", which matches every non-null
            // description.
            return await Find(i => i.Tags.Any(t => EF.Functions.Like(t.Tag.TagShortDesc, $"%{tagDesc}%") || EF.Functions.Like(t.Tag.TagLongDesc, $"%{tagDesc}%")));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTitle(string wordSearch)
        {
            return await Find(i => EF.Functions.Like(i.Title, $"%{wordSearch}%"));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByContent(string wordSearch)
        {
            return await Find(i => EF.Functions.Like(i.Content, $"%{wordSearch}%"));
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTitleContent(VALSANOInsightFilterViewModel model)
        {
            // Both conditions must hold; a null or empty Title or Content becomes "%%" and only
            // requires that field to be non-null, so the filter can search by one field alone.
            return await Find(i => EF.Functions.Like(i.Title, $"%{model.Title}%") && EF.Functions.Like(i.Content, $"%{model.Content}%"));
        }

        private IQueryable<VALSANOInsight> Insights()
        {
            // Eager-loads each insight's tag links and, through them, the tags that the view-model
            // mapping reads.
            return _context.VALSANOInsight.Include(i => i.Tags).ThenInclude(t => t.Tag);
        }

        private async Task<List<VALSANOInsightViewModel>> Find(Expression<Func<VALSANOInsight, bool>> predicate)
        {
            // Filtering, ordering by CreatedOn and loading run in the database; only the resulting
            // list is mapped in memory.
            return _mapper.Map<List<VALSANOInsightViewModel>>(await Insights().Where(predicate).OrderByDescending(i => i.CreatedOn).ToListAsync());
        }

        private void SetFields(VALSANOInsight insight, VALSANOInsightCreateViewModel model)
        {
            insight.Title = model.Title;
            insight.Content = model.Content;
            insight.IsFeatured = model.IsFeatured;
            // Keeps only ids found in the Tag table, so unknown ids are dropped and a repeated id
            // yields one link. This query runs synchronously.
            var tagIds = _context.Tag.Where(t => model.Tags.Contains(t.Id)).Select(t => t.Id).ToList();
            insight.Tags = tagIds.Select(tagId => new VALSANOInsightTag { TagId = tagId }).ToList();
        }

        /// <summary>
        /// An image goes to the insight-images container, any other file to insight-files.
        /// </summary>
        private async Task<GenericErrorHandlerModel<string>> StoreFile(IFormFile file)
        {
            // An absent or empty file gives FileCreateError, which callers treat as failure
            // because it is not GenericOk.
            if (file == null || file.Length == 0)
            {
                return new GenericErrorHandlerModel<string>(null) { Status = LoggingEvents.FileCreateError, Message = "A file is required." };
            }

            using (var stream = new MemoryStream())
            {
                await file.CopyToAsync(stream);
                // A missing content type counts as empty and goes to InsightFiles; for example
                // "image/png" picks InsightImages and "application/pdf" picks InsightFiles.
                var container = (file.ContentType ?? string.Empty).StartsWith("image/") ? BlobContainerNames.InsightImages : BlobContainerNames.InsightFiles;
                return await _blobStore.CreateFile(stream.ToArray(), file.FileName, (int)container);
            }
        }

        private async Task<GenericErrorHandlerModel<bool>> DeleteFile(string fileUri)
        {
            // A URI containing "/" + InsightImages.Description() + "/" is deleted from the images
            // container; anything else, null included, from the files container.
            var container = fileUri != null && fileUri.Contains($"/{BlobContainerNames.InsightImages.Description()}/")
                ? BlobContainerNames.InsightImages : BlobContainerNames.InsightFiles;
            return await _blobStore.DeleteBlobFile(fileUri, (int)container);
        }
    }
}
