/*
 * Starts the API. It binds AppSettings and SmtpConfig and registers the common and business
 * services, EF Core on SQLite, ASP.NET Core Identity, JWT bearer authentication, an admin policy,
 * CORS and sessions. It then creates and seeds the database before serving requests. Seeding runs
 * in its own scope because the context is a scoped service.
 */
using System.Linq;
using System.Text;
using Business;
using Business.Helpers;
using Common;
using Common.SecurityItems;
using Data;
using Data.Models;
using Data.Models.Domain;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
var appSettingsSection = builder.Configuration.GetSection("AppSettings");
// Read once here for the values needed during configuration; services that need settings later get
// them through the AppSettings options registered below.
var appSettings = appSettingsSection.Get<AppSettings>();

services.Configure<AppSettings>(appSettingsSection);
services.Configure<SmtpConfig>(builder.Configuration.GetSection("SmtpConfig"));
CommonServiceBinding.BindServices(services);
BusinessServiceBinding.BindServices(services);

services.AddHttpContextAccessor();
services.AddDbContext<VALSANOContext>(o => o.UseSqlite(builder.Configuration.GetConnectionString("DefaultConnection")));
services.AddIdentity<ApplicationUser, ApplicationRole>(o =>
    {
        // Sign-in requires a confirmed email, and no two users may share an email.
        o.SignIn.RequireConfirmedEmail = true;
        o.User.RequireUniqueEmail = true;
    })
    .AddEntityFrameworkStores<VALSANOContext>()
    .AddDefaultTokenProviders();

// Bearer tokens written by AccountController: signed with SigningKey, issuer and audience SiteUrl.
services.AddAuthentication(o =>
    {
        o.DefaultScheme = JwtBearerDefaults.AuthenticationScheme;
        o.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
        o.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
    })
    .AddJwtBearer(o => o.TokenValidationParameters = new TokenValidationParameters
    {
        ValidIssuer = appSettings.SiteUrl,
        ValidAudience = appSettings.SiteUrl,
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(appSettings.SigningKey))
    });
services.AddAuthorization(o =>
{
    // The Sadmin policy admits only users in the Admin role.
    o.AddPolicy(TokenPolicyTypes.Sadmin, p => p.RequireRole(RoleNames.Admin));
});
// Only SiteUrl may make cross-origin calls, with any header and method.
services.AddCors(o => o.AddPolicy(SecurityPolicy.SiteCorsPolicy,
    p => p.WithOrigins(appSettings.SiteUrl).AllowAnyHeader().AllowAnyMethod()));
// Sessions keep their data in a distributed cache, so one must be registered; this one keeps it in
// process memory.
services.AddDistributedMemoryCache();
services.AddSession();
services.AddAutoMapper(typeof(BusinessServiceBinding));
services.AddScoped<GenericTokenHelper>();
services.AddControllers();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var provider = scope.ServiceProvider;
    var context = provider.GetRequiredService<VALSANOContext>();
    // The schema and its HasData lookup rows must exist before the seeding calls below query them;
    // EnsureCreated builds them only when the database is missing.
    context.Database.EnsureCreated();
    await DbInitializer.SeedRoles(provider);
    await DbInitializer.SeedRoleClaims(provider);
    var userStore = new UserStore<ApplicationUser, ApplicationRole, VALSANOContext>(context);
    await DbInitializer.SeedUserAdmin(context, userStore, builder.Configuration["DefaultAdminUser:Pword"]);
    // Each user is looked up by user name after its seed step, so each apply step must follow its
    // seed step.
    await DbInitializer.ApplyRolesToUserAdmin(context, userStore, context.Users.FirstOrDefault(u => u.UserName == DefaultAdminUser.UserName));
    await DbInitializer.SeedPortalUser(context, new UserStore<ApplicationUser>(context), builder.Configuration["DefaultPortalUser:Pword"]);
    await DbInitializer.ApplyRolesToPortalUser(context, userStore, context.Users.FirstOrDefault(u => u.UserName == DefaultPortalUser.UserName));
}

// Authentication must run before authorization so the policies see the signed-in user.
app.UseCors();
app.UseSession();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

public partial class Program { }
