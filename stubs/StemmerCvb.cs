// Stand-in for the Stemmer CVB camera SDK (not served by any registry): only what the IdInline code calls.
// A camera "FILTER" is discovered when STEMMER_CVB_FRAME names an existing file; its frames are that file's
// bytes (little-endian 16-bit pixels, 2048 x 1536), zero-padded or truncated. Node values are only held in memory.
using System.Runtime.InteropServices;
using Stemmer.Cvb.Driver;
using Stemmer.Cvb.GenApi;

namespace Stemmer.Cvb
{
    public enum AcquisitionStack { PreferVin }

    public static class DeviceFactory
    {
        public static DiscoveryInformation[] Discover()
        {
            var path = Environment.GetEnvironmentVariable("STEMMER_CVB_FRAME");
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? [] : [new DiscoveryInformation(path)];
        }

        public static Device Open(DiscoveryInformation info, AcquisitionStack stack) => new(info.FramePath);
    }

    public sealed class Device : IDisposable
    {
        internal const int Width = 2048, Height = 1536;
        private readonly string _framePath;
        private Driver.Stream? _stream;

        internal Device(string framePath) => _framePath = framePath;

        public IReadOnlyDictionary<string, NodeMap> NodeMaps { get; } = new Dictionary<string, NodeMap>
        {
            ["Device"] = new(new()
            {
                ["PixelFormat"] = new EnumerationNode { Value = "Mono12" },
                ["ReverseX"] = new BooleanNode(),
                ["ReverseY"] = new BooleanNode(),
                ["WidthMax"] = new IntegerNode { Value = Width },
                ["HeightMax"] = new IntegerNode { Value = Height },
                ["AcquisitionMode"] = new EnumerationNode { Value = "Continuous" },
                ["TriggerMode"] = new EnumerationNode { Value = "Off" },
                ["TriggerSource"] = new EnumerationNode { Value = "Software" },
                ["ExposureAuto"] = new EnumerationNode { Value = "Off" },
                ["AutoExposureTimeLowerLimit"] = new IntegerNode { Value = 15 },
                ["AutoExposureTimeUpperLimit"] = new IntegerNode { Value = 9999500 },
                ["ExposureTime"] = new FloatNode { Value = 50.0 },
                ["TriggerSoftware"] = new CommandNode(),
                ["Cust::ResultingFrameRate"] = new FloatNode { Value = 20.0 },
            }),
            ["TLDatastream"] = new(new()
            {
                ["EnablePacketResend"] = new BooleanNode(),
                ["PassCorruptFrames"] = new BooleanNode(),
            }),
        };

        public ImageRect ImageRect { get; } = new();

        public Driver.Stream Stream => _stream ??= new Driver.Stream(_framePath, Width * Height * 2);

        public void Dispose() => _stream?.Dispose();
    }

    public sealed class ImageRect
    {
        public void Update() { }
    }

    public sealed class ImagePlane
    {
        private readonly IntPtr _basePtr;
        internal ImagePlane(IntPtr basePtr) => _basePtr = basePtr;
        public LinearAccess GetLinearAccess() => new(_basePtr);
    }

    public readonly record struct LinearAccess(IntPtr BasePtr);
}

namespace Stemmer.Cvb.Driver
{
    public enum DiscoveryProperties { DeviceModel = 1, DeviceSerialNumber = 2 }

    public sealed class DiscoveryInformation
    {
        private readonly Dictionary<DiscoveryProperties, string> _properties;
        private readonly Dictionary<string, string> _parameters = new();

        internal DiscoveryInformation(string framePath)
        {
            FramePath = framePath;
            _properties = new()
            {
                [DiscoveryProperties.DeviceModel] = "FILTER",
                [DiscoveryProperties.DeviceSerialNumber] = Path.GetFileNameWithoutExtension(framePath),
            };
        }

        internal string FramePath { get; }

        public string this[DiscoveryProperties property] => _properties.GetValueOrDefault(property, "");

        public void SetParameter(string name, string value) => _parameters[name] = value;
    }

    public enum WaitStatus { Ok, Timeout, Abort }

    public sealed class StreamImage
    {
        internal StreamImage(IntPtr basePtr) => Planes = [new ImagePlane(basePtr)];
        public IReadOnlyList<ImagePlane> Planes { get; }
    }

    public sealed class Stream : IDisposable
    {
        private readonly byte[] _frame; // on the pinned object heap, so its address stays valid
        private readonly StreamImage _image;
        private bool _running;

        internal Stream(string framePath, int size)
        {
            _frame = GC.AllocateArray<byte>(size, pinned: true);
            using (var file = File.OpenRead(framePath))
                file.ReadAtLeast(_frame, size, throwOnEndOfStream: false);
            _image = new StreamImage(Marshal.UnsafeAddrOfPinnedArrayElement(_frame, 0));
        }

        public void Start() => _running = true;

        public void Abort() => _running = false;

        /// <summary>
        /// The timeout is ignored, and the one buffer read from the file comes back on every call:
        /// status is Ok after Start and Abort otherwise. A CVB stream instead waits up to the
        /// timeout for the next acquired image.
        /// </summary>
        public StreamImage WaitFor(TimeSpan timeout, out WaitStatus status)
        {
            status = _running ? WaitStatus.Ok : WaitStatus.Abort;
            return _image;
        }

        public void Dispose() => _running = false;
    }
}

namespace Stemmer.Cvb.GenApi
{
    public abstract class Node { }

    public sealed class EnumerationNode : Node { public string Value { get; set; } = ""; }

    public sealed class BooleanNode : Node { public bool Value { get; set; } }

    public sealed class IntegerNode : Node { public long Value { get; set; } }

    public sealed class FloatNode : Node { public double Value { get; set; } }

    public sealed class CommandNode : Node
    {
        /// <summary>
        /// Execute does nothing here, so a software trigger reaches no device, whereas a GenICam
        /// command node executes the command on the camera.
        /// </summary>
        public void Execute() { }
    }

    public sealed class NodeMap : IDisposable
    {
        private readonly Dictionary<string, Node> _nodes;
        internal NodeMap(Dictionary<string, Node> nodes) => _nodes = nodes;
        public Node this[string name] => _nodes[name];
        public void Dispose() { }
    }
}
