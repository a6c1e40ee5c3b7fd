/*
 * Hands callers a new document service object on every call.
 */
namespace Zenvizo.ContentManagement.CMSManager.Framework {
    public class ServiceFactory {
        public static Services.DocumentProxy CreateDocumentService() {
            return new Services.DocumentProxy();
        }
    }
}
