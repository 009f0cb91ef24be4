// Stand-in for OpenCVForUnity's Imgproc (OpenCV's imgproc module): resize, bilinear like OpenCV's
// default INTER_LINEAR (pixel centres aligned, edges clamped), and the BGR to RGB swap, in plain C#.
using System;

namespace OpenCVForUnity
{
    public class Imgproc
    {
        public const int COLOR_BGR2RGB = 4;

        // Only COLOR_BGR2RGB: the first and third channel of each 3-channel pixel change places.
        public static void cvtColor(Mat src, Mat dst, int code)
        {
            if (code != COLOR_BGR2RGB || src.channels() != 3)
                throw new NotSupportedException("the Imgproc stand-in converts 3-channel BGR to RGB only");
            byte[] to = (byte[])src.data.Clone();
            for (int i = 0; i < to.Length; i += 3)
            {
                to[i] = src.data[i + 2];
                to[i + 2] = src.data[i];
            }
            dst.create(src.rows(), src.cols(), src.type());
            dst.data = to;
        }

        // dst is (re)allocated to dsize; src and dst may be the same Mat.
        public static void resize(Mat src, Mat dst, Size dsize)
        {
            if (src == null || dst == null || dsize == null)
                throw new ArgumentNullException(src == null ? "src" : dst == null ? "dst" : "dsize");
            int rows = src.rows(), cols = src.cols(), ch = src.channels();
            int dCols = (int)Math.Round(dsize.width);
            int dRows = (int)Math.Round(dsize.height);
            if (rows == 0 || cols == 0 || dRows <= 0 || dCols <= 0)
                throw new ArgumentException("resize needs a non-empty source and a positive size");
            byte[] from = src.data;
            byte[] to = new byte[dRows * dCols * ch];
            double sy = (double)rows / dRows, sx = (double)cols / dCols;
            for (int r = 0; r < dRows; r++)
            {
                int y0;
                double fy;
                Source((r + 0.5) * sy - 0.5, rows, out y0, out fy);
                int y1 = Math.Min(y0 + 1, rows - 1);
                for (int c = 0; c < dCols; c++)
                {
                    int x0;
                    double fx;
                    Source((c + 0.5) * sx - 0.5, cols, out x0, out fx);
                    int x1 = Math.Min(x0 + 1, cols - 1);
                    for (int k = 0; k < ch; k++)
                    {
                        double top = from[(y0 * cols + x0) * ch + k] * (1 - fx) + from[(y0 * cols + x1) * ch + k] * fx;
                        double bottom = from[(y1 * cols + x0) * ch + k] * (1 - fx) + from[(y1 * cols + x1) * ch + k] * fx;
                        to[(r * dCols + c) * ch + k] = (byte)Math.Min(255, (int)(top * (1 - fy) + bottom * fy + 0.5));
                    }
                }
            }
            int type = src.type();
            dst.create(dRows, dCols, type);
            dst.data = to;
        }

        // The source pixel left of (or above) position p and the weight of the next one.
        static void Source(double p, int n, out int i, out double f)
        {
            i = (int)Math.Floor(p);
            f = p - i;
            if (i < 0)
            {
                i = 0;
                f = 0;
            }
            if (i >= n - 1)
            {
                i = n - 1;
                f = 0;
            }
        }
    }
}
