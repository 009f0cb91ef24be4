// Stand-in for the Kinect v2 Unity plugin (namespace Windows.Kinect): a depth sensor with only the
// members DepthDocument calls. It gives depth frames only while it is open and the environment
// variable KINECT_DEPTH_FILE names a raw file of 512x424 little-endian 16-bit depths (millimetres,
// top row first, 434176 bytes; a shorter file is padded with 0 = no reading). The file is read when
// the sensor opens, and every AcquireLatestFrame then gives that frame. Without the file no frame
// ever comes.
using System;
using System.IO;

namespace Windows.Kinect
{
    public sealed class KinectSensor
    {
        static KinectSensor defaultSensor;
        internal ushort[] depth; // the file's frame, or null when there is none

        public DepthFrameSource DepthFrameSource { get; private set; }
        public bool IsOpen { get; private set; }

        KinectSensor()
        {
            DepthFrameSource = new DepthFrameSource(this);
        }

        // The one sensor, as the plugin gives it.
        public static KinectSensor GetDefault()
        {
            if (defaultSensor == null)
                defaultSensor = new KinectSensor();
            return defaultSensor;
        }

        public void Open()
        {
            IsOpen = true;
            depth = null;
            string path = Environment.GetEnvironmentVariable("KINECT_DEPTH_FILE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            byte[] bytes = File.ReadAllBytes(path);
            FrameDescription desc = DepthFrameSource.FrameDescription;
            depth = new ushort[desc.LengthInPixels];
            for (int i = 0; i < depth.Length && i * 2 + 1 < bytes.Length; i++)
                depth[i] = (ushort)(bytes[i * 2] | (bytes[i * 2 + 1] << 8));
        }

        public void Close()
        {
            IsOpen = false;
            depth = null;
        }
    }

    public sealed class DepthFrameSource
    {
        readonly KinectSensor sensor;

        internal DepthFrameSource(KinectSensor sensor)
        {
            this.sensor = sensor;
            FrameDescription = new FrameDescription(512, 424);
        }

        public FrameDescription FrameDescription { get; private set; }

        public DepthFrameReader OpenReader()
        {
            return new DepthFrameReader(sensor);
        }
    }

    public sealed class FrameDescription
    {
        internal FrameDescription(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public uint LengthInPixels { get { return (uint)(Width * Height); } }
    }

    public sealed class DepthFrameReader : IDisposable
    {
        KinectSensor sensor;

        internal DepthFrameReader(KinectSensor sensor)
        {
            this.sensor = sensor;
        }

        // null when no frame is there: the sensor is closed, there is no depth file, or the
        // reader is disposed.
        public DepthFrame AcquireLatestFrame()
        {
            if (sensor == null || !sensor.IsOpen || sensor.depth == null)
                return null;
            return new DepthFrame(sensor.depth);
        }

        public void Dispose()
        {
            sensor = null;
        }
    }

    public sealed class DepthFrame : IDisposable
    {
        ushort[] depth;

        internal DepthFrame(ushort[] depth)
        {
            this.depth = depth;
        }

        public void CopyFrameDataToArray(ushort[] frameData)
        {
            if (depth == null)
                throw new ObjectDisposedException("DepthFrame");
            if (frameData == null || frameData.Length != depth.Length)
                throw new ArgumentException("frameData must hold " + depth.Length + " values");
            Array.Copy(depth, frameData, depth.Length);
        }

        public void Dispose()
        {
            depth = null;
        }
    }
}
