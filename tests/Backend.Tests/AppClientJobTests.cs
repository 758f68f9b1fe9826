using System.Text;
using AppClient;
using ZaltaRo.Contracts.AgentCommands;
using ZaltaRo.Contracts.Authorization;
using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.HTTP.Base;
using ZaltaRo.Contracts.HTTP.Models;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace Backend.Tests;

/// <summary>Each AppClient job through the real client classes against the server stand-in.</summary>
public class AppClientJobTests : IClassFixture<ServerFixture>
{
    /// <summary>
    /// Given by xUnit once for the class; it supplies the base URL and makes clients with or
    /// without a token.
    /// </summary>
    private readonly ServerFixture _server;

    public AppClientJobTests(ServerFixture server) => _server = server;

    /// <summary>
    /// A GUID in N format is 32 hex digits, so each call yields an address no other test uses; the
    /// user-search test relies on its first 12 characters being unique as well.
    /// </summary>
    private static string Email() => $"{Guid.NewGuid():N}@test.local";

    [Fact]
    public async Task SignIn_RegisterLoginRefreshWebBridgeMeAndApiKeys()
    {
        var auth = new AuthClient(_server.Client());
        var email = Email();
        // A five-character password is refused with a single error mentioning 6, while the
        // seven-character Secret1 below is accepted.
        var weak = await auth.Register(new RegisterRequest { Email = email, Password = "short" });
        Assert.False(weak.Succeeded);
        Assert.Contains("6", weak.Errors.Single());

        Assert.True((await auth.Register(new RegisterRequest { Email = email, Password = "Secret1", FullName = "Ann" })).Succeeded);
        // A wrong password makes Login return null rather than throw or give a failed result.
        Assert.Null(await auth.Login(new LoginRequest { Email = email, Password = "Wrong1a" }));
        var login = await auth.Login(new LoginRequest { Email = email, Password = "Secret1" });

        // Refreshing must issue a different access token, and from here on the refreshed token is
        // the one used.
        var refreshed = await auth.Refresh(new RefreshTokenRequest { RefreshToken = login.RefreshToken });
        Assert.NotEqual(login.Token, refreshed.Token);

        var signedIn = _server.Client(refreshed.Token);
        Assert.Equal("Ann", (await new UsersClient(signedIn).GetCurrentUser()).FullName);
        // The bridge code is made by the signed-in client but exchanged by the anonymous one, and
        // it must resolve to the same user.
        var code = await new AuthClient(signedIn).CreateWebBridge();
        Assert.Equal(refreshed.UserId, (await auth.ExchangeWebBridge(code.Code)).UserId);

        var keys = new UserKeysClient(signedIn);
        // The full key must begin with its stored prefix; Single and Empty hold because the user
        // is new and owns no other keys.
        var created = await keys.Create(new CreateUserApiKeyRequest { Name = "ci", Permissions = [AppPermissions.CatalogRead] });
        Assert.StartsWith(created.Key.KeyPrefix, created.ApiKey);
        Assert.Equal("ci", (await keys.GetById(created.Key.Id)).Name);
        Assert.Single(await keys.GetList());
        await keys.Delete(created.Key.Id);
        Assert.Empty(await keys.GetList());
    }

    /// <summary>Admin creates a category down to a membrane with an uploaded cut file; returns the ids.</summary>
    private async Task<(ApiClient Client, int CategoryId, int BrandId, int ModelId, int MembraneId, int MaterialId, byte[] Plt)> Catalog()
    {
        // Every call here goes through a client without a token, and each run adds a fresh Phones
        // category with its own ids, so callers compare by the returned ids.
        var client = _server.Client();
        var admin = new AdminCatalogClient(client);
        var category = (await admin.CreateCategory(new CreateLecaloCategoryRequest { Name = "Phones" })).Value!;
        var brand = (await admin.CreateBrand(new CreateLecaloBrandRequest { Name = "Acme", LecaloCategoryId = category.Id })).Value!;
        var model = (await admin.CreateModel(new CreateLecaloModelRequest { Name = "A1", LecaloBrandId = brand.Id })).Value!;
        var material = (await new LecaloMaterialsClient(client).Create(new CreateLecaloMaterialRequest { Name = "Matte", Force = 120, Speed = 8 })).Value!;
        var plt = Encoding.ASCII.GetBytes("IN;PU0,0;PD100,0;PD100,100;PU0,0;");
        // The uploaded path becomes the membrane's CuttingFilePath, which ties these bytes to the
        // membrane for the download and print tests.
        var upload = await new FilesClient(client, new ServerFixture.BearerFactory()).UploadCutFileAsync(new MemoryStream(plt), "a1.plt", "application/octet-stream");
        var membrane = (await admin.CreateMembrane(new CreateLecaloMembraneRequest
            { Name = "Front", LecaloModelId = model.Id, CuttingFilePath = upload.Value!.Path, CuttingFileName = "a1.plt" })).Value!;
        return (client, category.Id, brand.Id, model.Id, membrane.Id, material.Id, plt);
    }

