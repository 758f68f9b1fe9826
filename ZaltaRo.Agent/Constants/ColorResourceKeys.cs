namespace ZaltaRo.Agent;

/// <summary>Keys of the text brushes in App.xaml, bound by name from the views.</summary>
public static class ColorResourceKeys
{
    public const string DangerTextBrush = nameof(DangerTextBrush);
    public const string SuccessTextBrush = nameof(SuccessTextBrush);
    public const string TextMutedBrush = nameof(TextMutedBrush);
    public const string WarningTextBrush = nameof(WarningTextBrush);
}
