/*
 * Checks service arguments, throwing ArgumentException on bad input, and loads, publishes and
 * saves the document manager settings. ReadConfiguration reads the DocumentManagerData section
 * from the web configuration into a static object. It fills that object's per-request paths from
 * the current HTTP request and the ASP.NET cache, registers this machine as a server record, and
 * publishes the object as DocumentManagerData.Instance. GetConfiguration turns Instance into an
 * array of typed entries, and WriteConfiguration applies such an array back and saves it. The
 * static object and Instance are shared by all requests, and loads and saves take the writer lock
 * of DataUtil.AssetMgtConfigRW.
 */
using System;
using System.Web;
using System.Resources;
using System.Configuration;
using System.Web.Security;
using System.Web.Caching;
using System.Web.Configuration;
using System.Collections.Specialized;
using System.Security.Principal;
using System.IO;
using System.Security.Cryptography;
using Ektron.ASM.AssetConfig;
using Ektron.ASM.AssetConfig.Utilities;

namespace AssetManagement
{
    /// <summary>
    /// Common utility methods for the asset management service
    /// </summary>
    public class Utilities
    {
        #region member variables
        /// <summary>
        /// Shared by every request in the application domain; null means the section has not been
        /// loaded yet. ReadConfiguration tests it to choose between a full load and a refresh, and
        /// GetConfiguration(true) and WriteConfiguration replace it.
        /// </summary>
        private static DocumentManagerData _docManagement=null;
        private StringDictionary databaseTermTable = new StringDictionary();
        #endregion

        #region methods
        /// <summary>
        /// Checks for non Null string pramater
        /// </summary>
        /// <param name="args">String Parameter</param>
        /// <param name="argName">String Parameter Name</param>
        public static void CheckStringNotNull(string args, string argName)
        {
            // Only null is rejected here; an empty string passes, unlike CheckStringNotNullEmpty.
            if (args == null)
            {
                ArgsError(argName,new ArgumentException(argName + " cannot be null"));
            }
        }
        public static void CheckStringNotNullEmpty(string args, string argName)
        {
            // Null and "" both throw, with the same "cannot be null" message; a string of spaces
            // passes.
            if (args == null || args == "")
            {
                ArgsError(argName,new ArgumentException(argName + " cannot be null"));
            }
        }
        /// <summary>
        /// Checks for non negative integer parameter
        /// </summary>
        /// <param name="args">Integer Parameter</param>
        /// <param name="argName">Integer Parameter Name</param>
        public static void CheckIntNonNegative(int args, string argName )
        {
            // Zero is accepted; only values below zero throw.
            if(args<0 )
            {
                ArgsError(argName,new ArgumentException(argName + " cannot be negative" ));
            }
        }
        /// <summary>
        /// Checks for Validity of the structure values
        /// </summary>
        /// <param name="amData">Asset metadata object</param>
        public static void CheckAssetManagementData( AssetMetaData amData )
        {
            // AssetID is checked first, so when both fields are empty the exception names "Asset
            // Identification". A null amData fails with NullReferenceException before either
            // check.
            CheckStringNotNullEmpty(amData.AssetID,"Asset Identification");
            CheckStringNotNullEmpty(amData.AssetName,"Asset Name" );
        }
        /// <summary>
        /// Checks for Validity of the asset status
        /// </summary>
        /// <param name="state">AssetStatus type</param>
        public static void CheckAssetStatus(AssetStatus state )
        {
            // The ten listed statuses fall through to break and are accepted. Any other value,
            // including an integer cast to AssetStatus that names no member, reaches default and
            // throws.
            switch(state )
            {
                case AssetStatus.None:
                case AssetStatus.CheckedIn:
                case AssetStatus.CheckedOut:
                case AssetStatus.Published:
                case AssetStatus.Deleted:
                case AssetStatus.Pending:
                case AssetStatus.Saved:
                case AssetStatus.Publishing_pdf:
                case AssetStatus.Publishing_html:
                case AssetStatus.Staged:
                    break;
                default:
                    // For an undefined value, state.ToString() gives the number, which is what
                    // gets passed as the argument name.
                    ArgsError(state.ToString(),new ArgumentException("Asset status can only be set to None,CheckedIn,CheckedOut,Published,Deleted,Pending,Saved,publishingPdf,publishingHtml or Staged"));
                    break;
            }
        }

