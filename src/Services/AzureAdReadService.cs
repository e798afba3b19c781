/*
 * Reads user records from Microsoft Graph with an app-only client-secret credential built from the
 * AzureAd configuration section. The constructor only checks that tenant, client and secret values
 * are present. The Graph client is created on the first call that needs it and reused after that.
 * ReadUsersAsync pages through every user in the directory. GetUsersByRoleAsync finds this
 * application's own service principal, follows its app-role assignments for one role, and turns
 * both direct user assignments and group assignments into user DTOs, with Email taken from Mail
 * or, when Mail is blank, from UserPrincipalName.
 */
using Azure.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using BriviTro.Models.Azure;

namespace BriviTro.Services;

public class AzureAdReadService
{
    /// <summary>
    /// Keys under AzureAd supply the tenant, client, secret, authority instance and Graph base URL,
    /// read both at construction and when the client is built.
    /// </summary>
    private readonly IConfiguration _config;
    /// <summary>
    /// Null until GetGraphClient first succeeds, then cached for the lifetime of this instance.
    /// </summary>
    private GraphServiceClient _graphClient = null!;

    public bool IsConfigured { get; }

    public AzureAdReadService(IConfiguration config)
    {
        _config = config;

        // True only when TenantId, ClientId and ClientSecret are all non-blank; Instance and
        // GraphBaseUrl are not checked, so a null value there makes new Uri throw inside
        // GetGraphClient instead.
        IsConfigured =
            !string.IsNullOrWhiteSpace(_config["AzureAd:TenantId"]) &&
            !string.IsNullOrWhiteSpace(_config["AzureAd:ClientId"]) &&
            !string.IsNullOrWhiteSpace(_config["AzureAd:ClientSecret"]);
    }

    private GraphServiceClient GetGraphClient()
    {
        // Fails before any network call, so callers can test IsConfigured first to avoid this
        // exception.
        if (!IsConfigured)
        {
            throw new InvalidOperationException("Azure AD configuration is missing.");
        }

        if (_graphClient != null)
            return _graphClient;

        // The authority host comes from AzureAd:Instance, and instance discovery is turned off so
        // the credential uses that host as given.
        var credential = new ClientSecretCredential(
            _config["AzureAd:TenantId"],
            _config["AzureAd:ClientId"],
            _config["AzureAd:ClientSecret"], new ClientSecretCredentialOptions { AuthorityHost = new Uri(_config["AzureAd:Instance"]), DisableInstanceDiscovery = true });

        _graphClient = new GraphServiceClient(new Microsoft.Graph.Authentication.AzureIdentityAuthenticationProvider(credential, new[] { new Uri(_config["AzureAd:GraphBaseUrl"]).Host }, null, true, $"https://{new Uri(_config["AzureAd:GraphBaseUrl"]).Host}/.default"), _config["AzureAd:GraphBaseUrl"]);
        return _graphClient;
    }

    public async Task<List<AzureAdUserDto>> ReadUsersAsync()
    {
        var client = GetGraphClient();

        // Only these five properties are requested, so other User fields on the results stay null.
        var users = await client.Users.GetAsync(requestConfig =>
        {
            requestConfig.QueryParameters.Select = new[]
            {
                "displayName",
                "mail",
                "userPrincipalName",
                "mobilePhone",
                "department"
            };
            // Up to 999 users per page are requested; any further pages are reached through the
            // next link below.
            requestConfig.QueryParameters.Top = 999;
        });

        // Each further page is appended to the first response's Value list, so after the loop that
        // list holds every page; a null first response has no link and skips the loop.
        var usersNextLink = users?.OdataNextLink;
        while (usersNextLink != null)
        {
            var usersPage = await client.Users.WithUrl(usersNextLink).GetAsync();
            users!.Value?.AddRange(usersPage?.Value ?? new List<User>());
            usersNextLink = usersPage?.OdataNextLink;
        }

        // A null response or null Value yields an empty list rather than null.
        return users?.Value?.Select(u => new AzureAdUserDto
        {
            DisplayName = u.DisplayName,
            Email = string.IsNullOrWhiteSpace(u.Mail)
                ? u.UserPrincipalName
                : u.Mail,
            UserPrincipalName = u.UserPrincipalName,
            MobilePhone = u.MobilePhone,
            Department = u.Department
        }).ToList() ?? new List<AzureAdUserDto>();
    }

