namespace ZaltaRo.Contracts.Validation;

/// <summary>
/// Единый формат отображаемого телефона.
/// Структура для ввода: <see cref="Mask"/>, подсказка в placeholder: <see cref="Placeholder"/>.
/// </summary>
public static class PhoneNumberFormat
{
    /// <summary>Маска ввода: <c>*</c> — позиция цифры, остальное — разделители.</summary>
    public const string Mask = "+7 (***) ***-**-**";

    /// <summary>Пример одного из допустимых значений (одинаковые цифры, удобно для placeholder).</summary>
    public const string Placeholder = "+7 (000) 000-00-00";

    /// <summary>Нормализация: пусто — <c>null</c>; в строке должно быть не меньше 11 цифр. Иначе <c>null</c>.</summary>
    public static string? NormalizeOrNull(string? value)
    {
        // Blank input maps to null, the same as invalid input, so callers cannot tell the two
        // apart.
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        // Only digits count toward the minimum, so separators from Mask are ignored; for example,
        // "+7 (912) 345-67-89" has 11 digits and passes.
        var digits = new string(value.Where(char.IsDigit).ToArray());
        if (digits.Length < 11)
        {
            return null;
        }

        // The trimmed original is returned with its separators, not the extracted digits.
        return value.Trim();
    }
}
