/*
 * Sets up the AutoMapper maps between entities, view models and sign-up models. It also sets up
 * two global converters between int arrays and strings. Sign-up models share an IdentityUser base
 * map, so identity-managed fields stay under UserManager's control. The update path depends on
 * null source values being skipped.
 */
using AutoMapper;
using Business.ViewModels;
using Business.ViewModels.EventViewModels;
using Business.ViewModels.IdentityViewModels;
using Business.ViewModels.RegistrationViewModels;
using Data.Models;
using Data.Models.Entity;
using Microsoft.AspNetCore.Identity;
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
            // A null array maps to a null string, not an empty one. For example, [4,7] becomes
            // "4,7".
            CreateMap<int[], string>().ConvertUsing(ids => ids == null ? null : string.Join(",", ids));
            // Every string to int[] mapping in the profile goes through ToIds, so it never yields
            // null.
            CreateMap<string, int[]>().ConvertUsing(text => ToIds(text));

            // Sign-up models derive from IdentityUser; their identity fields are never copied.
            CreateMap<IdentityUser, ApplicationUser>()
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
            // The Condition applies to every member, so a null source value leaves the destination
            // value unchanged. AccountService.UpdateUser relies on this when it maps onto an
            // existing user. The UserName falls back from the model's UserName, to the user name
            // already stored, to the Email.
            CreateMap<UserCreateViewModel, ApplicationUser>()
                .IncludeBase<IdentityUser, ApplicationUser>()
                .ForMember(d => d.Email, o => o.MapFrom(s => s.Email))
                .ForMember(d => d.UserName, o => o.MapFrom((s, d) => s.UserName ?? d.UserName ?? s.Email))
                .ForAllMembers(o => o.Condition((source, destination, member) => member != null));
            // Registration has no existing destination to keep, so the UserName is the model's
            // UserName or, failing that, its Email.
            CreateMap<RegistrationCreateViewModel, ApplicationUser>()
                .IncludeBase<IdentityUser, ApplicationUser>()
                .ForMember(d => d.UserName, o => o.MapFrom(s => s.UserName ?? s.Email));

            CreateMap<ApplicationUser, UserDetailViewModel>();
            CreateMap<ApplicationUser, UserListingViewModel>();
            CreateMap<ApplicationUser, UserViewModel>();
            CreateMap<ApplicationUser, UserModel>();

            // The Id is ignored so an incoming model never sets the key of a Tag.
            CreateMap<TagModel, Tag>().ForMember(d => d.Id, o => o.Ignore());
            CreateMap<Tag, TagViewModel>();
            // Tags are reached through their join entities, and each join row is flattened to its
            // Tag before that Tag is mapped to a TagViewModel.
            CreateMap<VALSANOInsight, VALSANOInsightViewModel>()
                .ForMember(d => d.Tags, o => o.MapFrom(s => s.Tags.Select(t => t.Tag)));

            CreateMap<Sector, SectorModel>();
            CreateMap<Reason, ReasonModel>();
            CreateMap<Currency, CurrencyViewModel>();
            CreateMap<CurrencyCreateViewModel, Currency>();
            CreateMap<EventCreateViewModel, Event>();
            CreateMap<Event, EventViewModel>();
        }

        private static int[] ToIds(string text)
        {
            // Entries are trimmed, and those that do not parse as int are dropped. For example,
            // "1, x ,3" gives [1,3]. Both null and "" give an empty array.
            return (text ?? string.Empty).Split(',', StringSplitOptions.TrimEntries)
                .Where(id => int.TryParse(id, out _)).Select(int.Parse).ToArray();
        }
    }
}
