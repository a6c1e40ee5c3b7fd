/*
 * Keeps one preview URL string in a static field, shared process-wide and empty until assigned.
 */
using System;

namespace Zenvizo.ContentManagement.CMSManager.Framework {
    public class GlobalCache {
        private static string sitePreviewUrl = String.Empty;

        public static string SitePreviewUrl {
            get { return GlobalCache.sitePreviewUrl; }
            set { GlobalCache.sitePreviewUrl = value; }
        }
    }
}
