using Business.ViewModels;
using Common.Enums;
using Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    /// <summary>
    /// Insights: articles and uploaded files, their tags, and searches over them.
    /// </summary>
    public interface IOCOInsightsService
    {
        /// <summary>
        /// A file-upload insight keeps model.File in the blob store and stores its URI.
        /// </summary>
        Task<GenericErrorHandlerModel<VALSANOInsightViewModel>> CreateNewInsight(VALSANOInsightCreateViewModel model, Guid userId, VALSANOInsightTypes insightType);

        /// <summary>
        /// Updates the insight with model.Id; null when there is none.
        /// </summary>
        Task<VALSANOInsightViewModel> UpdateInsight(VALSANOInsightUpdateViewModel model, Guid userId);

        /// <summary>
        /// Deletes the insight and its stored file; returns 1 on success, another code otherwise.
        /// </summary>
        Task<int> DeleteInsight(Guid id);

        Task<VALSANOInsightViewModel> GetInsight(Guid id);
        Task<IEnumerable<VALSANOInsightViewModel>> GetAllInsights();
        Task<IEnumerable<VALSANOInsightViewModel>> GetInsightsByUser(Guid userId);
        Task<IEnumerable<VALSANOInsightViewModel>> GetFeaturedInsights();
        Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTags(Guid tagId);
        Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTagDesc(string tagDesc);
        Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTitle(string wordSearch);
        Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByContent(string wordSearch);
        Task<IEnumerable<VALSANOInsightViewModel>> SearchVALSANOInsightsByTitleContent(VALSANOInsightFilterViewModel model);
    }
}
