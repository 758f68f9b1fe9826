// Stand-in for the ZaltaRo back-end server: support tickets and the supported devices catalog.
using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Requests;

namespace ZaltaRo.Server;

public static partial class StubServer
{
    private static void MapSupport(WebApplication app, Store db)
    {
        PagedResult<SupportTicketListItemDto> Tickets(Func<SupportTicketDetailDto, bool> filter, int? pageNumber, int? pageSize) =>
            Page(db.Tickets.Values.Where(filter).OrderByDescending(t => t.UpdatedAt).Select(t => new SupportTicketListItemDto
                { Id = t.Id, UserId = t.UserId, UserEmail = t.UserEmail, Subject = t.Subject, Status = t.Status, CreatedAt = t.CreatedAt, UpdatedAt = t.UpdatedAt }),
                pageNumber, pageSize ?? 20);
        SupportTicketDetailDto? Own(int id, HttpContext context) =>
            db.Tickets.TryGetValue(id, out var t) && t.UserId == db.Caller(context)?.Id ? t : null;
        IResult Reply(SupportTicketDetailDto? ticket, int userId, string body, bool fromSupport)
        {
            if (ticket == null) return Missing("Ticket");
            ticket.Messages = [.. ticket.Messages, new SupportTicketMessageDto { UserId = userId, IsFromSupport = fromSupport, Body = body, CreatedAt = DateTime.UtcNow }];
            ticket.Status = fromSupport ? SupportTicketStatus.Answered : SupportTicketStatus.Open;
            ticket.UpdatedAt = DateTime.UtcNow;
            return Ok(true);
        }

        app.MapGet("api/support/tickets", (SupportTicketStatus? status, int? pageNumber, int? pageSize, HttpContext context) =>
            db.Caller(context) is { } user ? Results.Ok(Tickets(t => t.UserId == user.Id && (status == null || t.Status == status), pageNumber, pageSize)) : Unauthorized());
        app.MapPost("api/support/tickets", (CreateSupportTicketRequest r, HttpContext context) =>
        {
            if (db.Caller(context) is not { } user) return Unauthorized();
            var now = DateTime.UtcNow;
            var ticket = Add(db, db.Tickets, id => new SupportTicketDetailDto
            {
                Id = id, UserId = user.Id, UserEmail = user.Email, Subject = r.Subject, Status = SupportTicketStatus.Open, CreatedAt = now, UpdatedAt = now,
                Messages = [new SupportTicketMessageDto { UserId = user.Id, Body = r.Body, CreatedAt = now }]
            });
            return Ok(ticket.Id);
        });
        app.MapGet("api/support/tickets/{id:int}", (int id, HttpContext context) => Own(id, context) is { } t ? Ok(t) : Missing("Ticket"));
        app.MapPost("api/support/tickets/{id:int}/messages", (int id, AddSupportMessageRequest r, HttpContext context) =>
            Reply(Own(id, context), db.Caller(context)?.Id ?? 0, r.Body, false));
        app.MapPost("api/support/tickets/{id:int}/close", (int id, HttpContext context) =>
        {
            if (Own(id, context) is not { } t) return Missing("Ticket");
            t.Status = SupportTicketStatus.Closed;
            t.UpdatedAt = DateTime.UtcNow;
            return Ok(true);
        });

        app.MapGet("api/admin/support/tickets", (SupportTicketStatus? status, int? userId, DateTime? from, DateTime? to, int? pageNumber, int? pageSize) =>
            Results.Ok(Tickets(t => (status == null || t.Status == status) && (userId == null || t.UserId == userId) && InRange(t.CreatedAt, from, to), pageNumber, pageSize)));
        app.MapGet("api/admin/support/tickets/{id:int}", (int id) => db.Tickets.TryGetValue(id, out var t) ? Ok(t) : Missing("Ticket"));
        app.MapPost("api/admin/support/tickets/{id:int}/messages", (int id, AddSupportMessageRequest r, HttpContext context) =>
            Reply(db.Tickets.GetValueOrDefault(id), db.Caller(context)?.Id ?? 0, r.Body, true));
        app.MapMethods("api/admin/support/tickets/{id:int}/status", ["PATCH"], (int id, UpdateSupportTicketStatusRequest r) =>
            Edit(db.Tickets, id, "Ticket", t => { t.Status = r.Status; t.UpdatedAt = DateTime.UtcNow; }));

        // Supported devices
        IResult? CheckDevice(int manufacturerId, string protocol) =>
            !db.Manufacturers.ContainsKey(manufacturerId) ? Missing("Manufacturer")
            : !CutterProtocolLabels.IsValid(protocol) ? Bad($"Unknown protocol '{protocol}'.") : null;
        app.MapGet("api/supported-devices", () => Ok(new SupportedDevicesCatalogDto
        {
            Manufacturers = db.Manufacturers.Values.OrderBy(m => m.SortOrder).Select(m => new SupportedDeviceManufacturerGroupDto
            {
                Id = m.Id, Name = m.Name,
                Devices = db.Devices.Values.Where(d => d.ManufacturerId == m.Id).OrderBy(d => d.SortOrder).Select(d => new SupportedDevicePublicDto
                {
                    Id = d.Id, Model = d.Model, Protocol = d.Protocol, ProtocolDisplayName = CutterProtocolLabels.GetDisplayName(d.Protocol),
                    ImagePath = d.ImagePath, AdditionalInfo = d.AdditionalInfo, SupportStatus = d.SupportStatus
                }).ToList()
            }).ToList()
        }));
        app.MapGet("api/admin/supported-device-manufacturers", () =>
            Ok<IReadOnlyList<SupportedDeviceManufacturerDto>>(db.Manufacturers.Values.OrderBy(m => m.SortOrder).ToList()));
        app.MapPost("api/admin/supported-device-manufacturers", (CreateSupportedDeviceManufacturerRequest r) =>
            Ok(Add(db, db.Manufacturers, id => new SupportedDeviceManufacturerDto { Id = id, Name = r.Name, SortOrder = r.SortOrder })));
        app.MapPut("api/admin/supported-device-manufacturers/{id:int}", (int id, UpdateSupportedDeviceManufacturerRequest r) =>
            Edit(db.Manufacturers, id, "Manufacturer", m => (m.Name, m.SortOrder) = (r.Name, r.SortOrder)));
        app.MapDelete("api/admin/supported-device-manufacturers/{id:int}", (int id) =>
            Done(db.Manufacturers.Remove(id), "Manufacturer"));
        app.MapGet("api/admin/supported-devices", () => Ok<IReadOnlyList<SupportedDeviceDto>>(db.Devices.Values.OrderBy(d => d.SortOrder).Select(d => new SupportedDeviceDto
        {
            Id = d.Id, ManufacturerId = d.ManufacturerId, ManufacturerName = db.Manufacturers.GetValueOrDefault(d.ManufacturerId)?.Name ?? string.Empty,
            Model = d.Model, Protocol = d.Protocol, ImagePath = d.ImagePath, AdditionalInfo = d.AdditionalInfo, SortOrder = d.SortOrder, SupportStatus = d.SupportStatus
        }).ToList()));
        app.MapPost("api/admin/supported-devices", (CreateSupportedDeviceRequest r) => CheckDevice(r.ManufacturerId, r.Protocol)
            ?? Ok(Add(db, db.Devices, id => new SupportedDeviceDetailDto
            {
                Id = id, ManufacturerId = r.ManufacturerId, Model = r.Model, Protocol = r.Protocol, ImagePath = r.ImagePath,
                AdditionalInfo = r.AdditionalInfo, SortOrder = r.SortOrder, SupportStatus = r.SupportStatus
            })));
        app.MapPut("api/admin/supported-devices/{id:int}", (int id, UpdateSupportedDeviceRequest r) => CheckDevice(r.ManufacturerId, r.Protocol)
            ?? Edit(db.Devices, id, "Device", d => (d.ManufacturerId, d.Model, d.Protocol, d.ImagePath, d.AdditionalInfo, d.SortOrder, d.SupportStatus) =
                (r.ManufacturerId, r.Model, r.Protocol, r.ImagePath, r.AdditionalInfo, r.SortOrder, r.SupportStatus)));
        app.MapDelete("api/admin/supported-devices/{id:int}", (int id) => Done(db.Devices.Remove(id), "Device"));
    }
}
