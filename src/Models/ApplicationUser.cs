/*
 * Plain carriers for a user name, an authentication flag and claim type/value pairs; their strings
 * have no initial value and stay null until set.
 */
using System.Collections.Generic;

namespace BriviTro.Models
{
    public class ApplicationClaim
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class ApplicationAuthenticationState
    {
        public bool IsAuthenticated { get; set; }
        public string Name { get; set; }
        public IEnumerable<ApplicationClaim> Claims { get; set; }
    }

    public class ApplicationUser
    {
        public string Name { get; set; }
    }
}