    public async Task<List<AzureAdUserDto>> GetUsersByRoleAsync(string roleName)
    {
        var client = GetGraphClient();

        // The service principal is found by filtering on this application's client id, and an
        // empty list is returned if none matches.
        var sp = (await client.ServicePrincipals.GetAsync(request =>
        {
            request.QueryParameters.Filter =
                $"appId eq '{_config["AzureAd:ClientId"]}'";
        }))?.Value?.FirstOrDefault();

        if (sp == null)
            return new List<AzureAdUserDto>();

        // The role name is compared case-insensitively with the app role's Value.
        var appRole = sp.AppRoles?.FirstOrDefault(r =>
            r.Value != null &&
            r.Value.Equals(roleName, StringComparison.OrdinalIgnoreCase));

        if (appRole == null)
        {
            // A missing role is written to the console and gives an empty list instead of an
            // exception.
            Console.WriteLine($"Role NOT FOUND: {roleName}");
            return new List<AzureAdUserDto>();
        }

        // Assignments for all roles are fetched and paged together, and only afterwards filtered
        // to those whose AppRoleId equals the chosen role's Id.
        var assignmentsResponse =
            await client.ServicePrincipals[sp.Id].AppRoleAssignedTo.GetAsync();

        var assignmentsNextLink = assignmentsResponse?.OdataNextLink;
        while (assignmentsNextLink != null)
        {
            var assignmentsPage = await client.ServicePrincipals[sp.Id].AppRoleAssignedTo.WithUrl(assignmentsNextLink).GetAsync();
            assignmentsResponse!.Value?.AddRange(assignmentsPage?.Value ?? new List<AppRoleAssignment>());
            assignmentsNextLink = assignmentsPage?.OdataNextLink;
        }

        var assignments = assignmentsResponse?.Value?
            .Where(x => x.AppRoleId == appRole.Id)
            .ToList();

        var members = new List<AzureAdUserDto>();

        if (assignments == null)
            return members;

        foreach (var a in assignments)
        {
            // Directly assigned users get only DisplayName and Email filled in, while group
            // members below get all five fields.
            if (a.PrincipalType?.Equals("User", StringComparison.OrdinalIgnoreCase) == true)
            {
                var u = await client.Users[a.PrincipalId.ToString()].GetAsync();

                if (u != null)
                {
                    members.Add(new AzureAdUserDto
                    {
                        DisplayName = u.DisplayName,
                        Email = string.IsNullOrWhiteSpace(u.Mail) ? u.UserPrincipalName : u.Mail
                    });
                }
            }
            else if (a.PrincipalType?.Equals("Group", StringComparison.OrdinalIgnoreCase) == true)
            {
                // Only the group's direct members are read and paged, and each member id is then
                // looked up as a user.
                var groupMembers = await client.Groups[a.PrincipalId.ToString()].Members.GetAsync();

                var groupUsers = groupMembers?.Value ?? new List<DirectoryObject>();

                var membersNextLink = groupMembers?.OdataNextLink;
                while (membersNextLink != null)
                {
                    var membersPage = await client.Groups[a.PrincipalId.ToString()].Members.WithUrl(membersNextLink).GetAsync();
                    groupUsers.AddRange(membersPage?.Value ?? new List<DirectoryObject>());
                    membersNextLink = membersPage?.OdataNextLink;
                }

                foreach (var g in groupUsers)
                {
                    // A failed lookup for one member is logged and skipped, so the remaining
                    // members are still read.
                    try
                    {
                        var u = await client.Users[g.Id].GetAsync();

                        if (u != null)
                        {
                            members.Add(new AzureAdUserDto
                            {
                                DisplayName = u.DisplayName,
                                Email = string.IsNullOrWhiteSpace(u.Mail) ? u.UserPrincipalName : u.Mail,
                                UserPrincipalName = u.UserPrincipalName,
                                MobilePhone = u.MobilePhone,
                                Department = u.Department
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Failed Group Member Read: {g.Id}");
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        // A user reached through several assignments or groups appears once for each path, since
        // no duplicates are removed.
        return members;
    }
}
