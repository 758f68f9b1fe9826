// Stand-in for the ZaltaRo back-end server: catalog browsing, catalog admin, uploads, membrane files.
using ZaltaRo.Contracts.Cutting;
using ZaltaRo.Contracts.Dtos;
using ZaltaRo.Contracts.Enums;
using ZaltaRo.Contracts.Requests;

namespace ZaltaRo.Server;

public static partial class StubServer
{
    private static void MapCatalog(WebApplication app, Store db)
    {
        // Public reads show visible items only, with their child counts.
        IEnumerable<LecaloCategoryDto> Categories() => db.Categories.Values.Where(c => c.IsVisible)
            .Select(c => { c.BrandsCount = db.Brands.Values.Count(b => b.LecaloCategoryId == c.Id && b.IsVisible); return c; });
        IEnumerable<LecaloBrandDto> Brands() => db.Brands.Values.Where(b => b.IsVisible)
            .Select(b => { b.ModelsCount = db.Models.Values.Count(m => m.LecaloBrandId == b.Id && m.IsVisible); return b; });
        IEnumerable<LecaloModelDto> Models() => db.Models.Values.Where(m => m.IsVisible)
            .Select(m => { m.MembranesCount = db.Membranes.Values.Count(x => x.LecaloModelId == m.Id && x.IsVisible); return m; });
        IEnumerable<LecaloMembraneDetailDto> Membranes() => db.Membranes.Values.Where(m => m.IsVisible)
            .Select(m => { m.FilesCount = db.MembraneFiles.Values.Count(f => f.LecaloMembraneId == m.Id); return m; });

        app.MapGet("api/lecalo-category", (string? searchTerm, int? pageNumber, int? pageSize) =>
            Results.Ok(Page(Categories().Where(c => searchTerm == null || c.Name.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)), pageNumber, pageSize)));
        app.MapGet("api/lecalo-category/{id:int}", (int id) =>
            Categories().FirstOrDefault(c => c.Id == id) is { } category ? Results.Ok(category) : Missing("Category"));
        app.MapGet("api/lecalo-brand/by-category/{categoryId:int}", (int categoryId, int? pageNumber, int? pageSize) =>
            Results.Ok(Page(Brands().Where(b => b.LecaloCategoryId == categoryId), pageNumber, pageSize)));
        app.MapGet("api/lecalo-model", (string? name, int? categoryId, int? brandId, int? pageNumber, int? pageSize) =>
            Results.Ok(Page(Models().Where(m => (name == null || m.Name.Contains(name, StringComparison.OrdinalIgnoreCase))
                && (brandId == null || m.LecaloBrandId == brandId)
                && (categoryId == null || db.Brands.GetValueOrDefault(m.LecaloBrandId)?.LecaloCategoryId == categoryId)), pageNumber, pageSize)));
        app.MapGet("api/lecalo-model/by-brand/{brandId:int}", (int brandId, int? pageNumber, int? pageSize) =>
            Results.Ok(Page(Models().Where(m => m.LecaloBrandId == brandId), pageNumber, pageSize)));
        app.MapGet("api/lecalo-membrane/by-model/{modelId:int}", (int modelId, int? pageNumber, int? pageSize) =>
            Results.Ok(Page<LecaloMembraneDto>(Membranes().Where(m => m.LecaloModelId == modelId), pageNumber, pageSize)));
        app.MapGet("api/lecalo-membrane/{id:int}", (int id) =>
        {
            if (Membranes().FirstOrDefault(m => m.Id == id) is not { } m) return Missing("Membrane");
            // The stored membrane is the detail itself; its names and files are filled in on read.
            var model = db.Models.GetValueOrDefault(m.LecaloModelId);
            m.LecaloModelName = model?.Name ?? string.Empty;
            m.LecaloBrandName = model?.LecaloBrandName ?? string.Empty;
            m.Files = db.MembraneFiles.Values.Where(f => f.LecaloMembraneId == id).ToList();
            return Results.Ok(m);
        });
        app.MapGet("api/lecalo-material", () => Results.Ok(db.Materials.Values.Select(ToMaterial).ToList()));

