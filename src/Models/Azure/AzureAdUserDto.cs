namespace BriviTro.Models.Azure
{
    /// <summary>
    /// Represents an Azure Active Directory user profile record.
    /// </summary>
    public class AzureAdUserDto
    {
        /// <summary>User's display name</summary>
        public string? DisplayName { get; set; }

        /// <summary>User's primary email address</summary>
        public string? Email { get; set; }

        /// <summary>User Principal Name / login identifier</summary>
        public string? UserPrincipalName { get; set; }

        /// <summary>User's mobile phone number</summary>
        public string? MobilePhone { get; set; }

        /// <summary>Department the user belongs to</summary>
        public string? Department { get; set; }
    }
}
