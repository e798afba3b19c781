// Local stand-in for Azure AD (OpenID Connect / OAuth2) and Microsoft Graph for BriviTro development and tests.
// Not a product: in-memory codes, an RSA key made at start, people from users.json. Run setup.sh once first.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

// Content root = the folder holding this project, whatever the current directory is.
var root = AppContext.BaseDirectory;
while (root != null && !File.Exists(Path.Combine(root, "AzureAdStandIn.csproj"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
root ??= AppContext.BaseDirectory;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = root });
var pfx = Path.Combine(root, "cert", "localhost.pfx");
if (!File.Exists(pfx)) { Console.Error.WriteLine($"Missing {pfx}: run stubs/AzureAd/setup.sh first."); return 1; }
var cert = X509CertificateLoader.LoadPkcs12FromFile(pfx, "");
builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(5100, o => o.UseHttps(cert)));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

const string Base = "https://localhost:5100";
const string Kid = "brivitro-standin-key-1";
var cfg = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "users.json")))!;
string S(JsonNode n, string k) => n[k]?.GetValue<string>();
string tenantId = S(cfg, "tenantId"), clientId = S(cfg, "clientId"), clientSecret = S(cfg, "clientSecret");
string spId = S(cfg, "servicePrincipalId");
var users = cfg["users"]!.AsArray().Select(u => u!).ToList();
var groups = cfg["groups"]!.AsArray().Select(g => g!).ToList();
var appRoles = cfg["appRoles"]!.AsArray().Select(r => r!).ToList();
string[] Roles(JsonNode n) => n["roles"]?.AsArray().Select(r => r!.GetValue<string>()).ToArray() ?? [];
string[] EffectiveRoles(JsonNode u) => Roles(u).Concat(groups
    .Where(g => g["members"]!.AsArray().Any(m => m!.GetValue<string>() == S(u, "id"))).SelectMany(Roles)).Distinct().ToArray();
JsonNode FindUser(string id) => users.FirstOrDefault(u => string.Equals(S(u, "id"), id, StringComparison.OrdinalIgnoreCase)
    || string.Equals(S(u, "userPrincipalName"), id, StringComparison.OrdinalIgnoreCase));

