// Stand-in for the Consul .NET client, not served here: calls Consul's HTTP API.
using System.Net.Http.Json;

namespace Consul;

public class ConsulClient
{
    private static readonly HttpClient Http = new();

    public ConsulClient(Action<ConsulClient> configure) => configure(this);

    public Uri Address { get; set; }

    public ConsulClient Health => this;

    /// <summary>
    /// Ignores tag, unlike the Consul client, which filters instances by it.
    /// </summary>
    public async Task<QueryResult<ServiceEntry[]>> Service(string service, string tag, bool passingOnly) => new(await Http
        .GetFromJsonAsync<ServiceEntry[]>(new Uri(Address, $"/v1/health/service/{service}?passing={passingOnly}")));
}

public record QueryResult<T>(T Response);

public record ServiceEntry(AgentService Service);

public record AgentService(string Address, int Port);
