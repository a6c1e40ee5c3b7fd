/*
 * Normalises channel paths to one leading slash and no trailing slash, and derives a channel's
 * parent from that form.
 */
using System;

namespace Zenvizo.ContentManagement.CMSManager.Framework {
    class NodeUtils {
        /// <summary>
        /// Whitespace is trimmed before slashes, e.g. "  news/sport/ " becomes "/news/sport"; blank
        /// or all-slash input becomes "/".
        /// </summary>
        public static string FormatChannelStr(string channel) {
            if (channel == null) return null;

            channel = channel.Trim();
            if (channel.Trim('/') == String.Empty) 
                channel = "/";
            else
                channel = "/" + channel.Trim('/');

            return channel;
        }

        /// <summary>
        /// Root has no parent and returns null, and a top-level channel such as "/news" yields "/".
        /// </summary>
        public static string GetParentChannelStr(string channel) {
            if (channel == null) return null;

            channel = FormatChannelStr(channel);

            string parentChannel = null;
            bool isAtRootLevel = channel == "/";
            if (!isAtRootLevel) {
                parentChannel = channel.Substring(0, channel.LastIndexOf('/'));
                if (parentChannel == String.Empty) parentChannel = "/";
            }

            return parentChannel;
        }
    }
}
