namespace ZaltaRo.Contracts.Validation;

/// <summary>
/// Единственный источник правил пароля: обновляйте значения и текст здесь — на экранах и в API сообщения совпадут.
/// </summary>
public static class PasswordRequirements
{
    /// <summary>Минимальная длина пароля (символов).</summary>
    public const int MinLength = 6;

    /// <summary>Подсказка под полем пароля (кратко, по сути политики).</summary>
    public const string Hint = "не менее 6 символов, хотя бы одна цифра, заглавная и строчная буквы";

    /// <summary>Возвращает текст ошибки или <c>null</c>, если пароль удовлетворяет все требования.</summary>
    public static string? GetValidationError(string? password)
    {
        // Whitespace-only input fails the length rule even when it is long enough, so the first
        // message covers both empty and short input.
        if (string.IsNullOrWhiteSpace(password) || password.Length < MinLength)
        {
            return $"Пароль должен содержать не менее {MinLength} символов.";
        }

        // Checks run in a fixed order and only the first failure is returned, so a user sees one
        // message at a time.
        if (!password.Any(char.IsDigit))
        {
            return "В пароле должна быть хотя бы одна цифра (0–9).";
        }

        // char.IsLower and char.IsUpper accept any Unicode letter case, so Cyrillic letters also
        // pass despite the a–z and A–Z wording.
        if (!password.Any(char.IsLower))
        {
            return "В пароле должна быть хотя бы одна строчная буква (a–z).";
        }

        if (!password.Any(char.IsUpper))
        {
            return "В пароле должна быть хотя бы одна заглавная буква (A–Z).";
        }

        // Null means valid; callers must treat any non-null string as the message to show.
        return null;
    }
}
