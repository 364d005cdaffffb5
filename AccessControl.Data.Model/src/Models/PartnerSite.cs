/*
 * Partner site id with an optional name.
 */
namespace AccessControl.Models
{
    public class PartnerSite
    {
        public int Id { get; set; }

        public string? Name { get; set; }
    }
}
