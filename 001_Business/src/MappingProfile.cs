using AutoMapper;
using Business.ViewModels;
using Business.ViewModels.IdentityViewModels;
using Data.Models;
using Data.Models.Entity;
using System;
using System.Linq;

namespace Business
{
    /// <summary>
    /// AutoMapper maps of this project. A list of ids is kept on ApplicationUser as one
    /// comma-separated string ("1,2,3") and read back as an int array.
    /// </summary>
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<int[], string>().ConvertUsing(ids => ids == null ? null : string.Join(",", ids));
            CreateMap<string, int[]>().ConvertUsing(text => string.IsNullOrEmpty(text)
                ? Array.Empty<int>()
                : text.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray());

            CreateMap<UserCreateViewModel, ApplicationUser>()
                .ForMember(d => d.Email, o => o.MapFrom(s => s.Email))
                .ForMember(d => d.UserName, o => o.MapFrom(s => s.UserName ?? s.Email))
                .ForMember(d => d.Id, o => o.Ignore())
                .ForMember(d => d.NormalizedEmail, o => o.Ignore())
                .ForMember(d => d.NormalizedUserName, o => o.Ignore())
                .ForMember(d => d.EmailConfirmed, o => o.Ignore())
                .ForMember(d => d.PasswordHash, o => o.Ignore())
                .ForMember(d => d.SecurityStamp, o => o.Ignore())
                .ForMember(d => d.ConcurrencyStamp, o => o.Ignore())
                .ForMember(d => d.PhoneNumberConfirmed, o => o.Ignore())
                .ForMember(d => d.TwoFactorEnabled, o => o.Ignore())
                .ForMember(d => d.LockoutEnd, o => o.Ignore())
                .ForMember(d => d.LockoutEnabled, o => o.Ignore())
                .ForMember(d => d.AccessFailedCount, o => o.Ignore())
                .ForMember(d => d.UserToken, o => o.Ignore());

            CreateMap<ApplicationUser, UserDetailViewModel>();
            CreateMap<ApplicationUser, UserListingViewModel>();

            CreateMap<TagModel, Tag>().ForMember(d => d.Id, o => o.Ignore());
            CreateMap<Tag, TagViewModel>();
            CreateMap<VALSANOInsight, VALSANOInsightViewModel>()
                .ForMember(d => d.Tags, o => o.MapFrom(s => s.Tags.Select(t => t.Tag)));
        }
    }
}
