/*
 * Holds the Consul base URL that AddConsulServiceDiscovery is given.
 */
namespace Sysato.Boot.ServiceDiscovery.Consul;

public class ConsulDiscoveryConfig
{
    public Uri HostUrl { get; set; }
}