    [Fact]
    public async Task CatalogBrowsing_WalksDownToTheMembraneFileAndPreparesItForPrint()
    {
        var c = await Catalog();
        // The lower-case fragment phon must find Phones; other tests' categories share the name,
        // so a page of 100 is searched by id.
        Assert.Contains((await new LecaloCategoriesClient(c.Client).GetCategories("phon", pageSize: 100)).Items, x => x.Id == c.CategoryId);
        Assert.Equal(1, (await new LecaloCategoriesClient(c.Client).GetCategoryById(c.CategoryId)).BrandsCount);
        Assert.Equal(c.BrandId, (await new LecaloBrandsClient(c.Client).GetBrandsByCategoryId(c.CategoryId)).Items.Single().Id);
        Assert.Equal(c.ModelId, (await new LecaloModelsClient(c.Client).GetModelsByBrandId(c.BrandId)).Items.Single().Id);
        Assert.Equal(c.ModelId, (await new LecaloModelsClient(c.Client).GetModels("A1", categoryId: c.CategoryId)).Items.Single().Id);
        // The single upload gives the membrane a file count of 1.
        Assert.Equal(1, (await new LecaloMembranesClient(c.Client).GetMembranesByModelId(c.ModelId)).Items.Single().FilesCount);
        var detail = await new LecaloMembranesClient(c.Client).GetMembraneById(c.MembraneId);
        Assert.Equal("Acme", detail.LecaloBrandName);
        Assert.Contains(await new LecaloMaterialsClient(c.Client).GetList(), m => m.Id == c.MaterialId);

        var files = new LecaloMembraneFilesClient(c.Client);
        var file = (await files.GetFilesByMembraneId(c.MembraneId)).Items.Single();
        // The stream's bytes must equal the uploaded ones, with no error alongside.
        var (stream, error) = await files.Download(file.Id);
        Assert.Null(error);
        using (var copy = new MemoryStream()) { await stream!.CopyToAsync(copy); Assert.Equal(c.Plt, copy.ToArray()); }

        // Preparing with the material and size M yields an ASCII HPGL job whose payload is the
        // uploaded file unchanged. It also carries the material's force and speed (120, 8) and a
        // 200 by 300 mm sheet.
        var prepared = await files.PrepareForPrint(c.MembraneId, CutterIds.AlviNia, c.MaterialId, CutTypeId.M);
        Assert.Equal(WireFormat.AlviNiaHpglAscii, prepared.Job.WireFormat);
        Assert.Equal(c.Plt, prepared.Job.GetPayloadBytes());
        Assert.Equal((120, 8), (prepared.Force, prepared.Speed));
        Assert.Equal((200, 300), (prepared.Job.SheetWidthMm, prepared.Job.SheetHeightMm));

        // An unknown file id comes back as an error with status 404 instead of a stream.
        var (_, missing) = await files.Download(999_999);
        Assert.Equal(404, missing!.Status);
        // An error without a JSON body keeps its own status.
        var unrouted = _server.Client();
        unrouted.SetBaseUrl(_server.BaseUrl + "/nowhere");
        Assert.Equal(404, (await new LecaloMembraneFilesClient(unrouted).Download(file.Id)).error!.Status);
    }

