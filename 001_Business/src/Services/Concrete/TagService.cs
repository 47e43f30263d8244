/*
 * Creates, updates, reads, lists and deletes tags, mapping between TagModel, the Tag entity and
 * TagViewModel with AutoMapper and stamping who created or changed each row and when, in UTC.
 */
using AutoMapper;
using Business.Services.Abstract;
using Business.ViewModels;
using Common;
using Data.Models.Domain;
using Data.Models.Entity;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Services.Concrete
{
    /// <inheritdoc/>
    public class TagService : ITagService
    {
        private readonly VALSANOContext _context;
        private readonly IMapper _mapper;

        public TagService(VALSANOContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        /// <inheritdoc/>
        public async Task<TagViewModel> CreateNewTag(TagModel model, Guid userId)
        {
            var tag = _mapper.Map<Tag>(model);
            // The id is always assigned here, replacing any id the mapper copied from the model.
            tag.Id = Guid.NewGuid();
            tag.CreatedBy = userId;
            tag.CreatedOn = DateTime.UtcNow;
            _context.Tag.Add(tag);
            await _context.SaveChangesAsync();
            return _mapper.Map<TagViewModel>(tag);
        }

        /// <inheritdoc/>
        public async Task<TagViewModel> UpdateTag(TagModel model, Guid userId)
        {
            // Looks the tag up by the model's id; a missing tag gives null and nothing is saved.
            var tag = await _context.Tag.FindAsync(model.Id);
            if (tag == null) return null;

            // Maps onto the tracked entity in place, so EF Core sees the changed properties on
            // save.
            _mapper.Map(model, tag);
            tag.ModifiedBy = userId;
            tag.ModifiedOn = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return _mapper.Map<TagViewModel>(tag);
        }

        /// <inheritdoc/>
        public async Task<TagViewModel> GetTag(Guid id)
        {
            var tag = await _context.Tag.FindAsync(id);
            return tag == null ? null : _mapper.Map<TagViewModel>(tag);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<TagViewModel>> GetAllTags()
        {
            // Sorted by short description.
            return _mapper.Map<List<TagViewModel>>(await _context.Tag.OrderBy(t => t.TagShortDesc).ToListAsync());
        }

        /// <inheritdoc/>
        public async Task<int> DeleteTag(Guid id)
        {
            var tag = await _context.Tag.FindAsync(id);
            // Returns a LoggingEvents code instead of throwing: GetItemErrorNotExists for an
            // unknown id, GenericOk after the delete.
            if (tag == null) return LoggingEvents.GetItemErrorNotExists;

            _context.Tag.Remove(tag);
            await _context.SaveChangesAsync();
            return LoggingEvents.GenericOk;
        }
    }
}
