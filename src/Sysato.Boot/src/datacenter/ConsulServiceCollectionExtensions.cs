/*
 * Registers Consul-backed service discovery in one chain that returns the same collection: the
 * given config, discovery and resolver as singletons, and a hosted service.
 */
using Microsoft.Extensions.DependencyInjection;
using Moonlit;
using Moonlit.ServiceDiscovery.Abstractions;

namespace Sysato.Boot.ServiceDiscovery.Consul;

public static class ConsulServiceCollectionExtensions
{
    public static IServiceCollection AddConsulServiceDiscovery(this IServiceCollection services,
        ConsulDiscoveryConfig consulDiscoveryConfig) => services.AddSingleton(consulDiscoveryConfig)
        .AddSingleton<IServiceDiscovery, ServiceDiscoveryImpl>()
        .AddSingleton<IServiceResolver, ConsulServiceResolver>()
        .AddHostedService<ConsulHostedRetriveService>();
}