var rsa = RSA.Create(2048);
var codes = new ConcurrentDictionary<string, Code>();
string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
byte[] UnB64(string s) { s = s.Replace('-', '+').Replace('_', '/'); return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')); }
long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
string Jwt(Dictionary<string, object> claims)
{
    var head = B64(JsonSerializer.SerializeToUtf8Bytes(new { alg = "RS256", typ = "JWT", kid = Kid }));
    var body = B64(JsonSerializer.SerializeToUtf8Bytes(claims));
    var sig = rsa.SignData(Encoding.ASCII.GetBytes(head + "." + body), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    return head + "." + body + "." + B64(sig);
}
bool ValidBearer(HttpRequest req)
{
    var h = req.Headers.Authorization.ToString();
    if (!h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return false;
    var p = h[7..].Trim().Split('.');
    if (p.Length != 3) return false;
    try
    {
        // Graph calls here need only a valid signature and an unexpired exp. Audience, issuer and
        // nbf are not examined, whereas Microsoft Graph rejects tokens that were not issued for
        // it.
        if (!rsa.VerifyData(Encoding.ASCII.GetBytes(p[0] + "." + p[1]), UnB64(p[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) return false;
        return JsonNode.Parse(UnB64(p[1]))!["exp"]!.GetValue<long>() > Now();
    }
    catch { return false; }
}
string Iss(string t) => $"{Base}/{t}/v2.0";
bool TenantOk(string t) => string.Equals(t, tenantId, StringComparison.OrdinalIgnoreCase);
IResult OAuthError(string error, string desc, int status = 400) =>
    Results.Json(new { error, error_description = desc }, statusCode: status);
IResult Html(string title, string body) => Results.Content(
    $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head><body style=\"font-family:sans-serif;margin:2em\">{body}</body></html>", "text/html; charset=utf-8");
string E(string s) => WebUtility.HtmlEncode(s ?? "");

// ---------- OpenID Connect / OAuth2 ----------
IResult Discovery(string tenant) => !TenantOk(tenant) ? OAuthError("invalid_tenant", $"Tenant '{tenant}' not found.", 404) : Results.Json(new Dictionary<string, object>
{
    ["issuer"] = Iss(tenant),
    ["authorization_endpoint"] = $"{Base}/{tenant}/oauth2/v2.0/authorize",
    ["token_endpoint"] = $"{Base}/{tenant}/oauth2/v2.0/token",
    ["jwks_uri"] = $"{Base}/{tenant}/discovery/v2.0/keys",
    ["end_session_endpoint"] = $"{Base}/{tenant}/oauth2/v2.0/logout",
    ["response_types_supported"] = new[] { "code", "id_token", "code id_token" },
    ["response_modes_supported"] = new[] { "query", "form_post" },
    ["subject_types_supported"] = new[] { "pairwise" },
    ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
    ["token_endpoint_auth_methods_supported"] = new[] { "client_secret_post", "client_secret_basic" },
    ["scopes_supported"] = new[] { "openid", "profile", "email", "offline_access" },
    ["claims_supported"] = new[] { "sub", "iss", "aud", "exp", "iat", "nbf", "nonce", "name", "preferred_username", "email", "oid", "tid", "roles" },
    ["code_challenge_methods_supported"] = new[] { "S256", "plain" },
    ["tenant_region_scope"] = "EU",
    ["cloud_instance_name"] = "localhost",
});
app.MapGet("/{tenant}/v2.0/.well-known/openid-configuration", (string tenant) => Discovery(tenant));
app.MapGet("/{tenant}/.well-known/openid-configuration", (string tenant) => Discovery(tenant));

app.MapGet("/{tenant}/discovery/v2.0/keys", (string tenant) =>
{
    var p = rsa.ExportParameters(false);
    return Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = Kid, n = B64(p.Modulus), e = B64(p.Exponent) } } });
});

app.MapGet("/{tenant}/oauth2/v2.0/authorize", (string tenant, HttpRequest req) =>
{
    var q = req.Query;
    string client = q["client_id"], redirect = q["redirect_uri"], state = q["state"], login = q["login_user"];
    if (!TenantOk(tenant)) return Html("Error", $"<h1>Unknown tenant {E(tenant)}</h1>");
    if (string.IsNullOrEmpty(client) || string.IsNullOrEmpty(redirect)) return Html("Error", "<h1>client_id and redirect_uri are required</h1>");
    if (client != clientId) return Html("Error", $"<h1>Unknown client_id {E(client)}</h1>");
    // The signed-in user is taken from the login_user query value, with no password or consent
    // step. Azure AD itself signs the person in interactively before it issues a code.
    var user = string.IsNullOrEmpty(login) ? null : FindUser(login);
    if (user == null)
    {
        var rows = string.Concat(users.Select(u =>
            $"<li style=\"margin:.5em 0\"><a href=\"{E(req.Path + QueryString.Create(q.Where(kv => kv.Key != "login_user").Append(new("login_user", S(u, "id")))))}\">" +
            $"<button type=\"button\">{E(S(u, "displayName"))}</button></a> {E(S(u, "userPrincipalName"))} &mdash; {E(string.Join(", ", EffectiveRoles(u)))}</li>"));
        return Html("Sign in (Azure AD stand-in)", $"<h1>Sign in (Azure AD stand-in)</h1><p>Pick a user to sign in as:</p><ul style=\"list-style:none;padding:0\">{rows}</ul>");
    }
    var code = B64(RandomNumberGenerator.GetBytes(32));
    codes[code] = new Code(S(user, "id"), client, redirect, q["nonce"], q["code_challenge"], q["code_challenge_method"], q["scope"], DateTime.UtcNow.AddMinutes(5));
    if (q["response_mode"] == "form_post")
        return Html("Signing in", $"<form method=\"post\" action=\"{E(redirect)}\"><input type=\"hidden\" name=\"code\" value=\"{E(code)}\">" +
            (state == null ? "" : $"<input type=\"hidden\" name=\"state\" value=\"{E(state)}\">") +
            "<noscript><button type=\"submit\">Continue</button></noscript></form><script>document.forms[0].submit();</script>");
    var sep = redirect.Contains('?') ? "&" : "?";
    return Results.Redirect(redirect + sep + "code=" + Uri.EscapeDataString(code) + (state == null ? "" : "&state=" + Uri.EscapeDataString(state)));
});

app.MapPost("/{tenant}/oauth2/v2.0/token", async (string tenant, HttpRequest req) =>
{
    if (!TenantOk(tenant)) return OAuthError("invalid_request", $"Tenant '{tenant}' not found.");
    var f = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
    string id = f["client_id"], secret = f["client_secret"];
    var auth = req.Headers.Authorization.ToString();
    if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..].Trim())).Split(':', 2);
        id = Uri.UnescapeDataString(pair[0]); secret = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : null;
    }
    if (id != clientId || secret != clientSecret) return OAuthError("invalid_client", "AADSTS7000215: Invalid client secret or client id (stand-in).", 401);
    long now = Now();
    var common = new Dictionary<string, object> { ["iss"] = Iss(tenantId), ["tid"] = tenantId, ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600, ["ver"] = "2.0" };

    if (f["grant_type"] == "client_credentials")
    {
        string scope = f["scope"].ToString();
        var aud = scope.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?.Replace("/.default", "") ?? "https://graph.microsoft.com";
        // Application tokens always carry these three fixed roles, and the requested scope is not
        // checked against any consent. In Azure AD these roles are the application permissions an
        // admin has granted.
        var at = Jwt(new(common) { ["aud"] = aud, ["sub"] = spId, ["oid"] = spId, ["appid"] = clientId, ["azp"] = clientId, ["idtyp"] = "app",
            ["roles"] = new[] { "User.Read.All", "Application.Read.All", "GroupMember.Read.All" } });
        return Results.Json(new { token_type = "Bearer", expires_in = 3600, ext_expires_in = 3600, access_token = at });
    }
    // Only client_credentials and authorization_code are handled, so refresh_token requests fail
    // here even though offline_access is advertised. Azure AD honours the refresh_token grant.
    if (f["grant_type"] != "authorization_code") return OAuthError("unsupported_grant_type", $"grant_type '{f["grant_type"]}' is not supported by the stand-in.");
    if (!codes.TryRemove(f["code"].ToString(), out var c) || c.Expires < DateTime.UtcNow || c.ClientId != id)
        return OAuthError("invalid_grant", "AADSTS70008: The authorization code is invalid or has expired.");
    if (c.RedirectUri != f["redirect_uri"]) return OAuthError("invalid_grant", "redirect_uri does not match the authorize request.");
    if (!string.IsNullOrEmpty(c.Challenge))
    {
        string verifier = f["code_verifier"];
        var ok = verifier != null && (c.Method == "S256"
            ? B64(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) == c.Challenge
            : verifier == c.Challenge);
        if (!ok) return OAuthError("invalid_grant", "AADSTS501481: The code_verifier does not match the code_challenge.");
    }
    var u = FindUser(c.UserId);
    // sub is set to the user's object id, the same value as oid. Azure AD issues sub as a separate
    // pairwise value for each application.
    var access = Jwt(new(common) { ["aud"] = clientId, ["sub"] = S(u, "id"), ["oid"] = S(u, "id"), ["azp"] = clientId, ["name"] = S(u, "displayName"),
        ["preferred_username"] = S(u, "userPrincipalName"), ["roles"] = EffectiveRoles(u), ["scp"] = "User.Read" });
    var idClaims = new Dictionary<string, object>(common) { ["aud"] = clientId, ["sub"] = S(u, "id"), ["oid"] = S(u, "id"), ["name"] = S(u, "displayName"),
        ["preferred_username"] = S(u, "userPrincipalName"), ["email"] = S(u, "mail"), ["roles"] = EffectiveRoles(u),
        ["at_hash"] = B64(SHA256.HashData(Encoding.ASCII.GetBytes(access))[..16]) };
    if (!string.IsNullOrEmpty(c.Nonce)) idClaims["nonce"] = c.Nonce;
    return Results.Json(new { token_type = "Bearer", expires_in = 3600, ext_expires_in = 3600, access_token = access, id_token = Jwt(idClaims),
        scope = string.IsNullOrEmpty(c.Scope) ? "openid profile email" : c.Scope });
});

