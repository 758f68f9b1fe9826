// AppClient example: register, sign in, create a catalog category and list the categories.
// Usage: dotnet run --project examples/AppClientExample -- http://127.0.0.1:5080
using AppClient;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Requests;

var api = new ApiClient(new HttpClientFactory());
// Uses the first command-line argument as the server address, else the local default.
api.SetBaseUrl(args.Length > 0 ? args[0] : "http://127.0.0.1:5080");
api.OnError += (_, e) => Console.WriteLine($"error: {e.Message}");

var auth = new AuthClient(api);
// The UTC time down to milliseconds makes each run register a fresh address.
var email = $"demo{DateTime.UtcNow:HHmmssfff}@example.local";
var registered = await auth.Register(new RegisterRequest { Email = email, Password = "Demo123", FullName = "Demo" });
Console.WriteLine(registered.Succeeded ? $"registered user {registered.Value!.Id} ({email})" : $"register failed: {string.Join("; ", registered.Errors)}");

// Login returns null on failure, while Register reports failure through Succeeded and Errors.
var login = await auth.Login(new LoginRequest { Email = email, Password = "Demo123", ClientType = ClientType.Web });
Console.WriteLine(login != null ? $"signed in, token valid until {login.Expiry:u}" : "sign-in failed");

var created = await new AdminCatalogClient(api).CreateCategory(new CreateLecaloCategoryRequest { Name = "Phones" });
Console.WriteLine(created.Succeeded ? $"created category {created.Value!.Id}: {created.Value.Name}" : string.Join("; ", created.Errors));

var page = await new LecaloCategoriesClient(api).GetCategories();
// A count of 1 prints "category"; any other count prints "categories".
Console.WriteLine($"{page.TotalCount} categor{(page.TotalCount == 1 ? "y" : "ies")}: {string.Join(", ", page.Items.Select(c => c.Name))}");
