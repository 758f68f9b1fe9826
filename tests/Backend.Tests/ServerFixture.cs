/*
 * Runs the stub server in process on a loopback port picked by the OS and gives tests ApiClient
 * instances pointed at it. InitializeAsync must complete before BaseUrl or any client is used,
 * because the real address is known only after the server starts.
 */
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.Requests;

namespace Backend.Tests;

/// <summary>The server stand-in on 127.0.0.1 with a free port, shared by the tests of one class.</summary>
public sealed class ServerFixture : IAsyncLifetime
{
    private WebApplication _app = null!;
    public string BaseUrl { get; private set; } = string.Empty;

    public async Task InitializeAsync()
    {
        // Port 0 lets the OS choose a free port, so parallel test classes do not collide.
        _app = ZaltaRo.Server.StubServer.Create(["--urls", "http://127.0.0.1:0"]);
        await _app.StartAsync();
        // Reads back the address the server actually bound, including the chosen port.
        BaseUrl = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    /// <summary>An ApiClient whose HttpClients carry the given Bearer token, as the agent's factory does.</summary>
    public ApiClient Client(string? token = null) => Client(new BearerFactory { Token = token });

    public ApiClient Client(ICustomHttpClientFactory factory)
    {
        var client = new ApiClient(factory);
        client.SetBaseUrl(BaseUrl);
        return client;
    }

    /// <summary>Registers a user and signs in; the client carries its token.</summary>
    public async Task<(ApiClient Client, string Token, int UserId)> SignIn(string email, string password = "Secret1")
    {
        // Registration and login go through a client with no token.
        var auth = new AppClient.AuthClient(Client());
        var user = await auth.Register(new RegisterRequest { Email = email, Password = password });
        var login = await auth.Login(new LoginRequest { Email = email, Password = password });
        // The returned client carries the login token, and the id comes from the registration
        // result.
        return (Client(login.Token), login.Token, user.Value!.Id);
    }

    public sealed class BearerFactory : ICustomHttpClientFactory
    {
        public string? Token { get; set; }

        public Task<HttpClient> CreateClientAsync()
        {
            // Each call builds a fresh HttpClient with a 10 second timeout.
            var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            // The header is added only when a token is set, so Client() with no token sends
            // anonymous requests.
            if (Token != null) client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
            return Task.FromResult(client);
        }
    }
}
