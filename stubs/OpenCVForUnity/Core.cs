// Stand-in for OpenCVForUnity's Core (OpenCV's core module): flip and rotate, done in plain C#.
using System;

namespace OpenCVForUnity
{
    public class Core
    {
        public const int ROTATE_90_CLOCKWISE = 0;
        public const int ROTATE_180 = 1;
        public const int ROTATE_90_COUNTERCLOCKWISE = 2;

        // flipCode 0 flips up-down, a positive code left-right, a negative code both.
        // src and dst may be the same Mat.
        public static void flip(Mat src, Mat dst, int flipCode)
        {
            if (src == null || dst == null)
                throw new ArgumentNullException(src == null ? "src" : "dst");
            int rows = src.rows(), cols = src.cols(), ch = src.channels();
            byte[] from = src.data;
            byte[] to = new byte[from.Length];
            for (int r = 0; r < rows; r++)
            {
                int sr = flipCode <= 0 ? rows - 1 - r : r;
                for (int c = 0; c < cols; c++)
                {
                    int sc = flipCode != 0 ? cols - 1 - c : c;
                    Buffer.BlockCopy(from, (sr * cols + sc) * ch, to, (r * cols + c) * ch, ch);
                }
            }
            dst.create(rows, cols, src.type());
            dst.data = to;
        }

        // dst is (re)allocated to the turned size; src and dst may be the same Mat.
        public static void rotate(Mat src, Mat dst, int rotateCode)
        {
            if (src == null || dst == null)
                throw new ArgumentNullException(src == null ? "src" : "dst");
            if (rotateCode < ROTATE_90_CLOCKWISE || rotateCode > ROTATE_90_COUNTERCLOCKWISE)
                throw new ArgumentException("unknown rotateCode " + rotateCode);
            int rows = src.rows(), cols = src.cols(), ch = src.channels();
            int dRows = rotateCode == ROTATE_180 ? rows : cols;
            int dCols = rotateCode == ROTATE_180 ? cols : rows;
            byte[] from = src.data;
            byte[] to = new byte[from.Length];
            for (int r = 0; r < dRows; r++)
            {
                for (int c = 0; c < dCols; c++)
                {
                    int sr, sc;
                    if (rotateCode == ROTATE_90_CLOCKWISE)
                    {
                        sr = rows - 1 - c;
                        sc = r;
                    }
                    else if (rotateCode == ROTATE_90_COUNTERCLOCKWISE)
                    {
                        sr = c;
                        sc = cols - 1 - r;
                    }
                    else
                    {
                        sr = rows - 1 - r;
                        sc = cols - 1 - c;
                    }
                    Buffer.BlockCopy(from, (sr * cols + sc) * ch, to, (r * dCols + c) * ch, ch);
                }
            }
            int type = src.type();
            dst.create(dRows, dCols, type);
            dst.data = to;
        }
    }
}
