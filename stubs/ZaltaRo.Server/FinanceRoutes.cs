// Stand-in for the ZaltaRo back-end server: film products, price overrides, sales and revenue.
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Requests;

namespace ZaltaRo.Server;

public static partial class StubServer
{
    private static void MapFinance(WebApplication app, Store db)
    {
        FilmProductListItemDto Item(FilmProductDto p, int? editorCompanyId) => new()
        {
            Id = p.Id, Name = p.Name, SheetSize = p.SheetSize, MaterialId = p.MaterialId, MaterialName = p.MaterialName, Color = p.Color,
            Variants = p.Variants, BasePrice = p.BasePrice, IsActive = p.IsActive, CompanyId = p.CompanyId, CompanyName = p.CompanyName,
            IsEditable = editorCompanyId == null || p.CompanyId == editorCompanyId
        };
        FilmProductDto Product(int? companyId, CreateFilmProductRequest r) => Add(db, db.FilmProducts, id => Apply(new FilmProductDto { Id = id, CompanyId = companyId,
            CompanyName = companyId is { } c ? db.Companies.GetValueOrDefault(c)?.Name : null }, r.Code, r.Name, r.SheetSize, r.MaterialId, r.Variants, r.Color, r.BasePrice, r.Currency, r.IsActive, r.SortOrder));
        FilmProductDto Apply(FilmProductDto p, string? code, string name, CutTypeId size, int? materialId, IReadOnlyList<MembraneVariant> variants,
            FilmProductColor? color, decimal price, string currency, bool active, int sortOrder)
        {
            (p.Code, p.Name, p.SheetSize, p.MaterialId, p.Variants, p.Color) = (code, name, size, materialId, variants, color);
            (p.BasePrice, p.Currency, p.IsActive, p.SortOrder) = (price, currency, active, sortOrder);
            p.MaterialName = materialId is { } m ? db.Materials.GetValueOrDefault(m)?.Name : null;
            return p;
        }
        IResult Update(int id, UpdateFilmProductRequest r, int? companyId) => db.FilmProducts.TryGetValue(id, out var p) && (companyId == null || p.CompanyId == companyId)
            ? Ok(Apply(p, r.Code, r.Name, r.SheetSize, r.MaterialId, r.Variants, r.Color, r.BasePrice, r.Currency, r.IsActive, r.SortOrder) != null)
            : Missing("Film product");
        IEnumerable<FilmProductDto> Products(bool? activeOnly, Func<FilmProductDto, bool> scope) =>
            db.FilmProducts.Values.Where(p => scope(p) && (activeOnly != true || p.IsActive)).OrderBy(p => p.SortOrder);

        // Effective price: the location's override, else the company's, else the base price.
        List<ResolvedFilmProductPriceDto> Resolve(int? companyId, int? locationId) =>
            Products(true, p => p.CompanyId == null || p.CompanyId == companyId).Select(p =>
            {
                decimal? company = db.PriceOverrides.TryGetValue((p.Id, companyId, null), out var c) && companyId != null ? c : null;
                decimal? location = locationId != null && db.PriceOverrides.TryGetValue((p.Id, null, locationId), out var l) ? l : null;
                return new ResolvedFilmProductPriceDto
                {
                    ProductId = p.Id, Name = p.Name, SheetSize = p.SheetSize, MaterialId = p.MaterialId, MaterialName = p.MaterialName, Color = p.Color,
                    Variants = p.Variants, Currency = p.Currency, BasePrice = p.BasePrice, CompanyOverridePrice = company, LocationOverridePrice = location,
                    EffectivePrice = location ?? company ?? p.BasePrice
                };
            }).ToList();
        int? CompanyOf(int? locationId) => locationId is { } l ? db.Locations.GetValueOrDefault(l)?.CompanyId : null;
        IResult Upsert(int? companyId, int? locationId, UpsertFilmProductPriceOverrideRequest r)
        {
            if (!db.FilmProducts.ContainsKey(r.ProductId)) return Missing("Film product");
            db.PriceOverrides[(r.ProductId, companyId, locationId)] = r.Price;
            return Ok(true);
        }
        IResult Sale(HttpContext context, int locationId, int? productId, decimal amount, FilmSaleStatus status, Guid? printJobId, string? note, int? defectReasonId)
        {
            if (!db.Locations.ContainsKey(locationId)) return Missing("Location");
            if (productId is { } p && !db.FilmProducts.ContainsKey(p)) return Missing("Film product");
            if (defectReasonId is { } d && !db.DefectReasons.ContainsKey(d)) return Missing("Defect reason");
            var now = DateTime.UtcNow;
            var sale = new FilmSaleDto
            {
                Id = db.NextId(), LocationId = locationId, ProductId = productId, Amount = amount, Status = status, PrintJobId = printJobId,
                DefectReasonId = defectReasonId, Note = note, CreatedAt = now, ConfirmedAt = status == FilmSaleStatus.Confirmed ? now : null
            };
            db.Sales.Add((sale, db.Caller(context)?.Id));
            return Ok(sale);
        }

        app.MapGet("api/admin/film-products", (bool? activeOnly) =>
            Ok<IReadOnlyList<FilmProductListItemDto>>(Products(activeOnly, _ => true).Select(p => Item(p, null)).ToList()));
        app.MapGet("api/admin/film-products/{id:int}", (int id) => db.FilmProducts.TryGetValue(id, out var p) ? Ok(p) : Missing("Film product"));
        app.MapPost("api/admin/film-products", (CreateFilmProductRequest r) => Ok(Product(null, r)));
        app.MapPut("api/admin/film-products/{id:int}", (int id, UpdateFilmProductRequest r) => Update(id, r, null));
        app.MapDelete("api/admin/film-products/{id:int}", (int id) => Done(db.FilmProducts.Remove(id), "Film product"));
        app.MapPost("api/admin/film-products/{id:int}/make-global", (int id) =>
            Edit(db.FilmProducts, id, "Film product", p => (p.CompanyId, p.CompanyName) = (null, null)));

        app.MapGet("api/finance/company-products", (bool? activeOnly, HttpContext context) => db.Caller(context) is not { CompanyId: { } companyId } ? Missing("Company")
            : Ok<IReadOnlyList<FilmProductListItemDto>>(Products(activeOnly, p => p.CompanyId == null || p.CompanyId == companyId).Select(p => Item(p, companyId)).ToList()));
        app.MapPost("api/finance/company-products", (CreateFilmProductRequest r, HttpContext context) =>
            db.Caller(context) is not { CompanyId: { } companyId } ? Missing("Company") : Ok(Product(companyId, r)));
        app.MapPut("api/finance/company-products/{id:int}", (int id, UpdateFilmProductRequest r, HttpContext context) =>
            db.Caller(context) is not { CompanyId: { } companyId } ? Missing("Company") : Update(id, r, companyId));
        app.MapDelete("api/finance/company-products/{id:int}", (int id, HttpContext context) =>
            db.Caller(context) is { CompanyId: { } companyId } && db.FilmProducts.GetValueOrDefault(id)?.CompanyId == companyId
                ? Done(db.FilmProducts.Remove(id), "Film product") : Missing("Film product"));

        app.MapGet("api/finance/prices", (int? companyId, int? locationId, HttpContext context) =>
            Ok<IReadOnlyList<ResolvedFilmProductPriceDto>>(Resolve(companyId ?? CompanyOf(locationId) ?? db.Caller(context)?.CompanyId, locationId)));
        app.MapPut("api/finance/prices/company", (UpsertFilmProductPriceOverrideRequest r, HttpContext context) =>
            db.Caller(context) is not { CompanyId: { } companyId } ? Missing("Company") : Upsert(companyId, null, r));
        app.MapPut("api/finance/prices/location/{locationId:int}", (int locationId, UpsertFilmProductPriceOverrideRequest r) =>
            db.Locations.ContainsKey(locationId) ? Upsert(null, locationId, r) : Missing("Location"));

        app.MapPost("api/finance/sales/suggest", (SuggestFilmSaleRequest r) =>
        {
            if (!db.Locations.ContainsKey(r.LocationId)) return Missing("Location");
            var size = r.CutTypeId == CutTypeId.AUTO ? CutTypeId.S : r.CutTypeId;
            var candidates = Resolve(CompanyOf(r.LocationId), r.LocationId).Where(p => p.SheetSize == size
                && (p.MaterialId == null || p.MaterialId == r.MaterialId)
                && (p.Variants.Count == 0 || (r.Variant is { } v && p.Variants.Contains(v)))).ToList();
            var best = candidates.OrderBy(p => p.EffectivePrice).FirstOrDefault();
            return Ok(new FilmSaleSuggestionDto
            {
                SuggestedProductId = best?.ProductId, SuggestedAmount = best?.EffectivePrice, EffectiveSheetSize = size,
                Currency = best?.Currency ?? "RUB", Candidates = candidates
            });
        });
        app.MapPost("api/finance/sales/confirm", (ConfirmFilmSaleRequest r, HttpContext context) =>
            Sale(context, r.LocationId, r.ProductId, r.Amount, FilmSaleStatus.Confirmed, r.PrintJobId, r.Note, null));
        app.MapPost("api/finance/sales/reject", (RejectFilmSaleRequest r, HttpContext context) =>
            Sale(context, r.LocationId, r.ProductId, 0, FilmSaleStatus.Rejected, r.PrintJobId, r.Note, r.DefectReasonId));
        app.MapPost("api/finance/sales/unpaid", (RecordUnpaidFilmSaleRequest r, HttpContext context) =>
            Sale(context, r.LocationId, r.ProductId, r.Amount, FilmSaleStatus.Unpaid, r.PrintJobId, r.Note, null));

        app.MapGet("api/finance/revenue", (DateTime? from, DateTime? to, int? locationId) =>
        {
            var sales = db.Sales.Where(s => InRange(s.Sale.CreatedAt, from, to) && (locationId == null || s.Sale.LocationId == locationId)).ToList();
            var confirmed = sales.Where(s => s.Sale.Status == FilmSaleStatus.Confirmed).ToList();
            var unpaid = sales.Where(s => s.Sale.Status == FilmSaleStatus.Unpaid).ToList();
            string? LocationName(FilmSaleDto s) => db.Locations.GetValueOrDefault(s.LocationId)?.Name;
            string? ProductName(FilmSaleDto s) => s.ProductId is { } p ? db.FilmProducts.GetValueOrDefault(p)?.Name : null;
            string? UserName(int? userId) => userId is { } u ? db.Users.GetValueOrDefault(u)?.Email : null;
            List<CountByNameAmountDto> By(Func<(FilmSaleDto Sale, int? UserId), string?> key) => confirmed.GroupBy(s => key(s) ?? "—")
                .Select(g => new CountByNameAmountDto { Name = g.Key, Count = g.Count(), Amount = g.Sum(s => s.Sale.Amount) }).OrderByDescending(x => x.Amount).ToList();
            return Ok(new FilmRevenueSummaryDto
            {
                TotalRevenue = confirmed.Sum(s => s.Sale.Amount), ConfirmedSalesCount = confirmed.Count,
                UnpaidSalesCount = unpaid.Count, UnpaidAmount = unpaid.Sum(s => s.Sale.Amount),
                ByLocation = By(s => LocationName(s.Sale)), ByProduct = By(s => ProductName(s.Sale)), ByUser = By(s => UserName(s.UserId)),
                RecentSales = sales.OrderByDescending(s => s.Sale.CreatedAt).Take(20).Select(s => new FilmSaleListItemDto
                {
                    Id = s.Sale.Id, ProductName = ProductName(s.Sale) ?? string.Empty, LocationName = LocationName(s.Sale), UserName = UserName(s.UserId),
                    Amount = s.Sale.Amount, Status = s.Sale.Status, ConfirmedAt = s.Sale.ConfirmedAt
                }).ToList()
            });
        });
    }
}
