/*
 * Loads the document-management settings, keeps them in one shared static copy and exposes them to
 * the rest of the program, and provides argument checks that throw ArgumentException.
 * ReadConfiguration reads the DocumentManagerData section once, fills in paths taken from the
 * current request, registers this server if needed, adds trailing slashes and publishes the result
 * as DocumentManagerData.Instance. GetConfiguration turns that instance into a fixed array of
 * entries for the settings UI, and WriteConfiguration applies entries from that UI, saves them to
 * a config file and makes the saved section the live instance. Loading and saving hold the writer
 * side of DataUtil.AssetMgtConfigRW, and both need a current HTTP request.
 */
using System;
using System.Web.Configuration;
using System.Web;
using System.Runtime.Remoting;
using System.Configuration;
using System.Collections.Specialized;
using System.Web.Security;
using System.IO;
using System.Collections.Generic;
using Ektron.ASM.AssetConfig;
using Ektron.ASM.Documents.Util;
using Ektron.WindowsServices.Common;
using Ektron.Storage;

namespace AssetManagement
{
    /// <summary>
    /// Summary description for Utilities.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Per-instance dictionary; none of the static methods below read or write it.
        /// </summary>
        private StringDictionary databaseTermTable = new StringDictionary();
        #region methods
        /// <summary>
        /// This method checks if the string is null
        /// </summary>
        /// <param name="args">string to check for null</param>
        /// <param name="argName">parameter name</param>
        public static void CheckStringNotNull(string args, string argName)
        {

            // Only null fails here; an empty string passes, unlike CheckStringNotNullEmpty.
            if (args == null)
            {
                // ArgsError always throws, so control never returns to the caller after a failed
                // check.
                ArgsError(argName, new ArgumentException(argName + " cannot be null"));
            }
        }
        /// <summary>
        /// This method checks if the string is null or empty
        /// </summary>
        /// <param name="args">string to check for null or empty</param>
        /// <param name="argName">parameter name</param>
        public static void CheckStringNotNullEmpty(string args, string argName)
        {

            // An empty string gets the same "cannot be null" message as null.
            if ((args == null) || args == "")
            {
                ArgsError(argName, new ArgumentException(argName + " cannot be null"));
            }
        }
        /// <summary>
        /// This method checks if the integer is Non negative
        /// </summary>
        /// <param name="args">string to check for negative</param>
        /// <param name="argName">parameter name</param>
        public static void CheckIntNonNegative(int args, string argName)
        {
            // Zero is allowed; only values below zero throw.
            if (args < 0)
            {
                ArgsError(argName, new ArgumentException(argName + " cannot be negative"));
            }
        }
        /// <summary>
        /// This method checks if the AssetManagementData
        /// is not null
        /// </summary>
        /// <param name="amData">AssetManagementData</param>
        public static void CheckAssetManagementData(AssetMetaData amData)
        {
            // amData itself must not be null, since its properties are read directly; a null or
            // empty AssetID fails before AssetName is checked.
            CheckStringNotNullEmpty(amData.AssetID, "Asset Identification");
            CheckStringNotNullEmpty(amData.AssetName, "Asset Name");
        }
        /// <summary>
        /// This method checks if the state is null
        /// </summary>
        /// <param name="state">Asset State</param>
        public static void CheckAssetStatus(AssetStatus state)
        {
            // Acts as a whitelist: the ten named members fall through to break, and any other
            // value, such as an integer cast to AssetStatus that matches no member, reaches the
            // default branch.
            switch (state)
            {
                case AssetStatus.None:
                case AssetStatus.CheckedIn:
                case AssetStatus.CheckedOut:
                case AssetStatus.Published:
                case AssetStatus.Deleted:
                case AssetStatus.Pending:
                case AssetStatus.Saved:
                case AssetStatus.PublishingHtml:
                case AssetStatus.PublishingPdf:
                case AssetStatus.Staged:
                    break;
                default:
                    // state.ToString() is passed as the argument name, so an unnamed value shows
                    // up as its number.
                    ArgsError(state.ToString(), new ArgumentException("Asset status can only be set to None,CheckedIn,CheckedOut,Published,Deleted,Pending,Saved,publishingPdf,publishingHtml or Staged"));
                    break;
            }

        }
        /// <summary>
        /// This method checks if the Search MetaData is proper
        /// </summary>
        /// <param name="smData">Search MetaData</param>
        public static void CheckSearchMetaData(AssetSearchRequestData smData)
        {
            // Only AssetType is checked; the other fields of the request are not validated here.
            CheckStringNotNullEmpty(smData.AssetType, "AssetType");
        }
        /// <summary>
        /// This method is used to remve empty and null
        /// arrays
        /// </summary>
        /// <param name="data">array</param>
        /// <returns>array</returns>
        public static Array ReturnNullOrData(Array data)
        {
            // Null and zero-length arrays both come back as null, so callers only need a null
            // test; for example, new int[0] gives null and new int[] {5} gives the same array
            // back.
            if (data == null)
            {
                return null;
            }
            else
            {
                if (data.Length == 0)
                {
                    return null;

                }
                return data;
            }
        }
        /// <summary>
        /// This function reads the web.config and initializes the DocumentManagerData based on the value set
        /// </summary>
        public static void ReadConfiguration(string machineName)
        {
            // The writer lock covers the check, the load and the publish, so two first requests
            // cannot both load the section; 30000 is passed as the timeout.
            DataUtil.AssetMgtConfigRW.AcquireWriterLock(30000);
            try
            {
                // The first call, or the first call after GetConfiguration(true) clears the cache,
                // reads the file; later calls reuse the loaded section.
                if (_docManagement == null)
                {
                    // The as-cast gives null both when the section is missing and when it has
                    // another type; both cases reach the throw below, and the finally block still
                    // releases the lock.
                    _docManagement = WebConfigurationManager.OpenWebConfiguration(Ektron.ASM.AssetConfig.Utilities.UrlHelper.GetApplicationPath()).GetSection("DocumentManagerData") as DocumentManagerData;
                    if (_docManagement == null)
                    {
                        throw new Exception("Initialization exception make sure AssetManagement.Config is at web application root");
                    }
                    // Must run after _docManagement is assigned, because FillRequestDetails writes
                    // straight into that object.
                    FillRequestDetails();

                    // An empty UserDomain in the file falls back to the machine name passed in.
                    if (_docManagement.UserDomain == "")
                    {
                        _docManagement.UserDomain = machineName;
                    }

                    ServerData server = new ServerData();
                    // Looks up the server record by machine name; if none is found, one is created
                    // below so that ServerID is always filled.
                    server = server.GetServerData(machineName);

                    if (server == null)
                    {
                        server = new ServerData();
                        server.Identification = ConfigManager.GetNameForStore();
                        server.PdfCallbackUrl = "";
                        server.SiteAddress = machineName;
                        server.Active = true;
                        server.DateModified = DateTime.UtcNow;
                        server.Create();
                    }

                    // ServerID is stored in memory only; WriteConfiguration is what copies it into
                    // the file.
                    _docManagement.ServerID = server.Identification;
                }
                else if (_docManagement.RequestUrl != Ektron.ASM.AssetConfig.Utilities.UrlHelper.GetSiteUrl())
                {
                    FillRequestDetails();
                }

                if (_docManagement != null)
                {
                    // Runs on every call, so the trailing slashes are added again even after a
                    // section object has been replaced.
                    FixDocManagement();
                    // Publishing here makes every later reader of DocumentManagerData.Instance see
                    // the same object as _docManagement.
                    DocumentManagerData.Instance = _docManagement;
                }
            }
            finally
            {
                DataUtil.AssetMgtConfigRW.ReleaseWriterLock();
            }
            // Checked again after the lock is released, so a missing section still surfaces as an
            // exception to the caller.
            if (_docManagement == null)
            {
                throw new Exception("Initialization exception make sure AssetManagement.Config is at web application root");
            }
        }