        /// <summary>
        /// Checks for CheckSearchMetaData structure integrity. 
        /// </summary>
        /// <param name="smData">Search request data</param>
        public static void CheckSearchMetaData(AssetSearchRequestData smData)
        {
            CheckStringNotNullEmpty(smData.AssetType,"AssetType" );
        }

        /// <summary>
        /// Checks for Validity of array
        /// </summary>
        /// <param name="data">Array to Check</param>
        /// <returns></returns>
        public static Array ReturnNullOrData(Array data)
        {
            // Null and zero-length arrays both come back as null, so callers test one case. For
            // example, new int[0] returns null and new int[] { 5 } is returned as given.
            if(data == null)
            {
                return null;
            }
            if(data.Length == 0)
            {
                return null;
            }
            return data;
        }

        /// <summary>
        /// Read Configuration from Web.Config file
        /// </summary>
        public static void ReadConfiguration(string machineName)
        {
           // Settings are read and written under the writer lock, with a 30000 ms timeout, so two
           // first requests, or a save in WriteConfiguration, cannot interleave with this load.
           // If the lock cannot be had in time, the call throws before the try block, so the
           // finally block never releases a lock that was not taken.
           DataUtil.AssetMgtConfigRW.AcquireWriterLock(30000);
            try
            {
                // The full load and the server registration run once per application domain, and
                // again after a forced read, because _docManagement is static. Later calls only refresh the request fields
                // when the site URL changes, then reapply the trailing slashes and republish the
                // instance.
                if(_docManagement == null)
                {
                    // The section is read from the web configuration of the current application
                    // path, so this needs a running web request context.
                    System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration(UrlHelper.GetApplicationPath());
                    _docManagement = config.GetSection("DocumentManagerData") as DocumentManagerData;
                    // FillRequestDetails writes into _docManagement, so an absent section fails
                    // here with the initialization error.
                    if (_docManagement == null)
                        throw new Exception("Initialization exception make sure AssetManagement.Config is at web application root");
                    // Runs before the defaults and server lookup, because it needs
                    // HttpContext.Current to fill the URL and physical path fields.
                    FillRequestDetails();

                    //fill blank configs
                    if (_docManagement.UserDomain == "")
                        _docManagement.UserDomain = machineName;

                    //get serverid from database
                    ServerData server = new ServerData();
                    // GetServerData returns null when no server row matches the machine name. In
                    // that case a row is created so that ServerID is always set after a full load.
                    server = server.GetServerData(machineName);
                    if (server == null)
                    {
                        //automatically add name to server list database
                        server = new ServerData();
                        // The new row's identification comes from ConfigManager.GetNameForStore(),
                        // and this same value becomes _docManagement.ServerID below.
                        server.Identification = ConfigManager.GetNameForStore();
                        server.PdfCallbackUrl = "";
                        server.SiteAddress = machineName;
                        server.Active = true;
                        server.DateModified = DateTime.UtcNow;
                        server.Create();
                    }
                    _docManagement.ServerID = server.Identification;
                    


                }
                else if (_docManagement.RequestUrl != UrlHelper.GetSiteUrl())
                {
                    FillRequestDetails();
                }
      
                if (_docManagement != null)
                {
                    // Runs on every call, not only after a full load, so paths written through
                    // WriteConfiguration or the initial load always end with a slash before being
                    // published.
                    FixDocManagement();
                    // Publishing the static object itself means that later changes through
                    // _docManagement are also visible through Instance until one of them is
                    // replaced.
                    DocumentManagerData.Instance = _docManagement;                   
                }

            }
            finally
            {
                DataUtil.AssetMgtConfigRW.ReleaseWriterLock();
            }
            // This check runs after the lock is released, so the exception never leaves the writer
            // lock held.
            if (_docManagement == null)
            {
                throw new Exception("Initialization exception make sure AssetManagement.Config is at web application root");
            }
        }
        private static void FixDocManagement()
        {
            // Only non-empty paths go through Text.EnsureTrailingSlash; empty values are left
            // unchanged.
            if (_docManagement.StorageLocation.Length > 0)
                _docManagement.StorageLocation = Text.EnsureTrailingSlash(_docManagement.StorageLocation);
            if (_docManagement.WebShareDir.Length > 0)
                _docManagement.WebShareDir = Text.EnsureTrailingSlash(_docManagement.WebShareDir);
            if (_docManagement.CatalogLoc.Length > 0)
                _docManagement.CatalogLoc = Text.EnsureTrailingSlash(_docManagement.CatalogLoc);
        }
        private static void FillRequestDetails()
        {
            // Copies URL and physical path details of the current request onto _docManagement, so
            // it needs HttpContext.Current. ReadConfiguration calls it again when the site URL
            // changes.
            string app = UrlHelper.GetAppPhysicalPath();
            // The web app value joins the application path and UrlHelper.ApplicationName; the
            // physical path below joins the same name to the application's physical path.
            _docManagement.WebApp = UrlHelper.GetApplicationPath() + UrlHelper.ApplicationName;
            _docManagement.WebAppPath = app + UrlHelper.ApplicationName;
            _docManagement.RequestUrl = UrlHelper.GetSiteUrl();
            _docManagement.Root = app;
            string loc = null;
            // Each of the four folder paths is resolved once and kept in the ASP.NET cache under
            // its own key. A missing or empty cached value makes it resolve again.
            loc = (string)HttpContext.Current.Cache.Get("AssetManagement.Utilities::PublishStorageLoc");
            if (string.IsNullOrEmpty(loc))
            {
                // The app-relative "~/" mapping is tried first. If the storage client reports that
                // directory missing, the site-root "/" mapping is used instead, and that result is
                // cached whether or not it exists.
                loc = HttpContext.Current.Request.MapPath("~/" + UrlHelper.PublishStorageName);
                if (!Ektron.Storage.StorageClient.Context.Directory.Exists(loc))
                {
                    loc = HttpContext.Current.Request.MapPath("/" + UrlHelper.PublishStorageName);
                }
                // Insert is given no expiration, so the path stays cached until ASP.NET removes
                // the item. After that, the next refresh maps it again.
                HttpContext.Current.Cache.Insert("AssetManagement.Utilities::PublishStorageLoc", loc);
            }
            _docManagement.PublishStorageLoc = loc;
            loc = (string)HttpContext.Current.Cache.Get("AssetManagement.Utilities::PrivatePublishLoc");
            if (string.IsNullOrEmpty(loc))
            {
                // Same lookup order and caching as the publish storage path, for the private
                // publish folder.
                loc = HttpContext.Current.Request.MapPath("~/" + UrlHelper.PrivatePublishStorageName);
                if (!Ektron.Storage.StorageClient.Context.Directory.Exists(loc))
                {
                    loc = HttpContext.Current.Request.MapPath("/" + UrlHelper.PrivatePublishStorageName);
                }
                HttpContext.Current.Cache.Insert("AssetManagement.Utilities::PrivatePublishLoc", loc);
            }            
            _docManagement.PrivatePublishLoc = loc;
            loc = (string)HttpContext.Current.Cache.Get("AssetManagement.Utilities::UploadedFilesLoc");
            if (string.IsNullOrEmpty(loc))
            {
                // Same lookup order and caching, for the work folder used for uploaded files.
                loc = HttpContext.Current.Request.MapPath("~/" + UrlHelper.WorkFolder);
                if (!Ektron.Storage.StorageClient.Context.Directory.Exists(loc))
                {
                    loc = HttpContext.Current.Request.MapPath("/" + UrlHelper.WorkFolder);
                }
                HttpContext.Current.Cache.Insert("AssetManagement.Utilities::UploadedFilesLoc", loc);
            }
            _docManagement.UploadedFilesLoc = loc;
            loc = (string)HttpContext.Current.Cache.Get("AssetManagement.Utilities::UploadedImagesLoc");
            if (string.IsNullOrEmpty(loc))
            {
                // Same lookup order and caching, for the images folder.
                loc = HttpContext.Current.Request.MapPath("~/" + UrlHelper.ImagesFolder);
                if (!Ektron.Storage.StorageClient.Context.Directory.Exists(loc))
                {
                    loc = HttpContext.Current.Request.MapPath("/" + UrlHelper.ImagesFolder);
                }
                HttpContext.Current.Cache.Insert("AssetManagement.Utilities::UploadedImagesLoc", loc);
            }            
            _docManagement.UploadedImagesLoc = loc;
            // The domain name is overwritten with the request host on every fill. This replaces
            // any DomainName value loaded from the section.
            _docManagement.DomainName = UrlHelper.GetHost();
        }

