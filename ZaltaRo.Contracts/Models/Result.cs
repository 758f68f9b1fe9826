namespace ZaltaRo.Contracts.Models;

public class Result
{
    public bool Succeeded { get; init; }

    /// <summary>
    /// Errors defaults to an empty array, so a success result never has null Errors.
    /// </summary>
    public string[] Errors { get; init; } = Array.Empty<string>();

    public static Result Success() => new() { Succeeded = true };

    /// <summary>
    /// With no arguments this gives a failure with an empty error list.
    /// </summary>
    public static Result Failure(params string[] errors) => new() { Succeeded = false, Errors = errors };
}

/// <summary>
/// A result that carries the value of a success. Failure is declared here too, because ApiClient
/// looks it up on Result&lt;T&gt; itself.
/// </summary>
public class Result<T> : Result
{
    public T? Value { get; init; }

    public static new Result<T> Failure(params string[] errors) => new() { Succeeded = false, Errors = errors };
}
