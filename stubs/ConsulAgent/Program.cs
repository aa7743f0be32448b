// Stand-in Consul agent, not served here: keeps registered services in memory; Check.Status sets health.
using System.Collections.Concurrent;

var services = new ConcurrentDictionary<string, Registration>();
var app = WebApplication.Create(args);
app.MapPut("/v1/agent/service/register", (Registration r) => { services[r.ID ?? r.Name] = r; });
// Entries hold only Service, without Consul's Node and Checks. A check with no Status passes here,
// but Consul starts checks critical.
app.MapGet("/v1/health/service/{name}", (string name, bool? passing) => services.Values
    .Where(r => r.Name == name && (passing != true || r.Check?.Status is null or "passing")).Select(r => new { Service = r }));
app.Run();

record Registration(string ID, string Name, string Address, int Port, Check Check);

record Check(string Status);
