/*
 * Static helpers for images and media paths. One scales an image down or up to fit inside a box
 * while keeping its proportions. The other joins a media reference onto a content folder and
 * collapses "." and ".." segments.
 */
using System;
using System.Drawing;

namespace Zenvizo.ContentManagement.CMSManager.Framework {
    static class ImageUtils {
        /// <summary>
        /// The smaller of the two ratios wins, so both sides fit; e.g. 800x400 into 200x200 gives
        /// ratios 0.25 and 0.5, so 0.25 and a 200x100 result.
        /// </summary>
        public static Image ResizeImage(Image image, int maxWidth, int maxHeight) {
            double resizeAmount = 1;
            double scaleToWidth = (1.0 * maxWidth) / image.Width;
            double scaleToHeight = (1.0 * maxHeight) / image.Height;
            if (scaleToWidth > scaleToHeight) resizeAmount = scaleToHeight;
            else resizeAmount = scaleToWidth;

            double height = image.Height * resizeAmount;
            double width = image.Width * resizeAmount;

            // Caps each side at its maximum in case floating-point rounding pushes it just past
            // the limit.
            if (height > maxHeight) height = maxHeight;
            if (width > maxWidth) width = maxWidth;

            return image.GetThumbnailImage((int)width, (int)height, null, IntPtr.Zero);
        }

        /// <summary>
        /// A bare name is joined to content with no further work. Otherwise "/./" is dropped and
        /// each "/../" removes the segment before it. For example, "/a/b" plus "../c.png" gives
        /// "/a/b/../c.png", and that becomes "/a/c.png".
        /// </summary>
        public static string GetFullMediaPath(string content, string media) {
            if (String.IsNullOrEmpty(content)) return media;
            string mediaPath = String.Empty;
            if (media.IndexOf('/') == -1) mediaPath = content + "/" + media;
            else {
                if (!media.StartsWith("/")) mediaPath = content + "/" + media;
                else mediaPath = media;

                mediaPath = mediaPath.Replace("/./", "/");
                int index = mediaPath.IndexOf("/../");
                while (index > -1) {
                    int startIndex = mediaPath.Substring(0, index - 1).LastIndexOf("/");
                    mediaPath = mediaPath.Remove(startIndex, index - startIndex + 3);
                    index = mediaPath.IndexOf("/../");
                }
            }

            return mediaPath;
        }
    }
}
