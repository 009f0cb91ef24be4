// Stand-in for OpenCVForUnity's Mat (OpenCV's cv::Mat): the pixels live in a plain managed byte
// buffer, row-major, top row first as in OpenCV. Only 8-bit mats (CV_8UC1..CV_8UC4) are held.
using System;

namespace OpenCVForUnity
{
    public class Mat : DisposableOpenCVObject
    {
        // rows * cols * channels bytes; internal so Core, Imgproc and Utils work on it directly
        internal byte[] data = new byte[0];
        int _rows;
        int _cols;
        int _type;

        public Mat()
        {
        }

        public Mat(int rows, int cols, int type)
        {
            create(rows, cols, type);
        }

        // Reallocates (zeroed) when the size or type differs, as cv::Mat::create does.
        internal void create(int rows, int cols, int type)
        {
            ThrowIfDisposed();
            if (rows < 0 || cols < 0)
                throw new ArgumentException("Mat size must not be negative");
            if (CvType.depth(type) != CvType.CV_8U)
                throw new NotSupportedException("the Mat stand-in holds 8-bit mats only");
            if (rows == _rows && cols == _cols && type == _type && data.Length == rows * cols * CvType.channels(type))
                return;
            _rows = rows;
            _cols = cols;
            _type = type;
            data = new byte[rows * cols * CvType.channels(type)];
        }

        public int rows()
        {
            ThrowIfDisposed();
            return _rows;
        }

        public int cols()
        {
            ThrowIfDisposed();
            return _cols;
        }

        public int type()
        {
            ThrowIfDisposed();
            return _type;
        }

        public int channels()
        {
            ThrowIfDisposed();
            return CvType.channels(_type);
        }

        // Copies data in from element (row, col) on, row after row; a longer array is cut at the
        // end of the Mat. Returns the number of bytes written, as OpenCV does.
        public int put(int row, int col, params byte[] data)
        {
            ThrowIfDisposed();
            if (data == null || data.Length % channels() != 0)
                throw new NotSupportedException("Provided data element number (" + (data == null ? 0 : data.Length) +
                    ") should be multiple of the Mat channels count (" + channels() + ")");
            if (row < 0 || row >= _rows || col < 0 || col >= _cols)
                return 0;
            int start = (row * _cols + col) * channels();
            int count = Math.Min(data.Length, this.data.Length - start);
            Buffer.BlockCopy(data, 0, this.data, start, count);
            return count;
        }

        protected override void Dispose(bool disposing)
        {
            data = new byte[0];
            _rows = 0;
            _cols = 0;
            base.Dispose(disposing);
        }
    }
}