        // Membrane files
        app.MapGet("api/lecalo-membrane/files/by-membrane/{membraneId:int}", (int membraneId, int? pageNumber, int? pageSize) =>
            Results.Ok(Page(db.MembraneFiles.Values.Where(f => f.LecaloMembraneId == membraneId), pageNumber, pageSize)));
        app.MapGet("api/lecalo-membrane/files/{id:int}/download", (int id) =>
            db.MembraneFiles.TryGetValue(id, out var file) && db.Files.TryGetValue(file.FilePath, out var bytes)
                ? Results.File(bytes, "application/octet-stream", file.FileName) : Missing("File"));
        app.MapGet("api/lecalo-membrane/files/by-membrane/{membraneId:int}/prepare-for-print",
            (int membraneId, string? cutterId, int? materialId, CutTypeId? cutTypeId) =>
        {
            var file = db.MembraneFiles.Values.LastOrDefault(f => f.LecaloMembraneId == membraneId);
            if (file == null || !db.Files.TryGetValue(file.FilePath, out var bytes)) return Missing("Membrane file");
            var material = materialId is { } mid ? db.Materials.GetValueOrDefault(mid) : null;
            if (materialId != null && material == null) return Missing("Material");
            var (width, height) = CutTypeSheetSizes.ToMillimeters(cutTypeId ?? CutTypeId.S);
            var cutter = cutterId ?? CutterIds.ZeroPlotter;
            return Results.Ok(new PrepareForPrintResult(new CutJobDto
            {
                CutterId = cutter,
                WireFormat = WireFormatOf(cutter),
                WirePayloadBase64 = Convert.ToBase64String(bytes),
                Force = material?.Force,
                Speed = material?.Speed,
                SheetWidthMm = width,
                SheetHeightMm = height
            }));
        });

        // Uploads: the file's bytes are kept under the path that is answered.
        async Task<IResult> Upload(HttpRequest request, string folder)
        {
            var form = await request.ReadFormAsync();
            if (form.Files.GetFile("file") is not { } file) return Bad("No file.");
            using var buffer = new MemoryStream();
            await file.CopyToAsync(buffer);
            var path = $"{folder}/{Guid.NewGuid():N}_{file.FileName}";
            db.Files[path] = buffer.ToArray();
            return Ok(new UploadedFileDto { Path = path });
        }
        app.MapPost("api/admin/files/upload-image", (HttpRequest request, string? folder) => Upload(request, folder ?? "plotter"));
        app.MapPost("api/admin/files/upload-cut-file", (HttpRequest request) => Upload(request, "cut-files"));