    [Fact]
    public async Task CatalogAdmin_UpdateHideDeleteMaterialsAndImageUpload()
    {
        var c = await Catalog();
        var admin = new AdminCatalogClient(c.Client);
        // Hiding the membrane must drop it from the public list by model, and deleting the brand
        // must drop it from its category.
        Assert.True((await admin.UpdateModel(c.ModelId, new UpdateLecaloModelRequest { Name = "A2" })).Value);
        Assert.True((await admin.SetMembraneVisibility(c.MembraneId, false)).Succeeded);
        Assert.Empty((await new LecaloMembranesClient(c.Client).GetMembranesByModelId(c.ModelId)).Items);
        Assert.True((await admin.DeleteBrand(c.BrandId)).Succeeded);
        Assert.Empty((await new LecaloBrandsClient(c.Client).GetBrandsByCategoryId(c.CategoryId)).Items);

        var materials = new LecaloMaterialsClient(c.Client);
        // The update is read back through GetById (force 90) and through the admin list (name
        // Gloss).
        Assert.True((await materials.Update(c.MaterialId, new UpdateLecaloMaterialRequest { Name = "Gloss", Force = 90, Speed = 5 })).Value);
        Assert.Equal(90, (await materials.GetById(c.MaterialId)).Value!.Force);
        Assert.Contains((await materials.GetAdminList()).Value!, m => m.Name == "Gloss");
        Assert.True((await materials.Delete(c.MaterialId)).Succeeded);
        // After deletion, GetById fails with one error containing "not found" instead of returning
        // a value.
        Assert.Contains("not found", (await materials.GetById(c.MaterialId)).Errors.Single());

        // An image uploaded to the brands folder gets a path under that folder.
        var image = await new FilesClient(c.Client, new ServerFixture.BearerFactory()).UploadImageAsync(new MemoryStream([1, 2, 3]), "a.png", "image/png", "brands");
        Assert.StartsWith("brands/", image.Value!.Path);
    }

    [Fact]
    public async Task AgentsAndPrintJobs_RegisterFindPingCommandAndQueueAJob()
    {
        // SignIn returns the client, its token and the new user's id; the token is not needed
        // here.
        var (client, _, userId) = await _server.SignIn(Email());
        var agents = new AgentClient(client);
        var id = Guid.NewGuid();
        // Registering ties the desktop instance to the signed-in user, who must then show as its
        // owner, with the given display name, as online.
        Assert.True((await agents.Register(new RegisterDesktopRequest { AppInstanceId = id, MachineName = "PC", DisplayName = "Front desk" })).Value);
        var me = await agents.GetMe(id);
        Assert.Equal((userId, "Front desk", true), (me.OwnerUserId, me.DisplayName, me.IsOnline));
        Assert.Contains(await agents.ListAgents(), a => a.AppInstanceId == id);
        Assert.True((await agents.PingAgent(id)).Success);
        Assert.Equal("Online", (await agents.GetApplicationStatus(id)).Status);

        // Only known command names are accepted; Dance is refused with a failed result.
        Assert.True((await agents.SendCommand(new SendAgentCommandRequest { CommandName = AgentCommandNames.Ping, AppInstanceId = id })).Succeeded);
        Assert.False((await agents.SendCommand(new SendAgentCommandRequest { CommandName = "Dance", AppInstanceId = id })).Succeeded);

        var print = new PrintClient(client);
        // A new job starts Queued, while a job for an instance never registered is refused.
        var job = (await print.CreatePrintJob(new CreatePrintJobRequest { AppInstanceId = id, PrintRequest = new() { MembraneId = 1 } }, default)).Value!;
        Assert.Equal(PrintJobStatus.Queued, (await print.GetPrintJobStatus(job.JobId, default)).Value!.Status);
        Assert.False((await print.CreatePrintJob(new CreatePrintJobRequest { AppInstanceId = Guid.NewGuid() }, default)).Succeeded);
    }