app.MapMethods("/{tenant}/oauth2/v2.0/logout", ["GET", "POST"], async (string tenant, HttpRequest req) =>
{
    var q = req.Query.ToDictionary(kv => kv.Key, kv => kv.Value.ToString());
    if (req.HasFormContentType) foreach (var kv in await req.ReadFormAsync()) q[kv.Key] = kv.Value.ToString();
    if (q.TryGetValue("post_logout_redirect_uri", out var back) && !string.IsNullOrEmpty(back))
        return Results.Redirect(q.TryGetValue("state", out var st) && !string.IsNullOrEmpty(st)
            ? back + (back.Contains('?') ? "&" : "?") + "state=" + Uri.EscapeDataString(st) : back);
    return Html("Signed out", "<h1>Signed out</h1><p>You have been signed out of the Azure AD stand-in.</p>");
});

// ---------- Microsoft Graph (v1.0 subset) ----------
var graph = app.MapGroup("/v1.0").AddEndpointFilter(async (ctx, next) => ValidBearer(ctx.HttpContext.Request) ? await next(ctx)
    : Results.Json(new { error = new { code = "InvalidAuthenticationToken", message = ctx.HttpContext.Request.Headers.Authorization.Count == 0
        ? "No access token (stand-in). Microsoft.Graph only sends tokens to allowed hosts: build GraphServiceClient with new AzureIdentityAuthenticationProvider(credential, [\"localhost\"], null, true, scopes)."
        : "Access token is invalid or expired (stand-in)." } }, statusCode: 401));