        /// <summary>
        /// Configuration File Change Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void OnConfigurationChanged(object sender, FileSystemEventArgs e)
        {
            // Only the reader lock is taken, so this can run at the same time as other readers but
            // not during a ReadConfiguration or WriteConfiguration that holds the writer lock.
            DataUtil.AssetMgtConfigRW.AcquireReaderLock(30000);
            try 
            {
                // The test uses lowercase, so a change to any path containing ".config" in any
                // letter case reloads the section.
                if (e.FullPath.ToLower().Contains(".config"))
                {
                    // Reads from the fixed "/WorkArea" path rather than UrlHelper's application
                    // path.
                    System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration("/WorkArea");
                    // This local variable hides the static field, so only Instance is replaced and
                    // the static object is left as it was. The new instance gets neither
                    // FillRequestDetails nor FixDocManagement. If the section is missing or of
                    // another type, the as cast makes Instance null.
                    DocumentManagerData _docManagement = config.GetSection("DocumentManagerData") as DocumentManagerData;
                    DocumentManagerData.Instance = _docManagement;
                }
            }
            finally 
            {
                DataUtil.AssetMgtConfigRW.ReleaseReaderLock();
            }
        }


        public static AssetManagementConfig[] GetConfiguration(bool forceReadConfig)
        {
            // A forced read loads the instance again from the web configuration through
            // ReadConfiguration, under the writer lock, so the request paths and trailing slashes
            // are filled in as on the first request, and resolves the server ID by host name.
            if (forceReadConfig)
            {
                DataUtil.AssetMgtConfigRW.AcquireWriterLock(30000);
                try
                {
                    // Clearing the static field sends ReadConfiguration down its full-load branch.
                    // ReadConfiguration takes the same writer lock again while this method holds
                    // it.
                    _docManagement = null;
                    ReadConfiguration(Ektron.WindowsServices.Common.ServiceConfiguration.GetHostName());

                    //get "correct" serverid for each machine, different conditions..
                    DocumentManagerData.Instance.ServerID = GetServerId();
                }
                finally
                {
                    DataUtil.AssetMgtConfigRW.ReleaseWriterLock();
                }
            }

            // Forced or not, the result is built from the current Instance by the overload below.
            return GetConfiguration();

        }
        /// <summary>
        /// Retrieves Configuration settings
        /// </summary>
        /// <returns>array of AssetManagementConfig configuration</returns>
        public static AssetManagementConfig[] GetConfiguration()
        {
            // Indexes 0 through 11 are filled below, so ConfigCount must be at least 12 or the
            // assignments throw IndexOutOfRangeException. Any slot past 11 stays null. Instance
            // must already be set, or the first read throws NullReferenceException.
            AssetManagementConfig[] arrConfigData = new AssetManagementConfig[AssetManagementConfig.ConfigCount];
            arrConfigData[0] = new AssetManagementConfig();
            arrConfigData[0].ConfigType = ConfigType.StorageLocation;
            arrConfigData[0].ConfigData = DocumentManagerData.Instance.StorageLocation;
            // The four storage and catalog entries and InstalledVersion are marked read-only.
            // DomainName, FileTypes, UserDomain, LoadBalanced, PDFGenerator and the two empty
            // entries are not.
            arrConfigData[0].ConfigReadOnly = true;
            arrConfigData[1] = new AssetManagementConfig();
            arrConfigData[1].ConfigType = ConfigType.WebShareDir ;
            arrConfigData[1].ConfigData = DocumentManagerData.Instance.WebShareDir;
            arrConfigData[1].ConfigReadOnly = true;
            arrConfigData[2] = new AssetManagementConfig();
            arrConfigData[2].ConfigType = ConfigType.CatalogName ;
            arrConfigData[2].ConfigData = DocumentManagerData.Instance.CatalogName;
            arrConfigData[2].ConfigReadOnly = true;
            arrConfigData[3] = new AssetManagementConfig();
            arrConfigData[3].ConfigType = ConfigType.CatalogLoc ;
            arrConfigData[3].ConfigData = DocumentManagerData.Instance.CatalogLoc;
            arrConfigData[3].ConfigReadOnly = true;
            arrConfigData[4] = new AssetManagementConfig();
            arrConfigData[4].ConfigType = ConfigType.DomainName;
            arrConfigData[4].ConfigData = DocumentManagerData.Instance.DomainName;
            arrConfigData[4].ConfigReadOnly = false;
            arrConfigData[5] = new AssetManagementConfig();
            arrConfigData[5].ConfigType = ConfigType.FileTypes ;
            arrConfigData[5].ConfigData = DocumentManagerData.Instance.FileTypes;
            arrConfigData[5].ConfigReadOnly = false;
            arrConfigData[6] = new AssetManagementConfig();
            arrConfigData[6].ConfigType = ConfigType.AdministratorContactNumber;
            // Always an empty string; no field of Instance is read for it.
            arrConfigData[6].ConfigData = string.Empty;
            arrConfigData[6].ConfigReadOnly = false;
            arrConfigData[7] = new AssetManagementConfig();
            arrConfigData[7].ConfigType = ConfigType.InstalledVersion;
            arrConfigData[7].ConfigData = DocumentManagerData.Instance.InstalledVersion;
            arrConfigData[7].ConfigReadOnly = true;
            arrConfigData[8] = new AssetManagementConfig();
            arrConfigData[8].ConfigType = ConfigType.LastAccessTriggerTime;
            // Always an empty string, as with the contact number entry.
            arrConfigData[8].ConfigData = string.Empty;
            arrConfigData[8].ConfigReadOnly = false;
            arrConfigData[9] = new AssetManagementConfig();
            arrConfigData[9].ConfigType =ConfigType.UserDomain;
            arrConfigData[9].ConfigData = DocumentManagerData.Instance.UserDomain;
            arrConfigData[9].ConfigReadOnly = false;
            arrConfigData[10] = new AssetManagementConfig();
            arrConfigData[10].ConfigType = ConfigType.LoadBalanced;
            // LoadBalanced is an integer and is sent as its decimal text. WriteConfiguration
            // parses it back with int.Parse, so 1 round-trips as "1".
            arrConfigData[10].ConfigData = DocumentManagerData.Instance.LoadBalanced.ToString();
            arrConfigData[10].ConfigReadOnly = false;
            arrConfigData[11] = new AssetManagementConfig();
            arrConfigData[11].ConfigType = ConfigType.PDFGenerator;
            arrConfigData[11].ConfigData = DocumentManagerData.Instance.PdfGenerator;
            arrConfigData[11].ConfigReadOnly = false;
            return arrConfigData;

        }
        /// <summary>
        /// Update the Configuration settings
        /// </summary>
        /// <param name="configDataArray">array of AssetManagementConfig configuration</param>
        /// <param name="path">Configuration Path</param>
        public static void WriteConfiguration(AssetManagementConfig[] configDataArray, string path)
        {
            // Entries are applied to Instance in array order. If one type appears twice, the later
            // value wins.
            for (int index = 0; index < configDataArray.Length; index++)
            {
                switch (configDataArray[index].ConfigType)
                {
                    case ConfigType.StorageLocation:
                        DocumentManagerData.Instance.StorageLocation = configDataArray[index].ConfigData;
                        break;
                    case ConfigType.WebShareDir:
                        DocumentManagerData.Instance.WebShareDir = configDataArray[index].ConfigData;
                        break;
                    case ConfigType.CatalogName:
                        DocumentManagerData.Instance.CatalogName = configDataArray[index].ConfigData;
                        break;
                    case ConfigType.CatalogLoc:
                        DocumentManagerData.Instance.CatalogLoc = configDataArray[index].ConfigData;
                        break;
                    case ConfigType.DomainName:
                        DocumentManagerData.Instance.DomainName = configDataArray[index].ConfigData;
                        break;
                    case ConfigType.FileTypes:
                        DocumentManagerData.Instance.FileTypes = configDataArray[index].ConfigData;
                        break;
                    case ConfigType.UserDomain:
                        DocumentManagerData.Instance.UserDomain = configDataArray[index].ConfigData;
                        break;
                    case ConfigType.LoadBalanced:
                        // int.Parse throws FormatException on text such as "yes" or "". Entries
                        // before it have then already changed Instance, and nothing has been saved
                        // to the file.
                        DocumentManagerData.Instance.LoadBalanced = int.Parse(configDataArray[index].ConfigData);
                        break;
                    // PDFGenerator, InstalledVersion, AdministratorContactNumber and
                    // LastAccessTriggerTime fall here and are not applied. The PDF generator and
                    // version saved below therefore come from Instance as it already was.
                    default:
                        break;
                }

                
            }
            DataUtil.AssetMgtConfigRW.AcquireWriterLock(30000);
            try
            {
                // The path argument chooses which configuration file is opened and saved. It can
                // differ from the application path that ReadConfiguration uses.
                System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration(path);
                // The section is read fresh from the file at the given path into the static
                // _docManagement. The live values are then copied onto it, so only these fields
                // are saved back.
                _docManagement = config.GetSection("DocumentManagerData") as DocumentManagerData;
                _docManagement.CatalogLoc = DocumentManagerData.Instance.CatalogLoc;
                _docManagement.CatalogName = DocumentManagerData.Instance.CatalogName;
                _docManagement.DomainName = DocumentManagerData.Instance.DomainName;
                _docManagement.FileTypes = DocumentManagerData.Instance.FileTypes;
                _docManagement.InstalledVersion = DocumentManagerData.Instance.InstalledVersion;
                _docManagement.PdfGenerator = DocumentManagerData.Instance.PdfGenerator;
                _docManagement.StorageLocation = DocumentManagerData.Instance.StorageLocation;
                _docManagement.UserDomain = DocumentManagerData.Instance.UserDomain;
                _docManagement.WebShareDir = DocumentManagerData.Instance.WebShareDir;
                _docManagement.LoadBalanced = DocumentManagerData.Instance.LoadBalanced;
                _docManagement.ServerID = DocumentManagerData.Instance.ServerID;
                _docManagement.ServicePort = DocumentManagerData.Instance.ServicePort;

                // With ConfigurationSaveMode.Modified, only properties changed on the section
                // object are written back to the file.
                config.Save(ConfigurationSaveMode.Modified);

                // After the save, the section object read from the file becomes the live instance,
                // and gets the request details and trailing slashes.
                DocumentManagerData.Instance = _docManagement;
                // Needs a current HTTP request, like ReadConfiguration. Its cached folder paths
                // are reused if they are present.
                FillRequestDetails();
                FixDocManagement();
            }
            finally
            {
                DataUtil.AssetMgtConfigRW.ReleaseWriterLock();
            }
        }

        
        static void SaveSection(System.Configuration.Configuration config)
        {
            // Adds the current Instance under the "enterpriseLibrary.ConfigurationSource" section
            // name and saves the whole configuration.
            config.Sections.Add("enterpriseLibrary.ConfigurationSource", DocumentManagerData.Instance);
            config.Save();
        }
        static void RemoveSection(System.Configuration.Configuration config)
        {
            // Removes the section stored under the same name as SaveSection and saves, undoing
            // what SaveSection added.
            config.Sections.Remove("enterpriseLibrary.ConfigurationSource");
            config.Save();
        }

