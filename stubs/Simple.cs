// Stand-ins for small pieces of the maker's libraries that src/ uses:
// .WindowsServices.Common, .Storage, .Cms.CookieEncryption,
// .FileSync.Common, .ASM.Documents.Util and .ASM.AssetConfig.Utilities.
// Written from their callers in src/ only.
using System;
using System.IO;
using System.Threading;
using System.Web;

namespace Ektron.WindowsServices.Common
{
    public static class ServiceConfiguration
    {
        public static string GetHostName()
        {
            return System.Net.Dns.GetHostName();
        }
    }
}

namespace Ektron.Storage
{
    public class StorageClient
    {
        public static readonly StorageClient Context = new StorageClient();
        public readonly FileStore File = new FileStore();
        public readonly DirectoryStore Directory = new DirectoryStore();

        public class FileStore
        {
            public bool Exists(string path) { return System.IO.File.Exists(path); }
            public void Delete(string path) { System.IO.File.Delete(path); }
            public Stream DownloadStream(string path) { return System.IO.File.OpenRead(path); }
        }

        public class DirectoryStore
        {
            public bool Exists(string path) { return System.IO.Directory.Exists(path); }
        }
    }
}

namespace Ektron.Cms.CookieEncryption
{
    // The encoding of the "ecm" cookie is not rebuilt: this decodes nothing.
    public static class SecureCookie
    {
        public static HttpCookie Decode(HttpCookie cookie)
        {
            return cookie;
        }
    }
}

namespace Ektron.FileSync.Common
{
    public class SitePathsForSync
    {
        public string AssetsPath { get; set; }
        public string PrivateAssetsPath { get; set; }
        public string UploadedFilesPath { get; set; }
        public string UploadedImagesPath { get; set; }
    }
}

namespace Ektron.ASM.Documents.Util
{
    public static class DataUtil
    {
        public static readonly ReaderWriterLock AssetMgtConfigRW = new ReaderWriterLock();
    }
}

namespace Ektron.ASM.AssetConfig.Utilities
{
    public static class UrlHelper
    {
        public const string PublishStorageName = "assets";
        public const string PrivatePublishStorageName = "privateassets";
        public const string WorkFolder = "uploadedfiles";
        public const string ImagesFolder = "uploadedimages";

        // The application's own name below its virtual path; it is served at that path itself.
        public static string ApplicationName { get { return ""; } }

        public static string GetApplicationPath()
        {
            return HttpRuntime.AppDomainAppVirtualPath;
        }

        public static string GetAppPhysicalPath()
        {
            return HttpRuntime.AppDomainAppPath;
        }

        public static string GetSiteUrl()
        {
            Uri url = HttpContext.Current.Request.Url;
            return url.GetLeftPart(UriPartial.Authority) + Text.EnsureTrailingSlash(GetApplicationPath());
        }

        public static string GetHost()
        {
            return HttpContext.Current.Request.Url.Host;
        }
    }

    public static class Text
    {
        public static string EnsureTrailingSlash(string path)
        {
            if (path.EndsWith("/") || path.EndsWith("\\"))
            {
                return path;
            }
            return path + (path.Contains("\\") ? "\\" : "/");
        }
    }
}