        // Catalog admin
        app.MapPost("api/admin/lecalo-categories", (CreateLecaloCategoryRequest r) =>
            Ok(Add(db, db.Categories, id => new LecaloCategoryDto { Id = id, Name = r.Name, ImagePath = r.ImagePath })));
        app.MapPut("api/admin/lecalo-categories/{id:int}", (int id, UpdateLecaloCategoryRequest r) =>
            Edit(db.Categories, id, "Category", c => { c.Name = r.Name; c.ImagePath = r.ImagePath; }));
        app.MapPost("api/admin/lecalo-brands", (CreateLecaloBrandRequest r) => !db.Categories.ContainsKey(r.LecaloCategoryId) ? Missing("Category")
            : Ok(Add(db, db.Brands, id => new LecaloBrandDto { Id = id, Name = r.Name, ImagePath = r.ImagePath, LecaloCategoryId = r.LecaloCategoryId })));
        app.MapPut("api/admin/lecalo-brands/{id:int}", (int id, UpdateLecaloBrandRequest r) =>
            Edit(db.Brands, id, "Brand", b => { b.Name = r.Name; b.ImagePath = r.ImagePath; }));
        app.MapPost("api/admin/lecalo-models", (CreateLecaloModelRequest r) => db.Brands.GetValueOrDefault(r.LecaloBrandId) is not { } brand ? Missing("Brand")
            : Ok(Add(db, db.Models, id => new LecaloModelDto { Id = id, Name = r.Name, ImagePath = r.ImagePath, LecaloBrandId = brand.Id, LecaloBrandName = brand.Name })));
        app.MapPut("api/admin/lecalo-models/{id:int}", (int id, UpdateLecaloModelRequest r) =>
            Edit(db.Models, id, "Model", m => { m.Name = r.Name; m.ImagePath = r.ImagePath; }));
        app.MapPost("api/admin/lecalo-membranes", (CreateLecaloMembraneRequest r) =>
        {
            if (!db.Models.ContainsKey(r.LecaloModelId)) return Missing("Model");
            var membrane = Add(db, db.Membranes, id => new LecaloMembraneDetailDto
            {
                Id = id, Name = r.Name, DisplayName = r.DisplayName, Size = r.Size, X = r.X, Y = r.Y, LecaloModelId = r.LecaloModelId, ImagePath = r.ImagePath,
                Finish = r.Finish, Cover = r.Cover, Logo = r.Logo, Feature = r.Feature, Variant = r.Variant, PatternSize = r.PatternSize
            });
            AddCuttingFile(db, membrane, r.CuttingFilePath, r.CuttingFileName);
            return Ok(membrane);
        });
        app.MapPut("api/admin/lecalo-membranes/{id:int}", (int id, UpdateLecaloMembraneRequest r) => Edit(db.Membranes, id, "Membrane", m =>
        {
            (m.Name, m.DisplayName, m.Size, m.X, m.Y, m.ImagePath) = (r.Name, r.DisplayName, r.Size, r.X, r.Y, r.ImagePath);
            (m.Finish, m.Cover, m.Logo, m.Feature, m.Variant, m.PatternSize) = (r.Finish, r.Cover, r.Logo, r.Feature, r.Variant, r.PatternSize);
            AddCuttingFile(db, m, r.CuttingFilePath, r.CuttingFileName);
        }));
        app.MapPut("api/admin/lecalo-categories/{id:int}/visibility", (int id, SetLecaloVisibilityRequest r) => Edit(db.Categories, id, "Category", x => x.IsVisible = r.IsVisible));
        app.MapPut("api/admin/lecalo-brands/{id:int}/visibility", (int id, SetLecaloVisibilityRequest r) => Edit(db.Brands, id, "Brand", x => x.IsVisible = r.IsVisible));
        app.MapPut("api/admin/lecalo-models/{id:int}/visibility", (int id, SetLecaloVisibilityRequest r) => Edit(db.Models, id, "Model", x => x.IsVisible = r.IsVisible));
        app.MapPut("api/admin/lecalo-membranes/{id:int}/visibility", (int id, SetLecaloVisibilityRequest r) => Edit(db.Membranes, id, "Membrane", x => x.IsVisible = r.IsVisible));
        app.MapDelete("api/admin/lecalo-categories/{id:int}", (int id) => Done(db.Categories.Remove(id), "Category"));
        app.MapDelete("api/admin/lecalo-brands/{id:int}", (int id) => Done(db.Brands.Remove(id), "Brand"));
        app.MapDelete("api/admin/lecalo-models/{id:int}", (int id) => Done(db.Models.Remove(id), "Model"));
        app.MapDelete("api/admin/lecalo-membranes/{id:int}", (int id) => Done(db.Membranes.Remove(id), "Membrane"));

