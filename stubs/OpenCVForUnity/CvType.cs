// Stand-in for OpenCVForUnity's CvType: the 8-bit type codes, with OpenCV's values.
namespace OpenCVForUnity
{
    public class CvType
    {
        public const int CV_8U = 0;
        public const int CV_8UC1 = 0;
        public const int CV_8UC3 = 16;
        public const int CV_8UC4 = 24;

        internal static int depth(int type)
        {
            return type & 7;
        }

        internal static int channels(int type)
        {
            return (type >> 3) + 1;
        }
    }
}
