/*
 * Turns a service name into the address and port of each instance that Consul reports as passing
 * its health checks. One ConsulClient is built from the configured host URL and reused by every
 * Resolve call.
 */
using Sysato;
using Sysato.Boot.ServiceDiscovery.Consul;
using Microsoft.Extensions.Logging;
using Moonlit.ServiceDiscovery.Abstractions;
using System.Threading.Tasks;
using Consul;
using System.Collections.Generic;
using System.Linq;

namespace Sysato.Boot.ServiceDiscovery.Consul
{
    internal class ConsulServiceResolver : IServiceResolver
    {
        private readonly ConsulClient _consulClient;
        private readonly ILogger<ConsulServiceResolver> _logger;

        public ConsulServiceResolver(ConsulDiscoveryConfig consulDiscoveryConfig,
            ILogger<ConsulServiceResolver> logger)
        {
            _consulClient = new ConsulClient(x => x.Address = consulDiscoveryConfig.HostUrl);
            _logger = logger;
        }

        public async Task<List<ServiceDiscoveryEntity>> Resolve(string serviceName)
        {
            // The null tag means no tag filter, and true limits the result to passing instances,
            // so no healthy instance gives an empty list.
            var healthyServices = await _consulClient.Health.Service(serviceName, null, true);
            var ips = healthyServices.Response.Select(ins => ins.Service.Address + ":" + ins.Service.Port).ToList();
            _logger.LogDebug($"发现服务 {serviceName}:{string.Join(",", ips)}");
            var list = new List<ServiceDiscoveryEntity>();
            foreach (var healthyService in healthyServices.Response)
            {
                list.Add(new ServiceDiscoveryEntity()
                {
                    IP = healthyService.Service.Address,
                    Port = healthyService.Service.Port
                });
            }

            return list;
        }
    }
}
