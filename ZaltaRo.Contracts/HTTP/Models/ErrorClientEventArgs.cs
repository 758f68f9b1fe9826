/*
 * Event data for a client error. It carries a message and, when known, the exception, the HTTP
 * status code and the parsed error response, each of which defaults to null.
 */
using ZaltaRo.Contracts.Responses;

namespace ZaltaRo.Contracts.HTTP.Models;

public class ErrorClientEventArgs : EventArgs
{
    public string Message { get; }
    public Exception? Exception { get; }
    public int? StatusCode { get; }
    public ErrorResponse? ErrorResponse { get; }

    public ErrorClientEventArgs(
        string message,
        Exception? exception = null,
        int? statusCode = null,
        ErrorResponse? errorResponse = null)
    {
        Message = message;
        Exception = exception;
        StatusCode = statusCode;
        ErrorResponse = errorResponse;
    }
}
