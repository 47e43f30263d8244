using Business.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Services.Abstract
{
    /// <summary>
    /// Tags that users and insights are labelled with.
    /// </summary>
    public interface ITagService
    {
        Task<TagViewModel> CreateNewTag(TagModel model, Guid userId);

        /// <summary>
        /// Updates the tag with model.Id; null when there is none.
        /// </summary>
        Task<TagViewModel> UpdateTag(TagModel model, Guid userId);

        Task<TagViewModel> GetTag(Guid id);
        Task<IEnumerable<TagViewModel>> GetAllTags();

        /// <summary>
        /// Returns 1 when the tag is deleted, another code otherwise.
        /// </summary>
        Task<int> DeleteTag(Guid id);
    }
}
