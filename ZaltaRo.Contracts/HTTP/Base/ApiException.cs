/*
 * Wraps an API failure as an exception that carries the HTTP status and, when the body parses, the
 * ErrorResponse. FromResponse builds the message from the body.
 */
using System.Net;
using System.Text.Json;
using ZaltaRo.Contracts.Responses;

namespace ZaltaRo.Contracts.HTTP.Base
{
    /// <summary>
    /// Исключение API с деталями ошибки (статус код, тело ответа)
    /// </summary>
    public class ApiException : Exception
    {
        public HttpStatusCode StatusCode { get; }
        public ErrorResponse? ErrorResponse { get; }
        
        public ApiException(string message, HttpStatusCode statusCode, ErrorResponse? errorResponse = null)
            : base(message)
        {
            StatusCode = statusCode;
            ErrorResponse = errorResponse;
        }
        
        /// <summary>
        /// The message comes from the joined Errors, then Detail, and otherwise stays "HTTP
        /// {code}"; a body that does not parse is used as the message, and an empty body keeps
        /// "HTTP {code}".
        /// </summary>
        public static ApiException FromResponse(HttpResponseMessage response, string responseText, JsonSerializerOptions jsonOptions)
        {
            ErrorResponse? errorResponse = null;
            string message = $"HTTP {(int)response.StatusCode}";
            
            if (!string.IsNullOrEmpty(responseText))
            {
                try
                {
                    errorResponse = JsonSerializer.Deserialize<ErrorResponse>(responseText, jsonOptions);
                }
                catch (JsonException)
                {
                    // Не JSON - используем текст как есть
                }
                
                if (errorResponse != null)
                {
                    // For example, Errors ["a","b"] give the message "a; b".
                    message = errorResponse.Errors?.Length > 0 
                        ? string.Join("; ", errorResponse.Errors) 
                        : !string.IsNullOrEmpty(errorResponse.Detail) ? errorResponse.Detail : message;
                }
                else
                {
                    message = responseText;
                }
            }
            
            return new ApiException(message, response.StatusCode, errorResponse);
        }
    }
}