IResult NotFound(string what) => Results.Json(new { error = new { code = "Request_ResourceNotFound", message = $"Resource '{what}' does not exist (stand-in)." } }, statusCode: 404);
IResult Collection(string ctx, IEnumerable<object> value) => Results.Json(new Dictionary<string, object> { ["@odata.context"] = $"{Base}/v1.0/$metadata#{ctx}", ["value"] = value.ToList() });
string[] UserProps = ["id", "displayName", "givenName", "surname", "mail", "userPrincipalName", "mobilePhone", "department", "jobTitle"];
Dictionary<string, object> UserJson(JsonNode u, string[] select)
{
    var d = new Dictionary<string, object>();
    foreach (var p in UserProps)
        if (select == null || p == "id" || select.Contains(p, StringComparer.OrdinalIgnoreCase))
            d[p] = p switch
            {
                "givenName" => S(u, "displayName").Split(' ')[0],
                "surname" => S(u, "displayName").Split(' ').Last(),
                _ => S(u, p),
            };
    return d;
}
string[] SelectOf(HttpRequest r) => r.Query.TryGetValue("$select", out var s) ? s.ToString().Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries) : null;

graph.MapGet("/users", (HttpRequest req) =>
{
    // Results are cut to $top and no @odata.nextLink is returned, so users past that count cannot
    // be reached. Graph pages the collection and returns a next link.
    var top = int.TryParse(req.Query["$top"], out var t) && t > 0 ? t : 100;
    return Collection("users", users.Take(top).Select(u => UserJson(u, SelectOf(req))));
});
graph.MapGet("/users/{id}", (string id, HttpRequest req) =>
{
    var u = FindUser(id);
    if (u == null) return NotFound(id);
    var d = UserJson(u, SelectOf(req)); d["@odata.context"] = $"{Base}/v1.0/$metadata#users/$entity";
    return Results.Json(d);
});

