/*
 * Keeps the service discovery's addresses current by polling a resolver in the background and
 * pushing each result into ServiceDiscoveryImpl. StartAsync sets a running flag, starts the loop
 * on the thread pool and returns at once. Each round resolves every name the discovery holds, then
 * waits two seconds. StopAsync clears the flag, and the loop ends at its next check.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Consul;
using Sysato;
using Sysato.Boot.ServiceDiscovery.Consul;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Moonlit;
using Moonlit.ServiceDiscovery.Abstractions;
using Moonlit.Utility;

namespace Sysato.Boot.ServiceDiscovery.Consul;

public class ConsulHostedRetriveService : IHostedService
{
    private readonly IServiceDiscovery _serviceDiscovery;
    private readonly IServiceResolver _serviceResolver;
    private readonly ILogger _logger;
    private Task _task;
    /// <summary>
    /// Read by the background loop on every pass and cleared by StopAsync to end it.
    /// </summary>
    private bool isStarted;

    public ConsulHostedRetriveService(ILogger<ConsulHostedRetriveService> logger,
        IServiceDiscovery serviceDiscovery, IServiceResolver serviceResolver)
    {
        _logger = logger;
        _serviceDiscovery = serviceDiscovery;
        _serviceResolver = serviceResolver;

    }
    public Task StartAsync(CancellationToken cancellationToken)
    {
        isStarted = true;
        _task = Task.Run(async () =>
        {
            while (isStarted)
            {
                if (_serviceDiscovery is ServiceDiscoveryImpl serviceDiscoveryImpl)
                {
                    await RetriveServices(serviceDiscoveryImpl).AnyContext();
                    // The token is the one given to StartAsync; if it is cancelled, the delay
                    // throws and the background loop ends.
                    await Task.Delay(2000, cancellationToken).AnyContext();
                }
            }
        });
        return Task.CompletedTask;
    }

    private async Task RetriveServices(ServiceDiscoveryImpl serviceDiscoveryImpl)
    {
        _logger.LogInformation("尝试更新服务:" + string.Join(",", serviceDiscoveryImpl.ServiceNames));
        foreach (var serviceName in serviceDiscoveryImpl.ServiceNames)
        {
            // Errors are caught per name, so one failed resolve is logged and the remaining names
            // still update.
            try
            {
                _logger.LogDebug("更新服务:" + serviceName);
                var ips = await _serviceResolver.Resolve(serviceName);
                serviceDiscoveryImpl.Update(serviceName, ips);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "解析Consul服务失败");
            }
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // This does not wait for the loop, which finishes its current round and delay before it
        // sees the flag.
        this.isStarted = false;
    }
}
