/*
 * Holds tenant, client and time-zone settings as plain settable strings, without validation.
 */
namespace RALVAVEX.DTO
{
    public class ConfiguracionGraphDTO
    {
        public string tenantId { get; set; }
        public string clientId { get; set; }
        public string clientSecret { get; set; }
        public string ZonaHoraria { get; set; }  
    }
}