        /// <summary>
        /// Throws an exception
        /// </summary>
        /// <param name="argName">argument name</param>
        /// <param name="ex">exception to throw</param>
        private static void ArgsError(String argName,Exception ex)
        {
            // Always throws the exception it is given. The check methods rely on this, so nothing
            // after a failed check runs. The stack trace starts here, because the exception has
            // not been thrown before.
            throw ex;
        }

        /// <summary>
        /// Looks up the server row by the service host name. If none exists, it creates one the
        /// same way ReadConfiguration does, with an empty PDF callback URL, active, and a UTC
        /// modification time.
        /// </summary>
        private static string GetServerId()
        {
            ServerData server = new ServerData();
            server = server.GetServerData(Ektron.WindowsServices.Common.ServiceConfiguration.GetHostName());
            if (server == null)
            {
                //automatically add name to server list database
                server = new ServerData();
                server.Identification = ConfigManager.GetNameForStore();
                server.PdfCallbackUrl = "";
                server.SiteAddress = Ektron.WindowsServices.Common.ServiceConfiguration.GetHostName();
                server.Active = true;
                server.DateModified = DateTime.UtcNow;
                server.Create();
            }

            // The identification comes either from the stored row or from
            // ConfigManager.GetNameForStore() for a newly created row.
            return server.Identification;
        }
        #endregion
    }
}
