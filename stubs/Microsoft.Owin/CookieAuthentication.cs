// Stand-in for Microsoft.Owin.Security's cookie authentication (Microsoft.Owin*, not served). Each authentication
// type ("ApplicationCookie", "TwoFactorCookie") is kept in its own cookie ".AspNet.<type>", whose value is the
// identity's claims protected with the machine key; CookieAuthenticationModule signs in the request's user from the
// "ApplicationCookie" one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }
    }

    public class OwinContext : IOwinContext
    {
        public OwinContext(HttpContextBase context)
        {
            Authentication = new CookieAuthenticationManager(context);
        }

        public IAuthenticationManager Authentication { get; }
    }
}

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties
    {
        public bool IsPersistent { get; set; }
        public DateTimeOffset? ExpiresUtc { get; set; }
    }

    public class AuthenticateResult
    {
        public AuthenticateResult(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties;
        }

        public ClaimsIdentity Identity { get; }
        public AuthenticationProperties Properties { get; }
    }

    public interface IAuthenticationManager
    {
        ClaimsPrincipal User { get; }
        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);
        void SignIn(params ClaimsIdentity[] identities);
        /// <summary>Signs out of the given types; with none given, of every type this manager has cookies for.</summary>
        void SignOut(params string[] authenticationTypes);
        /// <summary>The identity kept for the type, or null where there is none (or it has expired or was tampered with).</summary>
        Task<AuthenticateResult> AuthenticateAsync(string authenticationType);
    }

    public class CookieAuthenticationManager : IAuthenticationManager
    {
        public const string CookiePrefix = ".AspNet.";
        public const string ApplicationCookie = "ApplicationCookie";
        private const string Purpose = "Microsoft.Owin.Security.Cookies";
        /// <summary>How long a persistent cookie and its ticket last.</summary>
        public static TimeSpan ExpireTimeSpan = TimeSpan.FromDays(14);
        private static readonly string[] KnownTypes = { ApplicationCookie, "TwoFactorCookie", "ExternalCookie" };

        private readonly HttpContextBase _context;

        public CookieAuthenticationManager(HttpContextBase context)
        {
            _context = context;
        }

        public ClaimsPrincipal User => _context.User as ClaimsPrincipal;

        public void SignIn(params ClaimsIdentity[] identities)
        {
            SignIn(new AuthenticationProperties(), identities);
        }

        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            properties = properties ?? new AuthenticationProperties();
            foreach (var identity in identities)
            {
                var expires = properties.ExpiresUtc ?? DateTimeOffset.UtcNow.Add(ExpireTimeSpan);
                var cookie = new HttpCookie(CookiePrefix + identity.AuthenticationType, Protect(identity, properties.IsPersistent, expires))
                {
                    HttpOnly = true,
                    Path = "/",
                    Secure = _context.Request.IsSecureConnection
                };
                if (properties.IsPersistent)
                    cookie.Expires = expires.UtcDateTime;
                _context.Response.Cookies.Set(cookie);
                if (identity.AuthenticationType == ApplicationCookie)
                    _context.User = new ClaimsPrincipal(identity);
            }
        }

        public void SignOut(params string[] authenticationTypes)
        {
            var types = authenticationTypes == null || authenticationTypes.Length == 0 ? KnownTypes : authenticationTypes;
            foreach (var type in types)
            {
                if (_context.Request.Cookies[CookiePrefix + type] == null && _context.Response.Cookies.AllKeys.All(k => k != CookiePrefix + type))
                    continue;
                _context.Response.Cookies.Set(new HttpCookie(CookiePrefix + type, "") { Path = "/", HttpOnly = true, Expires = new DateTime(1970, 1, 1) });
            }
        }

        public Task<AuthenticateResult> AuthenticateAsync(string authenticationType)
        {
            var name = CookiePrefix + authenticationType;
            // A cookie set during this request wins over the one the browser sent.
            var cookie = _context.Response.Cookies.AllKeys.Contains(name) ? _context.Response.Cookies[name] : _context.Request.Cookies[name];
            return Task.FromResult(Unprotect(cookie?.Value));
        }

        public static string Protect(ClaimsIdentity identity, bool isPersistent, DateTimeOffset expiresUtc)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(identity.AuthenticationType ?? "");
                writer.Write(isPersistent);
                writer.Write(expiresUtc.UtcTicks);
                var claims = identity.Claims.ToList();
                writer.Write(claims.Count);
                foreach (var claim in claims)
                {
                    writer.Write(claim.Type);
                    writer.Write(claim.Value ?? "");
                }
                writer.Flush();
                return HttpServerUtility.UrlTokenEncode(MachineKey.Protect(stream.ToArray(), Purpose));
            }
        }

        public static AuthenticateResult Unprotect(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            byte[] data;
            try
            {
                var encoded = HttpServerUtility.UrlTokenDecode(value);
                data = encoded == null ? null : MachineKey.Unprotect(encoded, Purpose);
            }
            catch (Exception)
            {
                return null;
            }
            if (data == null) return null;
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                var type = reader.ReadString();
                var properties = new AuthenticationProperties
                {
                    IsPersistent = reader.ReadBoolean(),
                    ExpiresUtc = new DateTimeOffset(reader.ReadInt64(), TimeSpan.Zero)
                };
                if (properties.ExpiresUtc < DateTimeOffset.UtcNow) return null;
                var claims = new List<Claim>();
                for (int i = reader.ReadInt32(); i > 0; i--)
                    claims.Add(new Claim(reader.ReadString(), reader.ReadString()));
                return new AuthenticateResult(new ClaimsIdentity(claims, type, ClaimTypes.Name, ClaimTypes.Role), properties);
            }
        }
    }

    /// <summary>Sets the request's user from the application cookie (registered in web.config's modules).</summary>
    public class CookieAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) =>
            {
                var context = ((HttpApplication)sender).Context;
                var result = CookieAuthenticationManager.Unprotect(context.Request.Cookies[CookieAuthenticationManager.CookiePrefix + CookieAuthenticationManager.ApplicationCookie]?.Value);
                if (result != null)
                    context.User = new ClaimsPrincipal(result.Identity);
            };
        }

        public void Dispose()
        {
        }
    }
}

namespace System.Web
{
    public static class HttpContextExtensions
    {
        private const string OwinContextKey = "owin.Environment.Context";

        /// <summary>The request's OWIN context (one a request).</summary>
        public static Microsoft.Owin.IOwinContext GetOwinContext(this HttpContext context)
        {
            if (!(context.Items[OwinContextKey] is Microsoft.Owin.IOwinContext owin))
                context.Items[OwinContextKey] = owin = new Microsoft.Owin.OwinContext(new HttpContextWrapper(context));
            return owin;
        }
    }
}
