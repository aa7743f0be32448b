// Stand-in for the Moonlit library, not served here: the members Sysato.Boot uses.
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Moonlit.ServiceDiscovery.Abstractions;

namespace Moonlit.ServiceDiscovery.Abstractions
{
    public class ServiceDiscoveryEntity { public string IP { get; set; } public int Port { get; set; } }

    public interface IServiceResolver { Task<List<ServiceDiscoveryEntity>> Resolve(string serviceName); }

    public interface IServiceDiscovery { List<ServiceDiscoveryEntity> GetServices(string serviceName); }
}

namespace Moonlit
{
    public class ServiceDiscoveryImpl : IServiceDiscovery
    {
        private readonly ConcurrentDictionary<string, List<ServiceDiscoveryEntity>> _services = new();

        public ICollection<string> ServiceNames => _services.Keys;

        public List<ServiceDiscoveryEntity> GetServices(string serviceName) => _services.GetOrAdd(serviceName, _ => []);

        public void Update(string serviceName, List<ServiceDiscoveryEntity> services) => _services[serviceName] = services;
    }
}

namespace Moonlit.Utility
{
    public static class TaskExtensions
    {
        public static ConfiguredTaskAwaitable AnyContext(this Task task) => task.ConfigureAwait(false);
    }
}
