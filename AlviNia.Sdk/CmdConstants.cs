/*
 * Holds the byte values of the cutter protocol and turns a command byte back into a readable name.
 * The values are two frame-start bytes for sent packets, two result codes for received ones, and
 * register and action command codes, most in read/set pairs. Three mode codes sit outside the
 * 0x01–0x24 register range. CutterClient uses Name in every exception message it builds for a
 * failed command.
 */
namespace AlviNia.Sdk;

/// <summary>
/// Константы команд протокола резака.
/// </summary>
public static class CmdConstants
{
    // Префикс отправки
    public const byte SendHeader1 = 0x5A;
    /// <summary>
    /// The two send-header bytes and the two result codes below are not cases in Name, so those
    /// values are never reported under these names.
    /// </summary>
    public const byte SendHeader2 = 0xA1;

    // Префикс приёма
    public const byte ResultSuccess = 0x01;
    public const byte ResultComplete = 0x02;

    // Регистры
    public const byte ReadStatus = 0x01;
    public const byte SetStatus = 0x02;       // CS/DS
    public const byte ReadId = 0x03;
    public const byte ReadSpeed = 0x04;
    public const byte SetSpeed = 0x05;
    public const byte ReadPressure = 0x06;
    public const byte SetPressure = 0x07;
    public const byte ReadBaseX = 0x08;
    public const byte SetBaseX = 0x09;
    public const byte ReadBaseY = 0x0A;
    public const byte SetBaseY = 0x0B;
    public const byte ReadScaleX = 0x0C;
    public const byte SetScaleX = 0x0D;
    public const byte ReadScaleY = 0x0E;
    public const byte SetScaleY = 0x0F;
    public const byte ReadSoftVersion = 0x10;  // ASCII
    public const byte ReadHardwareVersion = 0x11; // ASCII
    public const byte ReadAutoPager = 0x12;
    public const byte SetAutoPager = 0x13;
    public const byte ReadLight = 0x14;
    public const byte SetLight = 0x15;
    public const byte Shutdown = 0x16;
    public const byte Reboot = 0x17;
    public const byte TestCut = 0x18;
    /// <summary>
    /// The values 0x19 and 0x1A have no constant here, so Name renders them in the fallback form
    /// "Cmd(19)" and "Cmd(1A)".
    /// </summary>
    public const byte ReadDeviceMode = 0x1B;
    public const byte SetDeviceMode = 0x1C;
    public const byte ResetBt = 0x1D;
    public const byte InitBt = 0x1E;
    public const byte DeviceOld = 0x1F;
    public const byte SetLedOpen = 0x20;
    public const byte ReadLeftSpeed = 0x21;
    public const byte SetLeftSpeed = 0x22;
    public const byte ReadLeftPressure = 0x23;
    public const byte SetLeftPressure = 0x24;

    // Коды режимов (COMMAND_FILE/PAGE/RANDOM)
    public const byte CommandFile = 0x50;
    public const byte CommandPage = 0x80;
    public const byte CommandRandom = 0x82;

    /// <summary>
    /// Maps a byte to the name of its constant, except that ReadId is reported as "ReadDeviceId".
    /// Because only commands are cases, 0x01 yields "ReadStatus" even when it was read as
    /// ResultSuccess. 0x5A falls to the default and becomes "Cmd(5A)", the byte as two uppercase
    /// hex digits.
    /// </summary>
    public static string Name(byte cmd) => cmd switch
    {
        ReadStatus => nameof(ReadStatus),
        SetStatus => nameof(SetStatus),
        ReadId => "ReadDeviceId",
        ReadSpeed => nameof(ReadSpeed),
        SetSpeed => nameof(SetSpeed),
        ReadPressure => nameof(ReadPressure),
        SetPressure => nameof(SetPressure),
        ReadBaseX => nameof(ReadBaseX),
        SetBaseX => nameof(SetBaseX),
        ReadBaseY => nameof(ReadBaseY),
        SetBaseY => nameof(SetBaseY),
        ReadScaleX => nameof(ReadScaleX),
        SetScaleX => nameof(SetScaleX),
        ReadScaleY => nameof(ReadScaleY),
        SetScaleY => nameof(SetScaleY),
        ReadSoftVersion => nameof(ReadSoftVersion),
        ReadHardwareVersion => nameof(ReadHardwareVersion),
        ReadAutoPager => nameof(ReadAutoPager),
        SetAutoPager => nameof(SetAutoPager),
        ReadLight => nameof(ReadLight),
        SetLight => nameof(SetLight),
        Shutdown => nameof(Shutdown),
        Reboot => nameof(Reboot),
        TestCut => nameof(TestCut),
        ReadDeviceMode => nameof(ReadDeviceMode),
        SetDeviceMode => nameof(SetDeviceMode),
        ResetBt => nameof(ResetBt),
        InitBt => nameof(InitBt),
        DeviceOld => nameof(DeviceOld),
        SetLedOpen => nameof(SetLedOpen),
        ReadLeftSpeed => nameof(ReadLeftSpeed),
        SetLeftSpeed => nameof(SetLeftSpeed),
        ReadLeftPressure => nameof(ReadLeftPressure),
        SetLeftPressure => nameof(SetLeftPressure),
        CommandFile => nameof(CommandFile),
        CommandPage => nameof(CommandPage),
        CommandRandom => nameof(CommandRandom),
        _ => $"Cmd({cmd:X2})",
    };
}