    [Fact]
    public async Task AnalyticsAndDefectReasons_CountRecordedEventsByOutcome()
    {
        var (client, _, _) = await _server.SignIn(Email());
        var reasons = new DefectReasonsClient(client);
        var torn = (await reasons.Create(new CreateDefectReasonRequest { Name = "Torn", SortOrder = 1 })).Value!;
        var hidden = (await reasons.Create(new CreateDefectReasonRequest { Name = "Old" })).Value!;
        // Deactivating Old must hide it from the active list, while Torn stays readable by id.
        Assert.True((await reasons.Update(hidden.Id, new UpdateDefectReasonRequest { Name = "Old", IsActive = false })).Value);
        Assert.DoesNotContain(await reasons.GetActiveList(), r => r.Id == hidden.Id);
        Assert.Equal("Torn", (await reasons.GetById(torn.Id)).Value!.Name);

        var analytics = new AnalyticsClient(client);
        // The window starts one second back so that both events recorded just now fall inside it.
        var from = DateTime.UtcNow.AddSeconds(-1);
        await analytics.RecordPrintEvent(new RecordPrintEventRequest { MembraneName = "Front", Outcome = PrintEventOutcome.Completed, MaterialId = 1, MaterialName = "-" }, default);
        await analytics.RecordPrintEvent(new RecordPrintEventRequest { MembraneName = "Front", Outcome = PrintEventOutcome.Failed, DefectReasonId = torn.Id }, default);
        var summary = (await analytics.GetSummary(from, null, PrintAnalyticsOutcomeFilter.All)).Value!;
        // Two attempts with one completed give a success rate of 1 / 2 = 0.5.
        Assert.Equal((2, 1, 0.5), (summary.TotalAttempts, summary.CompletedCount, summary.SuccessRate));
        // Apart from the group shown as —, exactly one defect-reason group is expected, named
        // after the failed event's reason.
        Assert.Equal("Torn", summary.ByDefectReason.Single(r => r.Name != "—").Name);
        Assert.Equal(ZaltaRo.Contracts.Constants.PrintAnalyticsLabels.NoMaterial, summary.ByMaterial.Single().Name);
        // Filtering by Failed leaves only the one failed attempt.
        Assert.Equal(1, (await analytics.GetSummary(from, null, PrintAnalyticsOutcomeFilter.Failed)).Value!.TotalAttempts);
        Assert.True((await reasons.Delete(torn.Id)).Succeeded);
    }

    [Fact]
    public async Task ClientErrors_RecordedWithTheCallerAndFilteredByUser()
    {
        var (client, _, userId) = await _server.SignIn(Email());
        // Record returns true, and the admin query filtered by this user's id then sees exactly
        // this error.
        Assert.True((await new ClientErrorsClient(client).Record(new RecordClientErrorRequest { Message = "boom", Route = "/print" })).Value);
        var page = await new AdminClientErrorsClient(client).GetErrors(null, null, userId);
        Assert.Equal(("boom", 1), (page.Items.Single().Message, page.TotalCount));
    }

    [Fact]
    public async Task SupportTickets_OpenReplyAnswerAndClose()
    {
        var (client, _, userId) = await _server.SignIn(Email());
        var support = new SupportClient(client);
        var id = (await support.CreateTicket(new CreateSupportTicketRequest { Subject = "Cutter", Body = "It stops" })).Value;
        Assert.True((await support.AddMessage(id, new AddSupportMessageRequest { Body = "Still" })).Value);

        var admin = new AdminSupportClient(client);
        Assert.True((await admin.Reply(id, new AddSupportMessageRequest { Body = "Try again" })).Value);
        Assert.Equal(id, (await admin.GetTickets(SupportTicketStatus.Answered, userId, null, null)).Items.Single().Id);
        // Three messages in order: the opening body, the user's follow-up and the admin reply.
        Assert.Equal(3, (await support.GetTicket(id)).Value!.Messages.Count);
        // Closing sets Closed, so the user's own list filtered by Closed holds just this ticket;
        // the admin status PATCH then reopens it.
        Assert.True((await support.CloseTicket(id)).Value);
        Assert.Single((await support.GetMyTickets(SupportTicketStatus.Closed)).Items);
        Assert.True((await admin.UpdateStatus(id, new UpdateSupportTicketStatusRequest { Status = SupportTicketStatus.Open })).Value);
        Assert.Equal(SupportTicketStatus.Open, (await admin.GetTicket(id)).Value!.Status);
    }

