// AlviNia.Sdk example: a CutterClient on the cutter stand-in reads the device, sets the speed,
// sends a small PLT with PltSender and prints what the stand-in cut.
// Usage: dotnet run --project examples/SdkExample
using System.Text;
using AlviNia.Cutter;
using AlviNia.Sdk;

var cutter = new SimulatedCutter();
using var client = new CutterClient(cutter);
await client.ConnectAsync();

Console.WriteLine(await client.ReadDeviceInfoAsync());

await client.SetSpeedAsync(450);
Console.WriteLine($"speed set to {(await client.ReadDeviceInfoAsync()).Speed}");

var plt = "IN;PU0,0;PD4000,0;PD4000,2000;PD0,2000;PD0,0;PU0,0;";
await new PltSender(client).SendAsync(Encoding.ASCII.GetBytes(plt), new PltSender.Options
{
    OnRandomSource = message => Console.WriteLine($"  {message}"),
    Progress = new Progress<(int sent, int total)>(p => { if (p.sent == p.total) Console.WriteLine($"  {p.total} chunks sent"); }),
});

Console.WriteLine($"status writes: {string.Join(", ", cutter.StatusWrites)}");
Console.WriteLine($"cut: {Encoding.ASCII.GetString(cutter.Jobs.Single())}");