object ServicePrincipal() => new
{
    id = spId, appId = clientId, displayName = S(cfg, "appDisplayName"), servicePrincipalType = "Application",
    appRoles = appRoles.Select(r => new { id = S(r, "id"), value = S(r, "value"), displayName = S(r, "displayName"), description = S(r, "displayName"),
        allowedMemberTypes = new[] { "User" }, isEnabled = true, origin = "Application" }),
};
graph.MapGet("/servicePrincipals", (HttpRequest req) =>
{
    // Only an appId eq filter is read, and any other or missing $filter returns the one service
    // principal unfiltered. Graph applies the filter instead.
    var m = Regex.Match(req.Query["$filter"].ToString(), @"appId\s+eq\s+'([^']*)'", RegexOptions.IgnoreCase);
    return Collection("servicePrincipals", m.Success && m.Groups[1].Value != clientId ? [] : [ServicePrincipal()]);
});
graph.MapGet("/servicePrincipals/{id}", (string id) => id == spId ? Results.Json(ServicePrincipal()) : NotFound(id));
graph.MapGet("/servicePrincipals/{id}/appRoleAssignedTo", (string id) =>
{
    if (id != spId) return NotFound(id);
    string RoleId(string v) => S(appRoles.First(r => S(r, "value") == v), "id");
    object Assign(JsonNode p, string type, string role) => new
    {
        id = B64(Encoding.ASCII.GetBytes($"{S(p, "id")}:{role}")), appRoleId = RoleId(role), principalId = S(p, "id"), principalType = type,
        principalDisplayName = S(p, "displayName"), resourceId = spId, resourceDisplayName = S(cfg, "appDisplayName"), createdDateTime = "2024-01-01T00:00:00Z",
    };
    var list = users.SelectMany(u => Roles(u).Select(r => Assign(u, "User", r)))
        .Concat(groups.SelectMany(g => Roles(g).Select(r => Assign(g, "Group", r))));
    return Collection($"servicePrincipals('{spId}')/appRoleAssignedTo", list);
});
graph.MapGet("/groups/{id}", (string id) => groups.FirstOrDefault(g => S(g, "id") == id) is { } g
    ? Results.Json(new { id = S(g, "id"), displayName = S(g, "displayName") }) : NotFound(id));
graph.MapGet("/groups/{id}/members", (string id, HttpRequest req) =>
{
    var g = groups.FirstOrDefault(x => S(x, "id") == id);
    if (g == null) return NotFound(id);
    return Collection("directoryObjects", g["members"]!.AsArray().Select(m => FindUser(m!.GetValue<string>())).Where(u => u != null)
        .Select(u => { var d = new Dictionary<string, object> { ["@odata.type"] = "#microsoft.graph.user" }; foreach (var kv in UserJson(u, SelectOf(req))) d[kv.Key] = kv.Value; return d; }));
});

app.MapGet("/", () => Html("Azure AD stand-in", $"<h1>Azure AD / Microsoft Graph stand-in for BriviTro</h1><p>Discovery: <a href=\"/{tenantId}/v2.0/.well-known/openid-configuration\">/{tenantId}/v2.0/.well-known/openid-configuration</a></p>"));
Console.WriteLine($"Azure AD / Graph stand-in listening on {Base} (tenant {tenantId}, client {clientId}, {users.Count} users)");
app.Run();
return 0;

record Code(string UserId, string ClientId, string RedirectUri, string Nonce, string Challenge, string Method, string Scope, DateTime Expires);