    [Fact]
    public async Task SupportedDevicesAndCutters_CatalogGroupsDevicesAndCalibrationFitsTheSheet()
    {
        var client = _server.Client();
        var admin = new AdminSupportedDevicesClient(client);
        var maker = (await admin.CreateManufacturer(new CreateSupportedDeviceManufacturerRequest { Name = "AlviNia" })).Value!;
        var device = (await admin.CreateDevice(new CreateSupportedDeviceRequest { ManufacturerId = maker.Id, Model = "X1", Protocol = CutterIds.AlviNia })).Value!;
        Assert.False((await admin.CreateDevice(new CreateSupportedDeviceRequest { ManufacturerId = maker.Id, Model = "X2", Protocol = "fax" })).Succeeded);
        // The admin device list fills ManufacturerName by looking up the device's manufacturer id.
        Assert.Equal("AlviNia", (await admin.GetDevices()).Value!.Single(d => d.Id == device.Id).ManufacturerName);

        // The public catalog groups devices under their manufacturer, and each device's protocol
        // display name comes from CutterProtocolLabels.
        var group = (await new SupportedDevicesClient(client).GetCatalog()).Value!.Manufacturers.Single(m => m.Id == maker.Id);
        Assert.Equal("AlviNia", group.Devices.Single().ProtocolDisplayName);

        var cutters = new CuttersClient(client);
        // The cutters list must match the protocol ids known to CutterProtocolLabels, in the same
        // order.
        Assert.Equal(CutterProtocolLabels.AllProtocolIds, (await cutters.ListAsync()).Select(c => c.Id));
        // Calibration for size XS is expected to preview a 7200 by 3400 sheet and to produce an
        // ASCII HPGL job.
        var calibration = await cutters.PrepareCalibrationAsync(new PrepareCalibrationRequest { CutterId = CutterIds.AlviNia, CutTypeId = CutTypeId.XS });
        Assert.Equal((7200, 3400), (calibration.Preview.SheetMoWidth, calibration.Preview.SheetMoHeight));
        Assert.Equal(WireFormat.AlviNiaHpglAscii, calibration.Job.WireFormat);
    }

    [Fact]
    public async Task UserAdministration_ListSearchRoleProfilePasswordDelete()
    {
        var email = Email();
        var (client, _, userId) = await _server.SignIn(email);
        var admin = new AdminUsersClient(client);
        // A page of 1000 is used because every test adds users to the shared server.
        Assert.Contains((await admin.GetUsers(1, 1000)).Items, u => u.Id == userId);
        // The first 12 characters of the GUID-based address must match only this user.
        Assert.Equal(userId, (await admin.SearchUsers(email[..12])).Value!.Single().Id);
        // Manager may be assigned through this call, but SuperAdmin may not.
        Assert.True((await admin.AssignRole(userId, new AssignUserRoleRequest { Role = RoleNames.Manager })).Value);
        Assert.False((await admin.AssignRole(userId, new AssignUserRoleRequest { Role = RoleNames.SuperAdmin })).Succeeded);
        Assert.True((await admin.UpdateUser(userId, new AdminUpdateUserRequest { Department = "Sales" })).Value);
        var me = await new UsersClient(client).GetCurrentUser();
        Assert.Equal((RoleNames.Manager, "Sales"), (me.Role, me.Department));
        // A password without digits is refused; Newpass2 is accepted and must then work for a
        // fresh login.
        Assert.False((await admin.SetPassword(userId, new AdminSetUserPasswordRequest { NewPassword = "nodigits" })).Succeeded);
        Assert.True((await admin.SetPassword(userId, new AdminSetUserPasswordRequest { NewPassword = "Newpass2" })).Value);
        Assert.NotNull(await new AuthClient(_server.Client()).Login(new LoginRequest { Email = email, Password = "Newpass2" }));
        // After deletion the old token no longer resolves to a user, so GetCurrentUser returns
        // null.
        Assert.True((await admin.DeleteUser(userId)).Value);
        Assert.Null(await new UsersClient(client).GetCurrentUser());
    }

