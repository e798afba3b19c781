/*
 * Handles sign-in and sign-out against an OpenID Connect provider backed by a cookie session, and
 * reports the current user's identity and claims to the client. Login screens its redirect target
 * through IsAppUrl before it starts the challenge.
 */
using BriviTro.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;


namespace BriviTro.Controllers
{
    [Route("Account/[action]")]
    public class AccountController : Controller
    {
        public IActionResult Login(string redirectUri)
        {
            // An empty or foreign redirect falls back to the application root, so after sign-in
            // the user is sent only to a local path or to this same site.
            var redirectUrl = IsAppUrl(redirectUri) ? redirectUri : Url.Content("~/");
            var authProperties = new AuthenticationProperties { RedirectUri = redirectUrl };
            return Challenge(authProperties,
                OpenIdConnectDefaults.AuthenticationScheme);

        }

        private bool IsAppUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            if (Url.IsLocalUrl(url))
            {
                return true;
            }

            // An absolute URL passes only when its scheme and authority (host plus any port) both
            // match the current request, ignoring case.
            return Uri.TryCreate(url, UriKind.Absolute, out var uri)
                && string.Equals(uri.Scheme, Request.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(uri.Authority, Request.Host.Value, StringComparison.OrdinalIgnoreCase);
        }

        public IActionResult Logout()
        {
            var redirectUrl = Url.Content("~/");
            var authProperties = new AuthenticationProperties { RedirectUri = redirectUrl };
            // Signing out of both schemes clears the local cookie and also signs the user out at
            // the OpenID Connect provider, then returns them to the root.
            return SignOut(authProperties, CookieAuthenticationDefaults.AuthenticationScheme, OpenIdConnectDefaults.AuthenticationScheme);

        }

        [HttpPost]
        public ApplicationAuthenticationState CurrentUser() =>
            new ApplicationAuthenticationState
            {
                IsAuthenticated = User.Identity.IsAuthenticated,
                Name = User.Identity.Name,
                Claims = User.Claims.Select(c => new ApplicationClaim { Type = c.Type, Value = c.Value })
            };
    }
}
