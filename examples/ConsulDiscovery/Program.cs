/*
 * Builds a host with Consul discovery pointed at the URL in args[0] and looks up each remaining
 * argument as a service name. After the host has run for five seconds, it looks each name up again
 * and prints its instances as ip:port pairs.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Moonlit.ServiceDiscovery.Abstractions;
using Sysato.Boot.ServiceDiscovery.Consul;

var builder = Host.CreateApplicationBuilder();
builder.Services.AddConsulServiceDiscovery(new ConsulDiscoveryConfig { HostUrl = new Uri(args[0]) });
using var host = builder.Build();
var discovery = host.Services.GetRequiredService<IServiceDiscovery>();
foreach (var name in args[1..]) discovery.GetServices(name);
await host.StartAsync();
await Task.Delay(5000);
foreach (var name in args[1..])
    Console.WriteLine($"{name}: {string.Join(", ", discovery.GetServices(name).Select(s => $"{s.IP}:{s.Port}"))}");
await host.StopAsync();
