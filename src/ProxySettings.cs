namespace Torritix.Pla.P1.Common
{
    /// <summary>
    /// Proxy settings of the client, held by MessageClientConfiguration.UserProxy.
    /// </summary>
    public class ProxySettings
    {
    }
}