    [Fact]
    public async Task Organization_DirectorLocationsInvitationsAndStaff()
    {
        var anon = new OrganizationClient(_server.Client());
        var email = Email();
        // Registering a director creates the user and a company, whose id is read from the result;
        // the director then logs in to act on it.
        var director = (await anon.RegisterDirector(new RegisterDirectorRequest { Email = email, Password = "Secret1", CompanyName = "Cuts Ltd" })).Value!;
        var token = (await new AuthClient(_server.Client()).Login(new LoginRequest { Email = email, Password = "Secret1" })).Token;
        var org = new OrganizationClient(_server.Client(token));
        var companyId = director.CompanyId!.Value;
        Assert.Equal("Cuts Ltd", (await org.GetOrgMe()).Value!.Name);

        var main = (await org.CreateLocation(companyId, new CreateLocationRequest { Name = "Main" })).Value!;
        var second = (await org.CreateLocation(companyId, new CreateLocationRequest { Name = "Mall" })).Value!;
        // The company's first location becomes the default, and switching to the second must leave
        // exactly one default.
        Assert.True(main.IsDefault);
        Assert.True((await org.SetDefaultLocation(second.Id)).Value);
        Assert.Equal(second.Id, (await org.GetLocations()).Value!.Single(l => l.IsDefault).Id);

        // The invitation is previewed and accepted anonymously by its token; accepting creates a
        // user who is then the only one at the invited location.
        var invite = (await org.CreateInvitation(new CreateUserInvitationRequest { Email = Email(), LocationId = main.Id })).Value!;
        Assert.Equal("Cuts Ltd", (await anon.GetInvitePreview(invite.Token)).Value!.CompanyName);
        var operatorUser = (await anon.AcceptInvite(new AcceptInviteRequest { Token = invite.Token, Password = "Secret1" })).Value!;
        Assert.Equal(operatorUser.Id, (await org.GetLocationUsers(main.Id)).Value!.Single().UserId);

        // The new user is made a location manager, unmade, then removed from the organization,
        // leaving the director as its only user.
        Assert.True((await org.AssignLocationManager(main.Id, new AssignLocationManagerRequest { UserId = operatorUser.Id })).Value);
        Assert.True((await org.RemoveLocationManager(main.Id, operatorUser.Id)).Value);
        Assert.True((await org.RemoveOrgUser(operatorUser.Id)).Value);
        Assert.Single((await org.GetOrgUsers()).Value!);

        var companies = (await org.GetCompanies()).Value!;
        // The company list must name the director by email.
        Assert.Equal(email, companies.Single(c => c.Id == companyId).DirectorEmail);
    }