        // Materials admin
        app.MapGet("api/admin/lecalo-materials", () => Ok<IReadOnlyList<LecaloMaterialDto>>(db.Materials.Values.Select(ToMaterial).ToList()));
        app.MapGet("api/admin/lecalo-materials/{id:int}", (int id) => db.Materials.TryGetValue(id, out var m) ? Ok(m) : Missing("Material"));
        app.MapPost("api/admin/lecalo-materials", (CreateLecaloMaterialRequest r) => Ok(Add(db, db.Materials, id => new LecaloMaterialDetailDto
            { Id = id, Name = r.Name, Force = r.Force, Speed = r.Speed, ImagePath = r.ImagePath, LocalImagePath = r.LocalImagePath })));
        app.MapPut("api/admin/lecalo-materials/{id:int}", (int id, UpdateLecaloMaterialRequest r) => Edit(db.Materials, id, "Material", m =>
            (m.Name, m.Force, m.Speed, m.ImagePath, m.LocalImagePath) = (r.Name, r.Force, r.Speed, r.ImagePath, r.LocalImagePath)));
        app.MapDelete("api/admin/lecalo-materials/{id:int}", (int id) => Done(db.Materials.Remove(id), "Material"));

        // Cutters
        app.MapGet("api/cutters", () => Results.Ok(CutterProtocolLabels.AllProtocolIds
            .Select(id => new CutterDescriptorDto { Id = id, DisplayName = CutterProtocolLabels.GetDisplayName(id), WireFormat = WireFormatOf(id) }).ToList()));
        app.MapPost("api/cutters/prepare-calibration", (PrepareCalibrationRequest r) =>
        {
            if (!CutterProtocolLabels.IsValid(r.CutterId)) return Bad($"Unknown cutter '{r.CutterId}'.");
            var (moWidth, moHeight) = CutTypeSheetSizes.GetMoUnits(r.CutTypeId);
            var (widthMm, heightMm) = CutTypeSheetSizes.ToMillimeters(r.CutTypeId);
            var border = new CalibrationPolylineDto
            {
                IsCut = true,
                Points = [new() { X = 0, Y = 0 }, new() { X = moWidth, Y = 0 }, new() { X = moWidth, Y = moHeight }, new() { X = 0, Y = moHeight }, new() { X = 0, Y = 0 }]
            };
            var payload = $"IN;PU0,0;PD{moWidth},0;PD{moWidth},{moHeight};PD0,{moHeight};PD0,0;PU0,0;";
            return Results.Ok(new PrepareCalibrationResult
            {
                Job = new CutJobDto { CutterId = r.CutterId, WireFormat = WireFormatOf(r.CutterId), WirePayloadText = payload, SheetWidthMm = widthMm, SheetHeightMm = heightMm },
                Preview = new CalibrationPreviewDto
                {
                    SheetMoWidth = moWidth, SheetMoHeight = moHeight, SheetWidthMm = widthMm, SheetHeightMm = heightMm,
                    FigureMoWidth = moWidth, FigureMoHeight = moHeight, Polylines = [border], PayloadPreview = payload
                }
            });
        });
    }

    private static LecaloMaterialDto ToMaterial(LecaloMaterialDetailDto m) =>
        new() { Id = m.Id, Name = m.Name, Force = m.Force, Speed = m.Speed, ImagePath = m.ImagePath };

    private static WireFormat WireFormatOf(string cutterId) => cutterId.ToLowerInvariant() switch
    {
        CutterIds.AlviNia => WireFormat.AlviNiaHpglAscii,
        CutterIds.AlphaSkin => WireFormat.AlphaSkinCutText,
        _ => WireFormat.ZeroPlotterPtl
    };

    private static void AddCuttingFile(Store db, LecaloMembraneDto membrane, string? path, string? name)
    {
        if (string.IsNullOrEmpty(path) || db.MembraneFiles.Values.Any(f => f.LecaloMembraneId == membrane.Id && f.FilePath == path)) return;
        Add(db, db.MembraneFiles, id => new LecaloMembraneFileDto
            { Id = id, LecaloMembraneId = membrane.Id, FilePath = path, FileName = name ?? Path.GetFileName(path), CreatedAt = DateTime.UtcNow });
    }

    internal static T Add<T>(Store db, Dictionary<int, T> table, Func<int, T> create)
    {
        var id = db.NextId();
        return table[id] = create(id);
    }

    internal static IResult Edit<T>(Dictionary<int, T> table, int id, string what, Action<T> change)
    {
        if (!table.TryGetValue(id, out var item)) return Missing(what);
        change(item);
        return Ok(true);
    }
}
