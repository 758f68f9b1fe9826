/*
 * Organization records: a company's location, a company detail with its users and locations, and
 * short user summaries for a location's users and managers.
 */
namespace ZaltaRo.Contracts.Dtos;

public class LocationDto
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string Name { get; init; } = string.Empty;
    public string? Address { get; init; }
    /// <summary>
    /// The register window preselects the location with this flag.
    /// </summary>
    public bool IsDefault { get; init; }
}

/// <summary>Компания с её пользователями и точками.</summary>
public class CompanyDetailDto : CompanyDto
{
    /// <summary>
    /// Both lists start as empty arrays when not given.
    /// </summary>
    public IReadOnlyList<CompanyUserListItemDto> Users { get; init; } = Array.Empty<CompanyUserListItemDto>();
    public IReadOnlyList<LocationDto> Locations { get; init; } = Array.Empty<LocationDto>();
}

public class CompanyUserListItemDto
{
    public int Id { get; init; }
    public string Email { get; init; } = string.Empty;
    public string? FullName { get; init; }
    public string Role { get; init; } = string.Empty;
    /// <summary>
    /// Null when the user has no location set.
    /// </summary>
    public int? LocationId { get; init; }
}

public class LocationUserSummaryDto
{
    public int UserId { get; init; }
    public string Email { get; init; } = string.Empty;
    public string? FullName { get; init; }
}

public class LocationManagerSummaryDto
{
    public int UserId { get; init; }
    public string Email { get; init; } = string.Empty;
    public string? FullName { get; init; }
}
