/*
 * Sends HTTP requests to a base URL set with SetBaseUrl and returns typed results; failures come
 * back as Result<T>.Failure values or as OnError events. Request builds the URI from the base, the
 * path and a query object, takes a fresh HttpClient from the factory for each call, applies
 * headers, encodes the body as form data or JSON, and runs the verb under a Polly retry policy. A
 * failed response is turned into error texts by ExtractErrorMessages and then into a Result<T>
 * failure through reflection. GetStreamAsync uses its own client, without the factory or the retry
 * policy.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZaltaRo.Contracts.HTTP.Models;
using ZaltaRo.Contracts.Models;
using ZaltaRo.Contracts.Responses;
using ZaltaRo.Contracts.HTTP.Extensions;
using Polly;
using Polly.Retry;

namespace ZaltaRo.Contracts.HTTP.Base
{
    public class ApiClient : IApiClient
    {
        private readonly ICustomHttpClientFactory _httpClientFactory;
        /// <summary>
        /// An HttpRequestException or a 502, 503 or 504 status is retried up to three times after
        /// 2, 4 and 8 seconds (2^attempt), so one call can make four attempts; any other status is
        /// returned at once.
        /// </summary>
        private readonly AsyncRetryPolicy<HttpResponseMessage> _retryPolicy;
        /// <summary>
        /// One set of options is used for request bodies, responses and error bodies: nulls are
        /// left out on write, names are camelCase, reads ignore case, and dates pass through
        /// DateTimeUtcToLocalConverter.
        /// </summary>
        private readonly JsonSerializerOptions _jsonOptions;
        /// <summary>
        /// Stays empty until SetBaseUrl is called, in which case request URIs start with "/path".
        /// </summary>
        private string _baseUrl = string.Empty;

        /// <summary>
        /// Raised for exceptions and for HTTP errors on requests whose TRes is not Result&lt;T&gt;.
        /// </summary>
        public event EventHandler<ErrorClientEventArgs>? OnError;

        public ApiClient(ICustomHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;

            // Политика повторных попыток (Polly)
            _retryPolicy = Policy
                .Handle<HttpRequestException>()
                .OrResult<HttpResponseMessage>(r =>
                    r.StatusCode == HttpStatusCode.BadGateway ||
                    r.StatusCode == HttpStatusCode.ServiceUnavailable ||
                    r.StatusCode == HttpStatusCode.GatewayTimeout)
                .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

            _jsonOptions = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                Converters = { new DateTimeUtcToLocalConverter() }
            };
        }

        /// <summary>
        /// The trailing slash is trimmed here and the leading slash is trimmed from the path, so
        /// exactly one separator remains: base ".../v1/" with path "/agents" gives ".../v1/agents".
        /// </summary>
        public void SetBaseUrl(string baseUrl) => _baseUrl = baseUrl.TrimEnd('/');

        public string GetBaseUrl() => _baseUrl;


        public async Task<TRes?> Request<TReq, TRes>(
            MethodEnum method,
            string path,
            TReq queryParams = default!,
            object? body = null,
            Dictionary<string, string>? headers = null,
            CancellationToken cancellationToken = default)
            where TRes : class
        {
            headers ??= new Dictionary<string, string>();
            // Because of this default, a POST, PUT or PATCH called without a body sends empty
            // form-urlencoded content; GET and DELETE never send content.
            body ??= new Dictionary<string, string>();

            try
            {
                // Query string
                string queryString = queryParams.ToQueryString();
                // The "?" is added only when ToQueryString produces text.
                string requestUri = string.IsNullOrEmpty(queryString)
                    ? $"{_baseUrl}/{path.TrimStart('/')}"
                    : $"{_baseUrl}/{path.TrimStart('/')}?{queryString}";

                // Создаём HttpClient через фабрику (с нужным таймаутом)
                using var client = await _httpClientFactory.CreateClientAsync();

                // Headers (Authorization: если токен пришёл с "Bearer " в начале — префикс снимается и добавляется один раз)
                if (headers.Count > 0 && headers.TryGetValue("Authorization", out var authValue) && !string.IsNullOrWhiteSpace(authValue))
                {
                    var token = authValue.TrimStart();
                    // "Bearer abc" and "abc" both end up as the header "Bearer abc".
                    if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                        token = token.Substring("Bearer ".Length).Trim();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                foreach (var header in headers)
                {
                    // Authorization is skipped here because it was set above as a typed header;
                    // every other header is added without validation.
                    if (!string.Equals(header.Key, "Authorization", StringComparison.OrdinalIgnoreCase))
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                }

                // Body
                HttpContent? content = null;
                if (body != null)
                {
                    // A Dictionary<string,string> body is sent as form-urlencoded; anything else
                    // is serialized as JSON by its runtime type, so properties of derived types
                    // are included.
                    if (body is Dictionary<string, string> dict)
                    {
                        content = new FormUrlEncodedContent(dict);
                    }
                    else
                    {
                        string json = JsonSerializer.Serialize(body, body.GetType(), _jsonOptions);
                        content = new StringContent(json, Encoding.UTF8, "application/json");
                    }
                }

                // Выполнение запроса
                HttpResponseMessage response = method switch
                {
                    MethodEnum.Get => await _retryPolicy.ExecuteAsync(ct =>
                        client.GetAsync(requestUri, ct), cancellationToken),
                    MethodEnum.Post => await _retryPolicy.ExecuteAsync(ct =>
                        client.PostAsync(requestUri, content, ct), cancellationToken),
                    MethodEnum.Put => await _retryPolicy.ExecuteAsync(ct =>
                        client.PutAsync(requestUri, content, ct), cancellationToken),
                    MethodEnum.Patch => await _retryPolicy.ExecuteAsync(ct =>
                        client.PatchAsync(requestUri, content, ct), cancellationToken),
                    MethodEnum.Delete => await _retryPolicy.ExecuteAsync(ct =>
                        client.DeleteAsync(requestUri, ct), cancellationToken),
                    _ => throw new ArgumentOutOfRangeException(nameof(method))
                };

                // Обработка ответа
                string responseText = await response.Content.ReadAsStringAsync(cancellationToken);

                if (response.IsSuccessStatusCode)
                {
                    // A success body is deserialized straight to TRes; if the JSON is malformed,
                    // the catch below handles it.
                    return JsonSerializer.Deserialize<TRes>(responseText, _jsonOptions);
                }

                // Для неуспешного ответа и TRes = Result<T> — возвращаем Result<T>.Failure с текстами ошибок из тела
                if (TryDeserializeResultFailure<TRes>(responseText, (int)response.StatusCode) is { } failureResult)
                    return failureResult;

                // Обработка ошибок (HTTP 4xx/5xx)
                await HandleErrorResponse(response, responseText);
                // Reached only when TRes is not Result<T>. ExtractErrorMessages always returns at
                // least one message, so for Result<T> the early return above fires first. Here
                // CreateResultFailure gives null after OnError has been raised.
                return CreateResultFailure<TRes>($"HTTP {(int)response.StatusCode}: {response.StatusCode}");
            }
            catch (Exception ex)
            {
                // This catches network failures left after the retries, JSON errors, cancellation
                // and unsupported MethodEnum values. Each is reported through OnError and returned
                // as a failure carrying the exception message, or as null when TRes is not
                // Result<T>.
                OnError?.Invoke(this, new ErrorClientEventArgs(
                    $"Request failed: {ex.Message}", ex));
                return CreateResultFailure<TRes>(ex.Message);
            }
        }

        /// <summary>
        /// Извлекает ошибки из тела неуспешного ответа и строит из них Result&lt;T&gt;.Failure(), если TRes — Result&lt;T&gt;.
        /// </summary>
        private TRes? TryDeserializeResultFailure<TRes>(string responseText, int statusCode) where TRes : class
        {
            var errors = ExtractErrorMessages(responseText, statusCode);
            // errors is never null here, so the outcome depends only on whether TRes is Result<T>.
            return errors != null ? CreateResultFailure<TRes>(errors) : null;
        }

        /// <summary>
        /// Создаёт Result&lt;T&gt;.Failure(errors) для типа TRes, если TRes — Result&lt;T&gt;.
        /// </summary>
        private TRes? CreateResultFailure<TRes>(params string[] errors) where TRes : class
        {
            if (errors.Length == 0) return null;
            var resultType = typeof(TRes);
            // The failure is built only for a closed Result<> type; any other TRes gives null, and
            // so does an empty error list.
            if (!resultType.IsGenericType || resultType.GetGenericTypeDefinition() != typeof(Result<>))
                return null;
            var valueType = resultType.GetGenericArguments()[0];
            // Finds the public static Failure(string[]) on Result<valueType> by reflection; if
            // that method is absent, the call below yields null.
            var failureMethod = typeof(Result<>).MakeGenericType(valueType).GetMethod("Failure", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, null, new[] { typeof(string[]) }, null);
            return failureMethod?.Invoke(null, new object[] { errors }) as TRes;
        }

        /// <summary>
        /// Picks the error texts in this order: ErrorResponse.Errors, Detail, Title, then the
        /// errors of a Result with Succeeded false, then the trimmed raw body when it is not JSON,
        /// and last "HTTP {code}". For example, a 404 with body {"title":"Not Found"} gives ["Not
        /// Found"], and an empty 500 body gives ["HTTP 500"].
        /// </summary>
        private string[] ExtractErrorMessages(string responseText, int statusCode)
        {
            if (!string.IsNullOrWhiteSpace(responseText))
            {
                try
                {
                    var error = JsonSerializer.Deserialize<ErrorResponse>(responseText, _jsonOptions);
                    if (error != null)
                    {
                        if (error.Errors is { Length: > 0 }) return error.Errors!;
                        if (!string.IsNullOrWhiteSpace(error.Detail)) return [error.Detail!];
                        if (!string.IsNullOrWhiteSpace(error.Title)) return [error.Title!];
                    }

                    // Fallback: backend может вернуть Result (Success=false, Errors)
                    var result = JsonSerializer.Deserialize<Result>(responseText, _jsonOptions);
                    // The same text is parsed again as a Result, because a body with none of the
                    // ErrorResponse fields may still carry Succeeded and Errors.
                    if (result is { Succeeded: false, Errors: { Length: > 0 } })
                        return result.Errors!;
                }
                catch (JsonException)
                {
                    // A body that is not JSON, such as a plain-text gateway page, becomes the only
                    // message.
                    return [responseText.Trim()];
                }
            }

            return [$"HTTP {statusCode}"];
        }

        /// <summary>
        /// The body is parsed only when it is non-empty; an empty body raises OnError with a null
        /// error and just the status.
        /// </summary>
        private async Task HandleErrorResponse(HttpResponseMessage response, string responseText)
        {
            ErrorResponse? error = null;

            if (!string.IsNullOrEmpty(responseText))
            {
                error = ReadErrorResponse(response, responseText);
            }

            OnError?.Invoke(this, new ErrorClientEventArgs(
                $"HTTP Error: {response.StatusCode}",
                null,
                (int)response.StatusCode,
                error));
        }

        /// <summary>The error body as an ErrorResponse; an empty or non-JSON body keeps the response's own status and text.</summary>
        private ErrorResponse? ReadErrorResponse(HttpResponseMessage response, string responseText)
        {
            try
            {
                return JsonSerializer.Deserialize<ErrorResponse>(responseText, _jsonOptions);
            }
            catch (JsonException)
            {
                // Если не JSON, создаем ошибку из текста
                return ErrorResponse.FromResult((int)response.StatusCode, response.StatusCode.ToString(),
                    responseText, [responseText]);
            }
        }

        // Для получения Stream (например, скачивание файла)
        public async Task<(Stream? Stream, ErrorResponse? Error)> GetStreamAsync(
            string url,
            Dictionary<string, string>? headers = null,
            Dictionary<string, string>? urlParams = null,
            CancellationToken cancellationToken = default)
        {
            // This client does not come from the factory, so the factory timeout does not apply
            // and no retry policy runs.
            var client = new HttpClient();
            if (urlParams != null && urlParams.Count > 0)
            {
                // Values are URI-escaped and keys are used as given; the query is added to url
                // before it is joined to the base.
                var paramString = string.Join("&", urlParams.Select(a => a.Key + "=" + Uri.EscapeDataString(a.Value)));
                url += "?" + paramString;
            }
            if (headers != null)
            {
                foreach (var header in headers)
                    client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
            }
            var requestUri = $"{_baseUrl}/{url.TrimStart('/')}";
            try
            {
                var response = await client.GetAsync(requestUri, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    // On success the caller receives the response content stream.
                    var stream = await response.Content.ReadAsStreamAsync(cancellationToken);
                    return (stream, null);
                }
                else
                {
                    var responseText = await response.Content.ReadAsStringAsync();
                    return (null, ReadErrorResponse(response, responseText));
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a 500 "Internal Error" whose detail and single error are
                // the exception message.
                var errorResponse = ErrorResponse.FromResult(500, "Internal Error", ex.Message, new[] { ex.Message });
                return (null, errorResponse);
            }
            finally
            {
                // The client is disposed on every path, including after a successful read.
                client.Dispose();
            }
        }
    }
}
