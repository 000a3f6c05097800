/*
 * Security request that also carries a GeoID value.
 */
namespace Torritix.Pla.P1.Common.Dto
{
    public class EndPointInfoRequest : SecurityRequest
    {
        public string GeoID { get; set; }
    }
}