        /// <summary>
        /// StorageLocation, WebShareDir and CatalogLoc must not be null, since Length is read on
        /// each; empty values are left as they are. DownloadFile builds file paths as
        /// StorageLocation + asset.Storage + separator + name, which relies on this trailing slash.
        /// </summary>
        private static void FixDocManagement()
        {
            if (_docManagement.StorageLocation.Length > 0)
            {
                _docManagement.StorageLocation = Ektron.ASM.AssetConfig.Utilities.Text.EnsureTrailingSlash(_docManagement.StorageLocation);
            }
            if (_docManagement.WebShareDir.Length > 0)
            {
                _docManagement.WebShareDir = Ektron.ASM.AssetConfig.Utilities.Text.EnsureTrailingSlash(_docManagement.WebShareDir);
            }
            if (_docManagement.CatalogLoc.Length > 0)
            {
                _docManagement.CatalogLoc = Ektron.ASM.AssetConfig.Utilities.Text.EnsureTrailingSlash(_docManagement.CatalogLoc);
            }
        }

        /// <summary>
        /// Needs HttpContext.Current, because the paths, the site URL and the host all come from
        /// the current request and the application cache.
        /// </summary>
        private static void FillRequestDetails()
        {
            string appPath = Ektron.ASM.AssetConfig.Utilities.UrlHelper.GetAppPhysicalPath();

            _docManagement.WebApp = Ektron.ASM.AssetConfig.Utilities.UrlHelper.GetApplicationPath() + Ektron.ASM.AssetConfig.Utilities.UrlHelper.ApplicationName;
            _docManagement.WebAppPath = appPath + Ektron.ASM.AssetConfig.Utilities.UrlHelper.ApplicationName;
            _docManagement.RequestUrl = Ektron.ASM.AssetConfig.Utilities.UrlHelper.GetSiteUrl();
            // Root is the application's physical path, without the application name that
            // WebAppPath adds.
            _docManagement.Root = appPath;

            string storageLocation = null;

            // Each folder is resolved once per application cache: a cached value is reused even
            // when RequestUrl changes and this method runs again.
            storageLocation = (string)System.Web.HttpContext.Current.Cache.Get("AssetManagement.Utilities::PublishStorageLoc");
            if (string.IsNullOrEmpty(storageLocation))
            {
                // The folder is first looked for under the application root ("~/"); if that
                // directory does not exist, the site root ("/") is used instead.
                storageLocation = System.Web.HttpContext.Current.Request.MapPath("~/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.PublishStorageName);
                if (!StorageClient.Context.Directory.Exists(storageLocation))
                {
                    storageLocation = System.Web.HttpContext.Current.Request.MapPath("/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.PublishStorageName);
                }
                // The fallback path is cached even when that directory does not exist either, so
                // the existence check is not repeated on later calls.
                System.Web.HttpContext.Current.Cache.Insert("AssetManagement.Utilities::PublishStorageLoc", storageLocation);
            }
            _docManagement.PublishStorageLoc = storageLocation;

            // Same resolve-and-cache pattern as above, for the private publish folder.
            storageLocation = (string)System.Web.HttpContext.Current.Cache.Get("AssetManagement.Utilities::PrivatePublishLoc");
            if (string.IsNullOrEmpty(storageLocation))
            {
                storageLocation = System.Web.HttpContext.Current.Request.MapPath("~/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.PrivatePublishStorageName);
                if (!StorageClient.Context.Directory.Exists(storageLocation))
                {
                    storageLocation = System.Web.HttpContext.Current.Request.MapPath("/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.PrivatePublishStorageName);
                }
                System.Web.HttpContext.Current.Cache.Insert("AssetManagement.Utilities::PrivatePublishLoc", storageLocation);
            }
            _docManagement.PrivatePublishLoc = storageLocation;

            // Same pattern for the uploaded-files work folder, under its own cache key.
            storageLocation = (string)System.Web.HttpContext.Current.Cache.Get("AssetManagement.Utilities::UploadedFilesLoc");
            if (string.IsNullOrEmpty(storageLocation))
            {
                storageLocation = System.Web.HttpContext.Current.Request.MapPath("~/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.WorkFolder);
                if (!StorageClient.Context.Directory.Exists(storageLocation))
                {
                    storageLocation = System.Web.HttpContext.Current.Request.MapPath("/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.WorkFolder);
                }
                System.Web.HttpContext.Current.Cache.Insert("AssetManagement.Utilities::UploadedFilesLoc", storageLocation);
            }
            _docManagement.UploadedFilesLoc = storageLocation;

            // Same pattern for the images folder.
            storageLocation = (string)System.Web.HttpContext.Current.Cache.Get("AssetManagement.Utilities::UploadedImagesLoc");
            if (string.IsNullOrEmpty(storageLocation))
            {
                storageLocation = System.Web.HttpContext.Current.Request.MapPath("~/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.ImagesFolder);
                if (!StorageClient.Context.Directory.Exists(storageLocation))
                {
                    storageLocation = System.Web.HttpContext.Current.Request.MapPath("/" + Ektron.ASM.AssetConfig.Utilities.UrlHelper.ImagesFolder);
                }
                System.Web.HttpContext.Current.Cache.Insert("AssetManagement.Utilities::UploadedImagesLoc", storageLocation);
            }
            _docManagement.UploadedImagesLoc = storageLocation;

            // DomainName is overwritten from the request host each time, so a value saved by
            // WriteConfiguration is replaced the next time request details are filled.
            _docManagement.DomainName = Ektron.ASM.AssetConfig.Utilities.UrlHelper.GetHost();

        }
        /// <summary>
        /// This method forces a reload of the configuration based on the modification of the config file
        /// </summary>
        /// <param name="sender">FileSystemWatcher</param>
        /// <param name="e">FileSystemEventArgs</param>
        private static void OnConfigurationChanged(Object sender, FileSystemEventArgs e)
        {
            // Reloads the live instance from the /WorkArea configuration when the changed file's
            // path contains ".config", compared case-insensitively through ToLower.
            DataUtil.AssetMgtConfigRW.AcquireReaderLock(30000);

            try
            {
                if (e.FullPath.ToLower().Contains(".config"))
                {
                    // Only DocumentManagerData.Instance is replaced; _docManagement is not
                    // touched, and the request details and trailing slashes are not reapplied
                    // here.
                    DocumentManagerData.Instance = WebConfigurationManager.OpenWebConfiguration("/WorkArea").GetSection("DocumentManagerData") as DocumentManagerData;
                }
            }
            finally
            {
                DataUtil.AssetMgtConfigRW.ReleaseReaderLock();
            }

        }
        /// <summary>
        /// This function is used to get the ConfigurationData
        /// from the web.config and populate the Configuration Class
        /// with it
        /// The wrapper to the actual method is called to provide somewhat 
        /// a layer of thread safety when modifying the configuration object.
        /// </summary>
        /// <param name="forceReadConfig">If the configuration should be loaded again from the config file</param>
        /// <returns>Configuration[]</returns>
        public static AssetManagementConfig[] GetConfiguration(bool forceReadConfig)
        {
            // With true, the section is reloaded from the file and the server ID looked up again;
            // with false, the values already in memory are returned.
            if (forceReadConfig == true)
            {      // Load configuration from config file, as on the first request, under the writer lock.
                DataUtil.AssetMgtConfigRW.AcquireWriterLock(30000);
                try
                {
                    // Clearing the cache sends ReadConfiguration down its first-load branch;
                    // ReadConfiguration then takes the same writer lock again on this thread, so
                    // the lock must allow the holding thread to reenter.
                    _docManagement = null;
                    ReadConfiguration(ServiceConfiguration.GetHostName());
                    // Repeats the server find-or-create keyed on
                    // ServiceConfiguration.GetHostName(), the same name passed to
                    // ReadConfiguration above.
                    DocumentManagerData.Instance.ServerID = GetServerId();
                }
                finally
                {
                    DataUtil.AssetMgtConfigRW.ReleaseWriterLock();
                }
            }
            // The snapshot is built after the lock is released.
            return GetConfiguration();
        }
        /// <summary>
        /// This function is used to get the ConfigurationData
        /// from the web.config and populate the Configuration Class
        /// with it
        /// </summary>
        /// <returns>Configuration[]</returns>
        public static AssetManagementConfig[] GetConfiguration()
        {
            // The config file is cached, so this is fast
            AssetManagementConfig[] arrConfigData = new AssetManagementConfig[AssetManagementConfig.ConfigCount];

            // Indexes 0 to 11 are filled, so ConfigCount must be at least 12; any slots past 11
            // stay null.
            arrConfigData[0] = new AssetManagementConfig();
            arrConfigData[0].ConfigType = ConfigType.StorageLocation;
            arrConfigData[0].ConfigData = DocumentManagerData.Instance.StorageLocation;
            // StorageLocation, WebShareDir, CatalogName, CatalogLoc and Version are flagged
            // read-only; the rest are flagged editable.
            arrConfigData[0].ConfigReadOnly = true;

            arrConfigData[1] = new AssetManagementConfig();
            arrConfigData[1].ConfigType = ConfigType.WebShareDir;
            arrConfigData[1].ConfigData = DocumentManagerData.Instance.WebShareDir;
            arrConfigData[1].ConfigReadOnly = true;

            arrConfigData[2] = new AssetManagementConfig();
            arrConfigData[2].ConfigType = ConfigType.CatalogName;
            arrConfigData[2].ConfigData = DocumentManagerData.Instance.CatalogName;
            arrConfigData[2].ConfigReadOnly = true;

            arrConfigData[3] = new AssetManagementConfig();
            arrConfigData[3].ConfigType = ConfigType.CatalogLoc;
            arrConfigData[3].ConfigData = DocumentManagerData.Instance.CatalogLoc;
            arrConfigData[3].ConfigReadOnly = true;

            arrConfigData[4] = new AssetManagementConfig();
            arrConfigData[4].ConfigType = ConfigType.DomainName;
            arrConfigData[4].ConfigData = DocumentManagerData.Instance.DomainName;
            arrConfigData[4].ConfigReadOnly = false;

            arrConfigData[5] = new AssetManagementConfig();
            arrConfigData[5].ConfigType = ConfigType.FileTypes;
            arrConfigData[5].ConfigData = DocumentManagerData.Instance.FileTypes;
            arrConfigData[5].ConfigReadOnly = false;

            arrConfigData[6] = new AssetManagementConfig();
            arrConfigData[6].ConfigType = ConfigType.Logging;
            // Logging and NotifyServer (index 8) always carry an empty string; neither is read
            // from the settings.
            arrConfigData[6].ConfigData = "";
            arrConfigData[6].ConfigReadOnly = false;

            arrConfigData[7] = new AssetManagementConfig();
            arrConfigData[7].ConfigType = ConfigType.Version;
            arrConfigData[7].ConfigData = DocumentManagerData.Instance.InstalledVersion;
            arrConfigData[7].ConfigReadOnly = true;

            arrConfigData[8] = new AssetManagementConfig();
            arrConfigData[8].ConfigType = ConfigType.NotifyServer;
            arrConfigData[8].ConfigData = "";
            arrConfigData[8].ConfigReadOnly = false;

            arrConfigData[9] = new AssetManagementConfig();
            arrConfigData[9].ConfigType = ConfigType.UserDomain;
            arrConfigData[9].ConfigData = DocumentManagerData.Instance.UserDomain;
            arrConfigData[9].ConfigReadOnly = false;

            arrConfigData[10] = new AssetManagementConfig();
            arrConfigData[10].ConfigType = ConfigType.LoadBalanced;
            // LoadBalanced is an integer in the settings and travels as text; WriteConfiguration
            // parses it back.
            arrConfigData[10].ConfigData = DocumentManagerData.Instance.LoadBalanced.ToString();
            arrConfigData[10].ConfigReadOnly = false;

            arrConfigData[11] = new AssetManagementConfig();
            arrConfigData[11].ConfigType = ConfigType.PdfGenerator;
            arrConfigData[11].ConfigData = DocumentManagerData.Instance.PdfGenerator;
            arrConfigData[11].ConfigReadOnly = false;

            return arrConfigData;
        }
        /// <summary>
        /// This function is used to write the configuration data
        /// to the web.config and update the in-memory object.
        /// The wrapper to the actual method is called to provide somewhat
        /// a layer of thread safety when manipulating the configuration object.
        /// </summary>
        /// <param name="configDataArray">New Configuration settings from UI</param>
        /// <param name="path">Path of the web.config to be updated</param>
        public static void WriteConfiguration(AssetManagementConfig[] configDataArray, string path)
        {
            // Entries are applied to the live instance one by one before the lock is taken, and
            // ConfigReadOnly is not consulted, so entries such as StorageLocation are applied too.
            foreach (AssetManagementConfig config in configDataArray)
            {
                // PdfGenerator, Logging, Version and NotifyServer entries reach the default branch
                // and change nothing.
                switch (config.ConfigType)
                {
                    case ConfigType.StorageLocation:
                        DocumentManagerData.Instance.StorageLocation = config.ConfigData;
                        break;
                    case ConfigType.WebShareDir:
                        DocumentManagerData.Instance.WebShareDir = config.ConfigData;
                        break;
                    case ConfigType.CatalogName:
                        DocumentManagerData.Instance.CatalogName = config.ConfigData;
                        break;
                    case ConfigType.CatalogLoc:
                        DocumentManagerData.Instance.CatalogLoc = config.ConfigData;
                        break;
                    case ConfigType.DomainName:
                        DocumentManagerData.Instance.DomainName = config.ConfigData;
                        break;
                    case ConfigType.FileTypes:
                        DocumentManagerData.Instance.FileTypes = config.ConfigData;
                        break;
                    case ConfigType.LoadBalanced:
                        // Int32.Parse throws on non-numeric text such as "yes"; entries earlier in
                        // the array have then already changed the live instance, while the file is
                        // not written.
                        DocumentManagerData.Instance.LoadBalanced = Int32.Parse(config.ConfigData);
                        break;
                    case ConfigType.UserDomain:
                        DocumentManagerData.Instance.UserDomain = config.ConfigData;
                        break;
                    default:
                        break;
                }
            }
            //write this into the documentmanagerdata and Posthandlerdata class's configsetup
            DataUtil.AssetMgtConfigRW.AcquireWriterLock(30000);
            try
            {
                // Opens the config file at the virtual path given, mapped to its physical
                // directory, so the caller chooses which web.config is updated.
                System.Configuration.Configuration configFile = WebConfigurationManager.OpenMappedWebConfiguration(new WebConfigurationFileMap { VirtualDirectories = { { path, new VirtualDirectoryMapping(System.Web.Hosting.HostingEnvironment.MapPath(path), true) } } }, path);
                // That file must contain a DocumentManagerData section; otherwise docmgrData is
                // null and the first assignment below throws.
                DocumentManagerData docmgrData = configFile.GetSection("DocumentManagerData") as DocumentManagerData;
                // this is done so that the encoding is maintained correctly.
                docmgrData.CatalogLoc = DocumentManagerData.Instance.CatalogLoc;
                docmgrData.CatalogName = DocumentManagerData.Instance.CatalogName;
                docmgrData.DomainName = DocumentManagerData.Instance.DomainName;
                docmgrData.FileTypes = DocumentManagerData.Instance.FileTypes;
                docmgrData.InstalledVersion = DocumentManagerData.Instance.InstalledVersion;
                docmgrData.PdfGenerator = DocumentManagerData.Instance.PdfGenerator;
                docmgrData.StorageLocation = DocumentManagerData.Instance.StorageLocation;
                docmgrData.UserDomain = DocumentManagerData.Instance.UserDomain;
                docmgrData.WebShareDir = DocumentManagerData.Instance.WebShareDir;
                docmgrData.LoadBalanced = DocumentManagerData.Instance.LoadBalanced;
                docmgrData.ServerID = DocumentManagerData.Instance.ServerID;
                docmgrData.ServicePort = DocumentManagerData.Instance.ServicePort;
                // Only modified values are written; the values are saved as the UI sent them,
                // since FixDocManagement adds trailing slashes only after the save.
                configFile.Save(ConfigurationSaveMode.Modified);
                // the saved section becomes the live instance; the request details and trailing slashes are written into it
                DocumentManagerData.Instance = _docManagement = docmgrData;
                // Needs a current request, like ReadConfiguration.
                FillRequestDetails();
                FixDocManagement();
            }
            finally
            {
                DataUtil.AssetMgtConfigRW.ReleaseWriterLock();
            }
        }
        /// <summary>
        /// Adds the live instance to the given configuration under the section name
        /// "enterpriseLibrary.ConfigurationSource" and saves the whole file.
        /// </summary>
        private static void SaveSection(System.Configuration.Configuration config)
        {
            config.Sections.Add("enterpriseLibrary.ConfigurationSource", DocumentManagerData.Instance);
            config.Save();
        }
        /// <summary>
        /// Removes the section that SaveSection adds, then saves the file.
        /// </summary>
        private static void RemoveSection(System.Configuration.Configuration config)
        {
            config.Sections.Remove("enterpriseLibrary.ConfigurationSource");
            config.Save();
        }
        #endregion
        #region variables
        /// <summary>
        /// Cached DocumentManagerData section; null until the first ReadConfiguration and again
        /// during a forced reload. Assigned while the writer lock is held and published as
        /// DocumentManagerData.Instance.
        /// </summary>
        static DocumentManagerData _docManagement;
        #endregion
        #region private methods
        /// <summary>
        /// Throws ex as given; the argument name is already part of the message the caller built.
        /// </summary>
        private static void ArgsError(string argName, Exception ex)
        {
            throw ex;
        }
        /// <summary>
        /// Returns the identification of this host's server record, creating and saving a new
        /// record with ConfigManager.GetNameForStore() as its identification when none exists, so
        /// the result is never taken from a missing record.
        /// </summary>
        private static string GetServerId()
        {
            ServerData server = new ServerData();
            server = server.GetServerData(ServiceConfiguration.GetHostName());

            if (server == null)
            {
                server = new ServerData();
                server.Identification = ConfigManager.GetNameForStore();
                server.PdfCallbackUrl = "";
                server.SiteAddress = ServiceConfiguration.GetHostName();
                server.Active = true;
                server.DateModified = DateTime.UtcNow;
                server.Create();
            }

            return server.Identification;
        }
        #endregion
    }

}