    [Fact]
    public async Task Finance_OverridesResolveSuggestSellAndCountRevenue()
    {
        var email = Email();
        var director = (await new OrganizationClient(_server.Client()).RegisterDirector(new RegisterDirectorRequest { Email = email, Password = "Secret1", CompanyName = "Film" })).Value!;
        var client = _server.Client((await new AuthClient(_server.Client()).Login(new LoginRequest { Email = email, Password = "Secret1" })).Token);
        var location = (await new OrganizationClient(client).CreateLocation(director.CompanyId!.Value, new CreateLocationRequest { Name = "Kiosk" })).Value!;

        var finance = new FinanceClient(client);
        // A size S product with base price 500 gets a company override of 400 and a location
        // override of 300. Resolving for the location is expected to give 300, while still
        // reporting the 400 override and the 500 base.
        var global = (await finance.CreateFilmProduct(new CreateFilmProductRequest { Name = "S film", SheetSize = CutTypeId.S, BasePrice = 500 })).Value!;
        var own = (await finance.CreateCompanyFilmProduct(new CreateFilmProductRequest { Name = "S own", SheetSize = CutTypeId.S, BasePrice = 450 })).Value!;
        Assert.True((await finance.UpsertCompanyPrice(new UpsertFilmProductPriceOverrideRequest { ProductId = global.Id, Price = 400 })).Value);
        Assert.True((await finance.UpsertLocationPrice(location.Id, new UpsertFilmProductPriceOverrideRequest { ProductId = global.Id, Price = 300 })).Value);

        var prices = (await finance.GetResolvedPrices(locationId: location.Id)).Value!;
        var resolved = prices.Single(p => p.ProductId == global.Id);
        Assert.Equal((300m, 400m, 500m), (resolved.EffectivePrice, resolved.CompanyOverridePrice!.Value, resolved.BasePrice));
        // The company's own product is listed as editable.
        Assert.Contains((await finance.GetCompanyFilmProducts()).Value!, p => p.Id == own.Id && p.IsEditable);

        // For size AUTO at this location, the suggestion is expected to be the global product at
        // its resolved 300, not the company's own product at 450.
        var suggestion = (await finance.SuggestSale(new SuggestFilmSaleRequest { LocationId = location.Id, CutTypeId = CutTypeId.AUTO })).Value!;
        Assert.Equal((global.Id, 300m), (suggestion.SuggestedProductId!.Value, suggestion.SuggestedAmount!.Value));

        var from = DateTime.UtcNow.AddSeconds(-1);
        Assert.Equal(FilmSaleStatus.Confirmed, (await finance.ConfirmSale(new ConfirmFilmSaleRequest { LocationId = location.Id, ProductId = global.Id, Amount = 300 })).Value!.Status);
        await finance.RecordUnpaidSale(new RecordUnpaidFilmSaleRequest { LocationId = location.Id, ProductId = own.Id, Amount = 450 });
        // A rejection citing an unknown defect reason fails and adds nothing to the revenue below.
        Assert.False((await finance.RejectSale(new RejectFilmSaleRequest { LocationId = location.Id, DefectReasonId = 999_999 })).Succeeded);
        var revenue = (await finance.GetRevenue(from, null, location.Id)).Value!;
        // Revenue counts only the confirmed 300 sale; the unpaid one is counted apart as one sale
        // worth 450. The director made both, and with no full name given, the email is the only
        // per-user name.
        Assert.Equal((300m, 1, 1, 450m), (revenue.TotalRevenue, revenue.ConfirmedSalesCount, revenue.UnpaidSalesCount, revenue.UnpaidAmount));
        Assert.Equal(email, revenue.ByUser.Single().Name);
    }

    [Fact]
    public async Task ApiClient_NonResultFailureGivesNullAndRaisesOnErrorWithTheBody()
    {
        // A missing category through a method whose return type is not a Result gives null.
        // OnError is raised once, with status 404 and the error text read from the body.
        var client = _server.Client();
        var errors = new List<ErrorClientEventArgs>();
        client.OnError += (_, e) => errors.Add(e);
        Assert.Null(await new LecaloCategoriesClient(client).GetCategoryById(999_999));
        Assert.Equal(404, errors.Single().StatusCode);
        Assert.Equal("Category not found.", errors.Single().ErrorResponse!.Errors.Single());
    }

    [Fact]
    public async Task ApiClient_AuthorizationHeaderGetsOneBearerPrefix()
    {
        // The header carries a lower-case bearer with leading spaces, and the call must still
        // authenticate as the signed-in user.
        var (_, token, userId) = await _server.SignIn(Email());
        var me = await _server.Client().Request<Dictionary<string, object>, UserDto>(MethodEnum.Get, "api/user/me",
            headers: new Dictionary<string, string> { ["Authorization"] = "  bearer " + token });
        Assert.Equal(userId, me!.Id);
    }

    [Fact]
    public async Task ApiClient_TransportFailureBecomesResultFailure()
    {
        // Nothing is expected to answer on this loopback port, and the 50 ms token also bounds the
        // wait. Because the response type is Result<bool>, the failure comes back as a failed
        // result rather than null, and OnError fires once.
        var client = new ApiClient(new ServerFixture.BearerFactory());
        client.SetBaseUrl("http://127.0.0.1:1");
        var errors = 0;
        client.OnError += (_, _) => errors++;
        var result = await client.Request<Dictionary<string, object>, Result<bool>>(MethodEnum.Get, "api/x", cancellationToken: new CancellationTokenSource(50).Token);
        Assert.False(result!.Succeeded);
        Assert.Equal(1, errors);
    }
}
