/*
 * Request bodies for the cutting-pattern catalogue, which nests category, brand, model and
 * membrane through parent ids, plus materials with their cutter settings. Each create request
 * carries its parent id, but the matching update request has none, so an update changes fields
 * without moving an item to another parent. Image paths are optional throughout. Visibility has
 * its own request rather than a field in the update bodies.
 */
using ZaltaRo.Contracts.Enums;

namespace ZaltaRo.Contracts.Requests;

/// <summary>Создание категории лекал.</summary>
public class CreateLecaloCategoryRequest
{
    public string Name { get; set; } = string.Empty;

    public string? ImagePath { get; set; }
}

/// <summary>Обновление категории.</summary>
public class UpdateLecaloCategoryRequest
{
    public string Name { get; set; } = string.Empty;

    public string? ImagePath { get; set; }
}

/// <summary>Смена видимости.</summary>
public class SetLecaloVisibilityRequest
{
    public bool IsVisible { get; set; }
}

/// <summary>Создание бренда в категории.</summary>
public class CreateLecaloBrandRequest
{
    /// <summary>
    /// This parent category id, together with LecaloBrandId and LecaloModelId below, forms the
    /// category → brand → model → membrane chain.
    /// </summary>
    public int LecaloCategoryId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? ImagePath { get; set; }
}

/// <summary>Обновление бренда.</summary>
public class UpdateLecaloBrandRequest
{
    public string Name { get; set; } = string.Empty;

    public string? ImagePath { get; set; }
}

/// <summary>Создание модели бренда.</summary>
public class CreateLecaloModelRequest
{
    public int LecaloBrandId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? ImagePath { get; set; }
}

/// <summary>Обновление модели.</summary>
public class UpdateLecaloModelRequest
{
    public string Name { get; set; } = string.Empty;

    public string? ImagePath { get; set; }
}

/// <summary>Создание плёнки (мембраны) модели.</summary>
public class CreateLecaloMembraneRequest
{
    /// <summary>
    /// Optional, unlike Name, which defaults to an empty string.
    /// </summary>
    public string? DisplayName { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Size { get; set; } = string.Empty;

    /// <summary>
    /// Coordinates are kept as strings that default to empty, so no numeric range is enforced here.
    /// </summary>
    public string X { get; set; } = string.Empty;

    public string Y { get; set; } = string.Empty;

    public int LecaloModelId { get; set; }

    public string? ImagePath { get; set; }

    /// <summary>
    /// The enum properties are nullable, so an unset value stays distinct from every enum member.
    /// </summary>
    public MembraneFinish? Finish { get; set; }

    public MembraneCover? Cover { get; set; }

    public MembraneLogo? Logo { get; set; }

    public MembraneFeature? Feature { get; set; }

    public MembraneVariant? Variant { get; set; }

    public MembranePatternSize? PatternSize { get; set; }

    /// <summary>
    /// The cutting file's location and its name travel as two separate optional strings.
    /// </summary>
    public string? CuttingFilePath { get; set; }

    public string? CuttingFileName { get; set; }
}

/// <summary>Обновление плёнки модели.</summary>
public class UpdateLecaloMembraneRequest
{
    public string? DisplayName { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Size { get; set; } = string.Empty;

    public string X { get; set; } = string.Empty;

    public string Y { get; set; } = string.Empty;

    public string? ImagePath { get; set; }

    public MembraneFinish? Finish { get; set; }

    public MembraneCover? Cover { get; set; }

    public MembraneLogo? Logo { get; set; }

    public MembraneFeature? Feature { get; set; }

    public MembraneVariant? Variant { get; set; }

    public MembranePatternSize? PatternSize { get; set; }

    public string? CuttingFilePath { get; set; }

    public string? CuttingFileName { get; set; }
}

/// <summary>Создание материала.</summary>
public class CreateLecaloMaterialRequest
{
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Force and Speed are plain ints that default to 0 when the body leaves them out.
    /// </summary>
    public int Force { get; set; }

    public int Speed { get; set; }

    public string? ImagePath { get; set; }

    /// <summary>
    /// A second optional path alongside ImagePath; either can be set or left null independently.
    /// </summary>
    public string? LocalImagePath { get; set; }
}

/// <summary>Обновление материала.</summary>
public class UpdateLecaloMaterialRequest
{
    public string Name { get; set; } = string.Empty;

    public int Force { get; set; }

    public int Speed { get; set; }

    public string? ImagePath { get; set; }

    public string? LocalImagePath { get; set; }
}
