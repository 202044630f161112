/*
 * Carries a single Microsoft Graph EmailAddress in a settable property.
 */
using Microsoft.Graph;

namespace RALVAVEX.GraphService.dto
{

    public class OrganizadorDTO
    {
        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public EmailAddress emailAddress { get; set; }

        public OrganizadorDTO() { }
    }
}
