namespace HeadlessElements.Tests;

/// <summary>
/// A frame file for the camera stand-in: 2048 × 1536 little-endian 16-bit pixels at a level that
/// lets the auto exposure settle. It is made once per run and kept, because a camera discovered on
/// it reads it again when it is opened.
/// </summary>
internal static class CameraFrame
{
    public const string Serial = "FLATFRAME";

    public static readonly string Path = Create();

    private static string Create()
    {
        var path = System.IO.Path.Combine(AppContext.BaseDirectory, Serial + ".raw");
        var frame = new byte[2048 * 1536 * 2];
        for (var index = 0; index < frame.Length; index += 2) BitConverter.TryWriteBytes(frame.AsSpan(index), (ushort)2000);
        File.WriteAllBytes(path, frame);
        return path;
    }

    /// <summary>Points the camera stand-in at the frame, as a user does with STEMMER_CVB_FRAME.</summary>
    public static void Plug() => Environment.SetEnvironmentVariable("STEMMER_CVB_FRAME", Path);
}
