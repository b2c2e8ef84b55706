// Stand-in for unity.webp (namespace WebP): Texture2DExt.CreateTexture2DFromWebP decodes WebP bytes with the
// Sdcb.SimdCodecs.Webp package and returns a Texture2D of the decoded (scaled) size, or null with an error Status.
using System;
using System.IO;
using Sdcb.SimdCodecs.Webp;
using UnityEngine;

namespace WebP
{
    public enum Status { SUCCESS, INVALID_DATA, UNSUPPORTED_FEATURE }

    public delegate void ScalingFunction(ref int width, ref int height);

    public static class Texture2DExt
    {
        public static ScalingFunction ScaleBy(float scale)
        {
            return (ref int width, ref int height) => {
                width = (int)(width * scale);
                height = (int)(height * scale);
            };
        }

        public static Texture2D CreateTexture2DFromWebP(byte[] webp, bool lMipmaps, bool lLinear, out Status lError, ScalingFunction scale = null)
        {
            WebpImage image;
            try {
                image = WebpDecoder.Decode(webp);
            } catch (Exception e) when (e is InvalidDataException || e is ArgumentException) {
                lError = Status.INVALID_DATA;
                return null;
            } catch (NotSupportedException) {
                lError = Status.UNSUPPORTED_FEATURE;
                return null;
            }
            int width = image.Width, height = image.Height;
            if (scale != null) scale(ref width, ref height);
            lError = Status.SUCCESS;
            return new Texture2D(width, height);
        }
    }
}
