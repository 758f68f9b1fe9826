/*
 * Keeps the tokens, their expiry, the installation id and the installation name in one JSON file,
 * protected with DPAPI for the current Windows user. Every read and write passes through one
 * semaphore. Reads load the file once and then answer from the cached object; each change updates
 * that object and rewrites the whole file. Tokens and identity share the file, so clearing the
 * tokens leaves the id and name in place.
 */
using System.Security.Cryptography;
using System.Text.Json;

namespace ZaltaRo.Agent.Services
{
    /// <summary>
    /// Keeps the tokens and this installation's identity in one file in the agent's settings
    /// folder, encrypted for the current Windows user with DPAPI.
    /// </summary>
    public sealed class SecureTokenStorage : ISecureTokenStorage
    {
        /// <summary>
        /// Extra entropy passed to both Protect and Unprotect; the same bytes are needed to read a
        /// file written earlier.
        /// </summary>
        private static readonly byte[] Entropy = "ZaltaRo.Agent.Tokens"u8.ToArray();
        private readonly string _filePath = AgentSettingsFolder.PathOf("tokens.dat");
        /// <summary>
        /// Serialises loading, changing and writing, so two changes cannot interleave their reads
        /// and writes of the file.
        /// </summary>
        private readonly SemaphoreSlim _mutex = new(1, 1);
        /// <summary>
        /// Loaded on first access and kept for the life of the object; changes made to the file
        /// from outside are not read again.
        /// </summary>
        private StoredData? _data;

        private sealed class StoredData
        {
            public string? AccessToken { get; set; }
            public string? RefreshToken { get; set; }
            public DateTime? Expiry { get; set; }
            public Guid? AppInstanceId { get; set; }
            public string? InstallationName { get; set; }
        }

        public async Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default) => (await ReadAsync(cancellationToken)).AccessToken;

        public async Task<string?> GetRefreshTokenAsync(CancellationToken cancellationToken = default) => (await ReadAsync(cancellationToken)).RefreshToken;

        public async Task<DateTime?> GetAccessTokenExpiryAsync(CancellationToken cancellationToken = default) => (await ReadAsync(cancellationToken)).Expiry;

        /// <summary>
        /// The expiry is stored as UTC, so a local time passed in is converted before saving.
        /// </summary>
        public Task SaveTokensAsync(string accessToken, string refreshToken, DateTime expiry, CancellationToken cancellationToken = default) =>
            ChangeAsync(d => (d.AccessToken, d.RefreshToken, d.Expiry) = (accessToken, refreshToken, expiry.ToUniversalTime()), cancellationToken);

        /// <summary>Forgets the tokens; the installation's identity stays.</summary>
        public Task ClearAsync(CancellationToken cancellationToken = default) =>
            ChangeAsync(d => (d.AccessToken, d.RefreshToken, d.Expiry) = (null, null, null), cancellationToken);

        /// <summary>
        /// Only the presence of an access token is checked, not its expiry.
        /// </summary>
        public async Task<bool> HasTokensAsync(CancellationToken cancellationToken = default) =>
            !string.IsNullOrEmpty((await ReadAsync(cancellationToken)).AccessToken);

        /// <summary>
        /// Saved credentials here means that a refresh token is present.
        /// </summary>
        public async Task<bool> HasSavedCredentialsAsync(CancellationToken cancellationToken = default) =>
            !string.IsNullOrEmpty((await ReadAsync(cancellationToken)).RefreshToken);

        public async Task<Guid?> GetDeviceIdAsync(CancellationToken cancellationToken = default) => (await ReadAsync(cancellationToken)).AppInstanceId;

        public async Task<Guid> GetOrCreateAppInstanceIdAsync(CancellationToken cancellationToken = default)
        {
            // Fast path: when an id already exists, it is returned without writing.
            if ((await ReadAsync(cancellationToken)).AppInstanceId is { } existing) return existing;
            Guid id = Guid.Empty;
            // The ??= runs under the semaphore, so if two callers both miss the fast path, the
            // first creates and writes the id, the second finds it set, and both return the same
            // value.
            await ChangeAsync(d => id = d.AppInstanceId ??= Guid.NewGuid(), cancellationToken);
            return id;
        }

        public async Task<string?> GetInstallationNameAsync(CancellationToken cancellationToken = default) => (await ReadAsync(cancellationToken)).InstallationName;

        public Task SetInstallationNameAsync(string installationName, CancellationToken cancellationToken = default) =>
            ChangeAsync(d => d.InstallationName = installationName, cancellationToken);

        private async Task<StoredData> ReadAsync(CancellationToken cancellationToken)
        {
            await _mutex.WaitAsync(cancellationToken);
            try
            {
                return Load();
            }
            finally
            {
                _mutex.Release();
            }
        }

        private async Task ChangeAsync(Action<StoredData> change, CancellationToken cancellationToken)
        {
            await _mutex.WaitAsync(cancellationToken);
            try
            {
                var data = Load();
                change(data);
                // The whole record is serialised, protected for the current user and written,
                // replacing the file on every change.
                var bytes = ProtectedData.Protect(JsonSerializer.SerializeToUtf8Bytes(data), Entropy, DataProtectionScope.CurrentUser);
                await File.WriteAllBytesAsync(_filePath, bytes, cancellationToken);
            }
            finally
            {
                _mutex.Release();
            }
        }

        /// <summary>A missing or unreadable file (another user's, or damaged) counts as empty.</summary>
        private StoredData Load()
        {
            if (_data != null) return _data;
            try
            {
                // A missing file leaves _data null, so a new empty record is used.
                if (File.Exists(_filePath))
                    _data = JsonSerializer.Deserialize<StoredData>(ProtectedData.Unprotect(File.ReadAllBytes(_filePath), Entropy, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) when (ex is CryptographicException or JsonException or IOException)
            {
            }
            // After an unreadable file, the empty record becomes the cache, and the next change
            // overwrites the file with only the values set since then.
            return _data ??= new StoredData();
        }
    }
}
