/*
 * Runs the stub agent and the example in-process by loading each assembly and invoking its entry
 * point, with console output captured. One test registers four instances, one of them critical,
 * and expects only the passing ones under each name. The other points the example at a closed port
 * and expects the failure message and an empty list.
 */
using System.Net.Http.Json;
using System.Reflection;
using Xunit;

namespace Sysato.Boot.Tests;

public class ConsulDiscoveryTests
{
    private static string Run(string assembly, params string[] args)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        Assembly.Load(assembly).EntryPoint.Invoke(null, [args]);
        return output.ToString();
    }

    [Fact]
    public async Task ExamplePrintsThePassingInstancesOfEachName()
    {
        const string agent = "http://127.0.0.1:18500";
        _ = Task.Run(() => Run("ConsulAgent", "--urls", agent));
        // Each PUT is retried every 200 ms while the agent is still starting; the 151st failure
        // lets the exception escape.
        foreach (var (name, port) in new[] { ("orders", 1), ("orders", 2), ("users", 3), ("orders", 4) })
            for (var i = 0; ; i++)
                try { await new HttpClient().PutAsJsonAsync(agent + "/v1/agent/service/register", new { ID = $"{port}", Name = name, Address = "h", Port = port, Check = new { Status = port > 3 ? "critical" : "passing" } }); break; }
                catch (HttpRequestException) when (i < 150) { await Task.Delay(200); }

        var lines = Run("ConsulDiscovery", agent, "orders", "users").Split(Environment.NewLine);

        // Either order is accepted because the order of instances is not fixed.
        Assert.Contains(lines, l => l is "orders: h:1, h:2" or "orders: h:2, h:1");
        Assert.Contains("users: h:3", lines);
    }

    [Fact]
    public void FailingLookupIsLoggedAndTheExampleStillPrints()
    {
        var output = Run("ConsulDiscovery", "http://127.0.0.1:1", "orders");

        Assert.Contains("解析Consul服务失败", output);
        Assert.Contains("orders: " + Environment.NewLine, output);
    }
}
