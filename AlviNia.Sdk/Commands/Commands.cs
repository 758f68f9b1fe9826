/*
 * Declares each cutter command as a sealed subclass of CutterCommand whose primary constructor
 * passes a CmdConstants register byte and an optional payload to the base class. Reads and actions
 * send no payload, setting writes send two big-endian bytes from Int16 or a single byte, and
 * WriteDeviceStatus chooses its payload through three factory methods. Each object only holds Cmd
 * and Payload, so the caller frames it later by calling Build with a counter and a channel.
 */
using System.Text;

namespace AlviNia.Sdk.Commands;

// Reads: a register byte and no payload.
public sealed class ReadDeviceStatus() : CutterCommand(CmdConstants.ReadStatus);
/// <summary>
/// With an empty payload the length byte is 0, so Build makes a 7-byte frame: two header bytes,
/// counter, channel, cmd, length and checksum.
/// </summary>
public sealed class ReadDeviceId() : CutterCommand(CmdConstants.ReadId);
public sealed class ReadSoftVersion() : CutterCommand(CmdConstants.ReadSoftVersion);
public sealed class ReadHardwareVersion() : CutterCommand(CmdConstants.ReadHardwareVersion);
public sealed class ReadSpeed() : CutterCommand(CmdConstants.ReadSpeed);
public sealed class ReadPressure() : CutterCommand(CmdConstants.ReadPressure);
public sealed class ReadBaseX() : CutterCommand(CmdConstants.ReadBaseX);
public sealed class ReadBaseY() : CutterCommand(CmdConstants.ReadBaseY);
public sealed class ReadScaleX() : CutterCommand(CmdConstants.ReadScaleX);
public sealed class ReadScaleY() : CutterCommand(CmdConstants.ReadScaleY);
public sealed class ReadAutoPager() : CutterCommand(CmdConstants.ReadAutoPager);
public sealed class ReadLight() : CutterCommand(CmdConstants.ReadLight);
/// <summary>
/// The reply's first payload byte is the job's random byte, which
/// PacketParser.TryExtractCommandRandom picks out.
/// </summary>
public sealed class ReadRandom() : CutterCommand(CmdConstants.CommandRandom);

// Writes of 16-bit values.
public sealed class WriteSpeed(int value) : CutterCommand(CmdConstants.SetSpeed, Int16(value));
/// <summary>
/// Int16 keeps only bits 0–15: 300 gives 0x01 0x2C, and 70000 (0x11170) gives 0x11 0x70, because
/// larger values are truncated, not rejected.
/// </summary>
public sealed class WritePressure(int value) : CutterCommand(CmdConstants.SetPressure, Int16(value));
public sealed class WriteBaseX(int value) : CutterCommand(CmdConstants.SetBaseX, Int16(value));
public sealed class WriteBaseY(int value) : CutterCommand(CmdConstants.SetBaseY, Int16(value));
public sealed class WriteScaleX(int value) : CutterCommand(CmdConstants.SetScaleX, Int16(value));
public sealed class WriteScaleY(int value) : CutterCommand(CmdConstants.SetScaleY, Int16(value));
public sealed class WriteLeftSpeed(int value) : CutterCommand(CmdConstants.SetLeftSpeed, Int16(value));
public sealed class WriteLeftPressure(int value) : CutterCommand(CmdConstants.SetLeftPressure, Int16(value));

// Writes of one byte.
public sealed class WriteAutoPager(bool on) : CutterCommand(CmdConstants.SetAutoPager, on ? (byte)1 : (byte)0);
public sealed class WriteLight(byte level) : CutterCommand(CmdConstants.SetLight, level);
/// <summary>
/// The cast keeps only the low byte, so DeviceMode.Debug is sent as 1.
/// </summary>
public sealed class WriteDeviceMode(int mode) : CutterCommand(CmdConstants.SetDeviceMode, (byte)mode);
public sealed class WriteLedOpen(bool isOpen) : CutterCommand(CmdConstants.SetLedOpen, isOpen ? (byte)1 : (byte)0);

// Actions.
public sealed class WriteTestCut() : CutterCommand(CmdConstants.TestCut);
public sealed class WriteShutdown() : CutterCommand(CmdConstants.Shutdown);
public sealed class WriteRestart() : CutterCommand(CmdConstants.Reboot);
public sealed class InitBt() : CutterCommand(CmdConstants.InitBt);
public sealed class ResetBt() : CutterCommand(CmdConstants.ResetBt);

/// <summary>
/// The SetStatus register: CS (cut start), DS (cut end) and Prepare, told apart by their ASCII payload.
/// </summary>
public sealed class WriteDeviceStatus : CutterCommand
{
    /// <summary>
    /// Each code is two ASCII letters, so the length byte is 2; for example "CS" becomes 0x43 0x53.
    /// </summary>
    private WriteDeviceStatus(string code) : base(CmdConstants.SetStatus, Encoding.ASCII.GetBytes(code)) { }

    public static WriteDeviceStatus CS() => new("CS");
    public static WriteDeviceStatus DS() => new("DS");
    public static WriteDeviceStatus Prepare() => new("PR");
}

/// <summary>A PLT chunk (with its 3-byte packet number) framed as CommandFile.</summary>
public sealed class WriteCommandFileChunk(byte[] chunk) : CutterCommand(CmdConstants.CommandFile, chunk);
