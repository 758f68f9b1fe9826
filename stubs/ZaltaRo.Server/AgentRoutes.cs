// Stand-in for the ZaltaRo back-end server: agents, print jobs, analytics, defect reasons, client errors.
using ZaltaRo.Contracts.AgentCommands;
using ZaltaRo.Contracts.AgentCommands.Commands.GetApplicationStatus;
using ZaltaRo.Contracts.Constants;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Requests;

namespace ZaltaRo.Server;

public static partial class StubServer
{
    /// <summary>An agent counts as online when it was seen within this time.</summary>
    private static readonly TimeSpan OnlineWindow = TimeSpan.FromMinutes(2);

    private static void MapAgents(WebApplication app, Store db)
    {
        AgentSummary Summary(AgentRecord a) => new()
        {
            Id = a.Id, OwnerUserId = a.OwnerUserId, AppInstanceId = a.AppInstanceId, MachineName = a.MachineName, DisplayName = a.DisplayName,
            AppVersion = a.AppVersion, IsOnline = a.LastSeenAt > DateTime.UtcNow - OnlineWindow, LocationId = a.LocationId,
            LocationName = a.LocationId is { } l ? db.Locations.GetValueOrDefault(l)?.Name : null, LastSeenAt = a.LastSeenAt,
            OwnerDisplayName = db.Users.GetValueOrDefault(a.OwnerUserId)?.FullName
        };

        app.MapPost("api/agent/register", (RegisterDesktopRequest r, HttpContext context) =>
        {
            if (db.Caller(context) is not { } user) return Unauthorized();
            var agent = db.Agents.GetValueOrDefault(r.AppInstanceId) ?? new AgentRecord { Id = db.NextId(), AppInstanceId = r.AppInstanceId };
            (agent.OwnerUserId, agent.MachineName, agent.DisplayName, agent.AppVersion, agent.LocationId, agent.LastSeenAt) =
                (user.Id, r.MachineName, r.DisplayName, r.AppVersion, r.LocationId, DateTime.UtcNow);
            db.Agents[r.AppInstanceId] = agent;
            return Ok(true);
        });
        app.MapGet("api/agent/locations", (HttpContext context) => db.Caller(context) is not { } user ? Unauthorized()
            : Ok<IReadOnlyList<LocationDto>>(db.Locations.Values.Where(l => l.CompanyId == user.CompanyId).Select(ToLocation).ToList()));
        app.MapGet("api/agent/list", () => Results.Ok(db.Agents.Values.Select(Summary).ToList()));
        app.MapGet("api/agent/me", (Guid appInstanceId, HttpContext context) =>
        {
            if (db.Caller(context) is null) return Unauthorized();
            if (!db.Agents.TryGetValue(appInstanceId, out var agent)) return Missing("Agent");
            agent.LastSeenAt = DateTime.UtcNow;
            return Results.Ok(Summary(agent));
        });
        app.MapGet("api/agent/status", (Guid appInstanceId) => db.Agents.TryGetValue(appInstanceId, out var agent)
            ? Results.Ok(new GetApplicationStatusResponse
            {
                Status = Summary(agent).IsOnline ? "Online" : "Offline",
                DisplayText = agent.DisplayName,
                Message = $"{agent.Commands.Count} command(s) sent"
            })
            : Missing("Agent"));
        app.MapGet("api/agent/ping", (Guid appInstanceId) =>
        {
            if (!db.Agents.TryGetValue(appInstanceId, out var agent)) return Missing("Agent");
            var online = Summary(agent).IsOnline;
            return Results.Ok(new AgentPingResultDto { Success = online, DisplayText = online ? "Online" : "Offline" });
        });
        app.MapPost("api/agent/command", (SendAgentCommandRequest r) =>
        {
            if (r.CommandName is not (AgentCommandNames.Ping or AgentCommandNames.ShowMessage or AgentCommandNames.PrintLecaloFile or AgentCommandNames.GetApplicationStatus))
                return Bad($"Unknown command '{r.CommandName}'.");
            var agent = r.AppInstanceId is { } id ? db.Agents.GetValueOrDefault(id) : null;
            if (agent == null) return Missing("Agent");
            agent.Commands.Add(r);
            return Ok(true);
        });

        app.MapPost("api/print/jobs", (CreatePrintJobRequest r) =>
        {
            if (!db.Agents.TryGetValue(r.AppInstanceId, out var agent)) return Missing("Agent");
            var now = DateTime.UtcNow;
            var job = new PrintJobDto { JobId = Guid.NewGuid(), AppInstanceId = r.AppInstanceId, Status = PrintJobStatus.Queued, CreatedAt = now, UpdatedAt = now };
            agent.Commands.Add(new SendAgentCommandRequest { CommandName = AgentCommandNames.PrintLecaloFile, Payload = r.PrintRequest, AppInstanceId = r.AppInstanceId });
            return Ok(db.PrintJobs[job.JobId] = job);
        });
        app.MapGet("api/print/jobs/{jobId:guid}", (Guid jobId) => db.PrintJobs.TryGetValue(jobId, out var job) ? Ok(job) : Missing("Print job"));

        // Analytics
        app.MapPost("api/analytics/print-events", (RecordPrintEventRequest r, HttpContext context) =>
        {
            db.PrintEvents.Add((db.NextId(), DateTime.UtcNow, db.Caller(context)?.Id, r));
            return Ok(true);
        });
        app.MapGet("api/analytics/summary", (PrintAnalyticsOutcomeFilter? outcome, DateTime? from, DateTime? to, int? companyId, int? locationId) =>
        {
            var events = db.PrintEvents.Where(e => InRange(e.At, from, to)
                && (locationId == null || e.Event.LocationId == locationId)
                && (companyId == null || (e.Event.LocationId is { } l && db.Locations.GetValueOrDefault(l)?.CompanyId == companyId))
                && (outcome is null or PrintAnalyticsOutcomeFilter.All
                    || (outcome == PrintAnalyticsOutcomeFilter.Completed) == (e.Event.Outcome == PrintEventOutcome.Completed))).ToList();
            List<CountByNameDto> By(Func<RecordPrintEventRequest, string?> key) => events.GroupBy(e => key(e.Event) ?? "—")
                .Select(g => new CountByNameDto { Name = g.Key, Count = g.Count() }).OrderByDescending(c => c.Count).ToList();
            int completed = events.Count(e => e.Event.Outcome == PrintEventOutcome.Completed);
            return Ok(new PrintAnalyticsSummaryDto
            {
                TotalAttempts = events.Count,
                CompletedCount = completed,
                FailedCount = events.Count - completed,
                SuccessRate = events.Count == 0 ? 0 : (double)completed / events.Count,
                ByMaterial = By(e => PrintAnalyticsLabels.MaterialDisplayName(e.MaterialId, e.MaterialName)),
                ByAgent = By(e => e.AppInstanceId is { } a ? db.Agents.GetValueOrDefault(a)?.DisplayName : null),
                ByUser = events.GroupBy(e => e.UserId is { } u && db.Users.TryGetValue(u, out var user) ? PrintAnalyticsLabels.UserDisplayName(user.FullName, null, user.Email) : "—")
                    .Select(g => new CountByNameDto { Name = g.Key, Count = g.Count() }).ToList(),
                ByLocation = By(e => e.LocationId is { } l ? db.Locations.GetValueOrDefault(l)?.Name : PrintAnalyticsLabels.NoLocation),
                ByMembrane = By(e => e.MembraneName),
                ByDefectReason = By(e => e.DefectReasonId is { } d ? db.DefectReasons.GetValueOrDefault(d)?.Name : null),
                ByDay = events.GroupBy(e => e.At.Date).OrderBy(g => g.Key)
                    .Select(g => new TimeSeriesPointDto { Date = g.Key, TotalCount = g.Count(), CompletedCount = g.Count(e => e.Event.Outcome == PrintEventOutcome.Completed) }).ToList(),
                Recent = events.OrderByDescending(e => e.At).Take(20).Select(e => new PrintEventListItemDto
                {
                    Id = e.Id, MembraneName = e.Event.MembraneName ?? string.Empty, MaterialName = e.Event.MaterialName, ModelName = e.Event.ModelName,
                    Outcome = e.Event.Outcome, Source = e.Event.Source, SourceDisplayName = PrintAnalyticsLabels.SourceDisplayName(e.Event.Source),
                    ErrorMessage = e.Event.ErrorMessage, DefectReasonId = e.Event.DefectReasonId, StartedAt = e.Event.StartedAt ?? e.At, CompletedAt = e.Event.CompletedAt ?? e.At
                }).ToList()
            });
        });

        // Defect reasons
        app.MapGet("api/defect-reasons", () => Results.Ok(db.DefectReasons.Values.Where(d => d.IsActive).OrderBy(d => d.SortOrder)
            .Select(d => new DefectReasonDto { Id = d.Id, Name = d.Name }).ToList()));
        app.MapGet("api/admin/defect-reasons", () => Ok<IReadOnlyList<DefectReasonDetailDto>>(db.DefectReasons.Values.OrderBy(d => d.SortOrder).ToList()));
        app.MapGet("api/admin/defect-reasons/{id:int}", (int id) => db.DefectReasons.TryGetValue(id, out var d) ? Ok(d) : Missing("Defect reason"));
        app.MapPost("api/admin/defect-reasons", (CreateDefectReasonRequest r) => Ok(Add(db, db.DefectReasons, id => new DefectReasonDetailDto
            { Id = id, Name = r.Name, Description = r.Description, IsActive = r.IsActive, SortOrder = r.SortOrder })));
        app.MapPut("api/admin/defect-reasons/{id:int}", (int id, UpdateDefectReasonRequest r) => Edit(db.DefectReasons, id, "Defect reason", d =>
            (d.Name, d.Description, d.IsActive, d.SortOrder) = (r.Name, r.Description, r.IsActive, r.SortOrder)));
        app.MapDelete("api/admin/defect-reasons/{id:int}", (int id) => Done(db.DefectReasons.Remove(id), "Defect reason"));

        // Client errors
        app.MapPost("api/client-errors", (RecordClientErrorRequest r, HttpContext context) =>
        {
            var user = db.Caller(context);
            db.ClientErrors.Add(new ClientErrorListItemDto
            {
                Id = db.NextId(), CreatedAt = DateTime.UtcNow, UserId = user?.Id, UserEmail = user?.Email, UserFullName = user?.FullName,
                Message = r.Message, ExceptionType = r.ExceptionType, StackTrace = r.StackTrace, Route = r.Route,
                ComponentType = r.ComponentType, UserAgent = r.UserAgent, AppVersion = r.AppVersion
            });
            return Ok(true);
        });
        app.MapGet("api/admin/client-errors", (int? pageNumber, int? pageSize, DateTime? from, DateTime? to, int? userId) =>
            Results.Ok(Page(db.ClientErrors.Where(e => InRange(e.CreatedAt, from, to) && (userId == null || e.UserId == userId))
                .OrderByDescending(e => e.CreatedAt), pageNumber, pageSize ?? 20)));
    }
}
