// Stand-in for OpenCVForUnity's Size (OpenCV's cv::Size): a width and a height.
namespace OpenCVForUnity
{
    public class Size
    {
        public double width;
        public double height;

        public Size(double width, double height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
