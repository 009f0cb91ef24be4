// Stand-in for OpenCVForUnity's Utils: copies between a Mat and a texture's RGBA32 buffer.
// Unlike the real plugin these keep the row order (Mat row i = texture buffer row i; the callers
// flip themselves). A 1- or 3-channel Mat is widened to RGBA with alpha 255 and narrowed back
// (grey as OpenCV's RGBA2GRAY). As in the plugin, the Mat and the texture must be the same size.
using System;
using UnityEngine;

namespace OpenCVForUnity
{
    public class Utils
    {
        public static void matToTexture2D(Mat mat, Texture2D texture2D)
        {
            CheckSize(mat, texture2D);
            texture2D.LoadRawTextureData(ToRgba(mat));
            texture2D.Apply();
        }

        public static void texture2DToMat(Texture2D texture2D, Mat mat)
        {
            CheckSize(mat, texture2D);
            FromRgba(texture2D.GetRawTextureData(), mat);
        }

        // texture is a RenderTexture (or a Texture2D)
        public static void textureToMat(Texture texture, Mat mat)
        {
            CheckSize(mat, texture);
            if (texture is RenderTexture)
                FromRgba(((RenderTexture)texture).GetRawTextureData(), mat);
            else if (texture is Texture2D)
                FromRgba(((Texture2D)texture).GetRawTextureData(), mat);
            else
                throw new ArgumentException("The texture must be a RenderTexture or a Texture2D.");
        }

        // texture is a RenderTexture (or a Texture2D)
        public static void matToTexture(Mat mat, Texture texture)
        {
            CheckSize(mat, texture);
            if (texture is RenderTexture)
                ((RenderTexture)texture).LoadRawTextureData(ToRgba(mat));
            else if (texture is Texture2D)
                matToTexture2D(mat, (Texture2D)texture);
            else
                throw new ArgumentException("The texture must be a RenderTexture or a Texture2D.");
        }

        static void CheckSize(Mat mat, Texture texture)
        {
            if (mat == null)
                throw new ArgumentNullException("mat");
            if (texture == null)
                throw new ArgumentNullException("texture");
            mat.ThrowIfDisposed();
            if (mat.cols() != texture.width || mat.rows() != texture.height)
                throw new ArgumentException("The Mat object must have the same size.");
            int type = mat.type();
            if (type != CvType.CV_8UC4 && type != CvType.CV_8UC3 && type != CvType.CV_8UC1)
                throw new ArgumentException("The Mat object must have the types 'CV_8UC4' (RGBA) , 'CV_8UC3' (RGB) or 'CV_8UC1' (GRAY).");
        }

        static byte[] ToRgba(Mat mat)
        {
            int n = mat.rows() * mat.cols(), ch = mat.channels();
            byte[] from = mat.data;
            byte[] to = new byte[n * 4];
            for (int i = 0; i < n; i++)
            {
                if (ch == 1)
                {
                    to[i * 4] = to[i * 4 + 1] = to[i * 4 + 2] = from[i];
                    to[i * 4 + 3] = 255;
                }
                else
                {
                    to[i * 4] = from[i * ch];
                    to[i * 4 + 1] = from[i * ch + 1];
                    to[i * 4 + 2] = from[i * ch + 2];
                    to[i * 4 + 3] = ch == 4 ? from[i * ch + 3] : (byte)255;
                }
            }
            return to;
        }

        static void FromRgba(byte[] from, Mat mat)
        {
            int n = mat.rows() * mat.cols(), ch = mat.channels();
            if (from.Length < n * 4)
                throw new ArgumentException("The texture must hold RGBA32 data.");
            byte[] to = mat.data;
            for (int i = 0; i < n; i++)
            {
                if (ch == 1)
                    to[i] = (byte)((from[i * 4] * 299 + from[i * 4 + 1] * 587 + from[i * 4 + 2] * 114 + 500) / 1000);
                else
                    for (int k = 0; k < ch; k++)
                        to[i * ch + k] = from[i * 4 + k];
            }
        }
    }
}
