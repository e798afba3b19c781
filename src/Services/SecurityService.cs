/*
 * Gives Blazor components the signed-in user from the authentication state provider, and sends the
 * browser to the account login and logout pages. The principal is cached. The constructor's
 * handler replaces it on each authentication change, and the Principal getter fills it only from a
 * state task that has already completed.
 */
using System.Security.Claims;
using BriviTro.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace BriviTro
{
    public class SecurityService
    {
        private readonly NavigationManager navigationManager;
        private readonly AuthenticationStateProvider authenticationStateProvider;
        private ClaimsPrincipal principal;

        public SecurityService(NavigationManager navigationManager, AuthenticationStateProvider authenticationStateProvider)
        {
            this.navigationManager = navigationManager;
            this.authenticationStateProvider = authenticationStateProvider;
            authenticationStateProvider.AuthenticationStateChanged += async state => principal = (await state).User;
        }

        public ClaimsPrincipal Principal
        {
            get
            {
                if (principal == null)
                {
                    var state = authenticationStateProvider.GetAuthenticationStateAsync();
                    // The task is not awaited. An unfinished or faulted task leaves principal
                    // null, so IsAuthenticated returns false and User returns null.
                    if (state.IsCompletedSuccessfully) principal = state.Result.User;
                }
                return principal;
            }
        }

        public ApplicationUser User => IsAuthenticated() ? new ApplicationUser { Name = Principal.Identity.Name } : null;

        public bool IsAuthenticated() => Principal?.Identity?.IsAuthenticated == true;

        /// <summary>
        /// Returns true when the user has any one of the roles, so an empty list gives false.
        /// </summary>
        public bool IsInRole(params string[] roles) => roles.Any(role => Principal?.IsInRole(role) == true);

        public void Logout() => navigationManager.NavigateTo("Account/Logout", true);

        /// <summary>
        /// The current address is escaped into redirectUri. The true argument forces a full page
        /// load instead of client-side routing.
        /// </summary>
        public void Login() => navigationManager.NavigateTo($"Account/Login?redirectUri={Uri.EscapeDataString(navigationManager.Uri)}", true);
    }
}
