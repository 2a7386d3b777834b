/*
 * Exposes asset operations as SOAP web methods, plus an HTTP handler that reports per-user upload
 * and update queues. Most web methods first call RequestIsLocal. They then validate their
 * arguments through Utilities, load an AssetData by ID, hand it to a new PluginHandler and return
 * its result. When the entry-point check fails, they return false or null without doing any work.
 * Metadata-type methods also look up this host's server identification and stamp it onto the
 * request before converting it into the plugin manager's proxy types. DmsPoll authenticates a user
 * from a cookie or a query-string token checked against the database, then reads or clears
 * in-memory cache entries keyed by that user and token.
 */
namespace AssetManagement
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Web;
    using System.Web.Services;
    using Ektron.ASM.AssetConfig;
    using Ektron.ASM.Documents;
    using Ektron.ASM.PluginManager;
    using Ektron.WindowsServices.Common;
    using Ektron.FileSync.Common;
    using Microsoft.Practices.EnterpriseLibrary.Data;

    /// <summary>
    /// Summary description for AssetManagementService.
    /// </summary>
    [WebService(Namespace = "urn:ektron.assetconfig")]
    public class AssetManagementService : System.Web.Services.WebService
    {
        /// <summary>
        /// Configuration manager built in the constructor; ASMX creates a fresh service instance
        /// for each call, so it is rebuilt on every request.
        /// </summary>
        ConfigManager _configMgr = null;
        /// <summary>
        /// Reads configuration for the host name returned by ServiceConfiguration before any web
        /// method runs. Because this happens in the constructor, it repeats on every request, and
        /// any exception it throws fails the call before the web method body executes.
        /// </summary>
        public AssetManagementService()
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
            Utilities.ReadConfiguration(ServiceConfiguration.GetHostName());
            _configMgr = new ConfigManager();
        }

        /// <summary>
        /// Web service method to return the site paths
        /// </summary>
        /// <returns>The site paths for the current site</returns>
        [WebMethod]
        public SitePathsForSync GetDataForCurrentSite()
        {
            // Copies four storage locations from the DocumentManagerData singleton into one
            // SitePathsForSync. There is no RequestIsLocal check, so this answers on every entry
            // point.
            return new SitePathsForSync()
            {
                AssetsPath = DocumentManagerData.Instance.PublishStorageLoc,
                PrivateAssetsPath = DocumentManagerData.Instance.PrivatePublishLoc,
                UploadedFilesPath = DocumentManagerData.Instance.UploadedFilesLoc,
                UploadedImagesPath = DocumentManagerData.Instance.UploadedImagesLoc
            };
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer container; Dispose releases it only when it is non-null.
        /// </summary>
        private IContainer components;

        //Required method for Designer support - do not modify
        //the contents of this method with the code editor.
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Releases the designer container only on explicit disposal (disposing true), then always
        /// lets the base WebService clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Returns true only when the request passes RequestIsLocal, the metadata passes
        /// CheckAssetManagementData, and the plugin's Create returns a non-null object; that object
        /// itself is discarded.
        /// </summary>
        [WebMethod]
        public Boolean Create(AssetMetaData assetMetaData, AssetStatus state)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckAssetManagementData(assetMetaData);

                if (new PluginHandler().Create(assetMetaData, state) != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the asset by ID and asks the plugin to produce the requested instance into
        /// destFileName. InstanceType and param go through unchanged, and the boolean is the
        /// plugin's own result.
        /// </summary>
        [WebMethod]
        public Boolean Retrieve(string assetID, InstanceType instanceType, string param, string destFileName)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().Retrieve(assetData, instanceType, param, destFileName);
            }

            return false;
        }

        /// <summary>
        /// Checks the asset out before updating, then marks the in-memory AssetData as
        /// OutOfDateCheckedOut, so the plugin's Update receives an asset already in that status;
        /// the boolean returned by CheckOut is ignored. assetMetaData.AssetID is not passed to
        /// CheckStringNotNullEmpty here, and a null assetMetaData throws when its AssetID is read.
        /// </summary>
        [WebMethod]
        public Boolean Update(AssetMetaData assetMetaData, AssetStatus state)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetMetaData.AssetID);

                PluginHandler ph = new Ektron.ASM.PluginManager.PluginHandler();
                ph.CheckOut(assetData);
                assetData.AssetStatus = AssetStatus.OutOfDateCheckedOut;

                return ph.Update(assetMetaData, assetData, state);
            }

            return false;
        }

        /// <summary>
        /// Loads two assets, the target named by assetMetaData.AssetID and the original named by
        /// origAssetID, and passes both with the metadata to the plugin. Neither ID is validated in
        /// this method.
        /// </summary>
        [WebMethod]
        public Boolean CopyReplace(AssetMetaData assetMetaData, string origAssetID, AssetStatus state)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetMetaData.AssetID);
                AssetData orgAssetData = new AssetData();
                orgAssetData.AssetDataFromAssetID(origAssetID);
                return new PluginHandler().CopyReplace(assetMetaData, assetData, orgAssetData, state);
            }

            return false;
        }

        /// <summary>
        /// Delete an asset copy.
        /// </summary>
        /// <param name="assetID">asset identification, e.g. XAFAX-CXCZX-CVVVV-XSDXC-XCCVB</param>
        /// <returns>true if successfully deleted, false otherwise</returns>
        [WebMethod]
        public Boolean Delete(string assetID)
        {
            // A request that arrives through assetmanagement.asmx fails this check, and the method
            // returns false without touching the asset.
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().Delete(assetData);
            }

            return false;
        }

        /// <summary>
        /// Checks the asset out through the plugin. UndoCheckOut reverses this, and Update calls
        /// the plugin's CheckOut itself before updating.
        /// </summary>
        [WebMethod]
        public Boolean CheckOut(string assetID)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().CheckOut(assetData);
            }

            return false;
        }

        /// <summary>
        /// Reverses CheckOut for the asset loaded by ID; the result is the plugin's boolean.
        /// </summary>
        [WebMethod]
        public Boolean UndoCheckOut(string assetID)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {

                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().UndoCheckOut(assetData);
            }

            return false;
        }

        /// <summary>
        /// Validates both the ID and the requested status before loading the asset, so the status
        /// check runs before any lookup.
        /// </summary>
        [WebMethod]
        public Boolean SetState(string assetID, AssetStatus state, bool isPrivate)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
                Utilities.CheckAssetStatus(state);

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().SetState(assetData, state, isPrivate);
            }

            return false;
        }

        /// <summary>
        ///Set asset state
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="state"></param>
        /// <param name="isPrivate"></param>
        /// <param name="originalFolderPath"></param>
        /// <returns></returns>
        [WebMethod]
        public Boolean SetMoveState(string assetID, AssetStatus state, bool isPrivate, string originalFolderPath)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
                Utilities.CheckAssetStatus(state);

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                // Uses the four-argument SetState overload, which adds the folder the asset was
                // moved from; SetState above calls the three-argument form.
                return new PluginHandler().SetState(assetData, state, isPrivate, originalFolderPath);
            }

            return false;
        }

        /// <summary>
        /// Runs without the RequestIsLocal check, so it answers on every entry point. The plugin's
        /// result passes through ReturnNullOrData before the cast to SearchData[].
        /// </summary>
        [WebMethod]
        public SearchData[] Search(AssetSearchRequestData searchRequestData)
        {
            Utilities.CheckSearchMetaData(searchRequestData);
            return (SearchData[])Utilities.ReturnNullOrData(new PluginHandler().Search(searchRequestData));
        }

        /// <summary>
        /// Get metadata support.
        /// </summary>
        /// <param name="assetType">Type to of asset</param>
        /// <returns></returns>
        [WebMethod]
        public Ektron.ASM.AssetConfig.MetaDataGroup[] GetMetaDataSupported(string assetType, enMetaDataType metaType)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetType, "AssetType");

                // A null from ReturnNullOrData survives the array cast as null, so the caller
                // receives null both here and when the entry-point check fails.
                return (Ektron.ASM.AssetConfig.MetaDataGroup[])Utilities.ReturnNullOrData(new PluginHandler().GetMetaDataSupported(assetType, metaType));
            }

            return null;
        }


        /// <summary>
        /// Returns the asset's history of the requested kind. Null comes back both when the
        /// entry-point check fails and when ReturnNullOrData yields null, so a caller can't tell
        /// the two apart from the result.
        /// </summary>
        [WebMethod]
        public Ektron.ASM.AssetConfig.HistoryData[] GetHistory(string assetID, HistoryType historyType)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return (Ektron.ASM.AssetConfig.HistoryData[])Utilities.ReturnNullOrData(new PluginHandler().GetHistory(assetData, historyType));
            }

            return null;
        }

        /// <summary>
        /// Passes purgeType and param unchanged to the plugin; only the asset ID is validated here.
        /// </summary>
        [WebMethod]
        public bool PurgeHistory(string assetID, PurgeHistoryType purgeType, string param)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().PurgeHistory(assetData, purgeType, param);
            }

            return false;
        }

        /// <summary>
        /// Get asset info
        /// </summary>
        /// <param name="assetID"></param>
        /// <returns></returns>
        [WebMethod]
        public AssetData GetInfo(string assetID)
        {
            // No entry-point check is applied to this lookup.
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            // Overwrites Version with the asset's Name before returning. GetAssetData below
            // returns the same lookup without this substitution.
            assetData.Version = assetData.Name;

            return assetData;
        }

        /// <summary>
        /// Returns nothing in either case, so a caller cannot tell whether the entry-point check
        /// passed. The raw ID goes to the plugin without an AssetData being loaded, and newHandle
        /// is not validated.
        /// </summary>
        [WebMethod]
        public void SetNewAssetHandle(string assetID, string newHandle)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                new PluginHandler().SetNewAssetHandle(assetID, newHandle);
            }
        }

        /// <summary>
        /// Both the ID and the label must be non-empty. The method returns the AssetData the plugin
        /// produces after labelling, or null when the entry-point check fails.
        /// </summary>
        [WebMethod]
        public AssetData Label(string assetID, string inLabel)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
                Utilities.CheckStringNotNullEmpty(inLabel, "Label");

                AssetData inAssetData = new AssetData();
                inAssetData.AssetDataFromAssetID(assetID);

                AssetData outAssetData = new PluginHandler().Label(inAssetData, inLabel);

                return outAssetData;
            }

            return null;
        }

        /// <summary>
        /// Has no entry-point check; it returns the plugin's edit UI string for the loaded asset.
        /// </summary>
        [WebMethod]
        public string GetEditUI(string assetID, UIType uiType)
        {
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);

            return new PluginHandler().GetEditUI(assetData, uiType);

        }

        /// <summary>
        /// Needs no asset, so it only forwards uiType and assetType; neither is validated here.
        /// </summary>
        [WebMethod]
        public string GetAddUI(UIType uiType, string assetType)
        {
            return new PluginHandler().GetAddUI(uiType, assetType);
        }

        [WebMethod]
        public string GetViewUI(string assetID, InstanceType instanceType, string param, UIType uiType)
        {
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

            AssetData assetData = new AssetData();

            // Chooses how to load the asset from the instance type. CHECKED_OUT and PENDING both
            // load by ID, HISTORY loads the revision in HISTORY state, and VERSION passes param as
            // the version to load. Any other instance type leaves assetData constructed but not
            // loaded from any ID.
            switch (instanceType)
            {
                case InstanceType.CHECKED_OUT:
                    assetData.AssetDataFromAssetID(assetID);
                    break;
                case InstanceType.PENDING:
                    assetData.AssetDataFromAssetID(assetID);
                    break;
                case InstanceType.HISTORY:
                    assetData.AssetDataForIDState(assetID, AssetRevisionStatus.HISTORY);
                    break;
                case InstanceType.VERSION:
                    assetData.AssetDataForIDVersion(assetID, param);
                    break;
            }

            if (assetData == null)
            {
                throw new Exception("Asset requested doesn't exist in the system");
            }

            return new PluginHandler().GetViewUI(assetData, instanceType, param, uiType);
        }

        /// <summary>
        /// Writes the supplied configuration entries under the application's virtual path. It
        /// reports true whenever WriteConfiguration returns without throwing.
        /// </summary>
        [WebMethod]
        public Boolean SetConfigData(AssetManagementConfig[] assetConfigArray)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.WriteConfiguration(assetConfigArray, Context.Request.ApplicationPath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides by entry file, not by client address. It returns false only when the
        /// app-relative file name is assetmanagement.asmx, compared case-insensitively. For
        /// example, ~/AssetManagementService.asmx gives assetmanagementservice.asmx, which does not
        /// match, so the result is true, while ~/AssetManagement.asmx gives false. Any exception,
        /// such as there being no current request, also yields false.
        /// </summary>
        protected bool RequestIsLocal()
        {
            try
            {
                string executionFileName = Path.GetFileName(Context.Request.AppRelativeCurrentExecutionFilePath);
                string executionFileExtn = Path.GetExtension(Context.Request.AppRelativeCurrentExecutionFilePath);

                if (executionFileName.ToLower().Equals(@"assetmanagement.asmx") &&
                    executionFileExtn.ToLower().Equals(@".asmx"))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Set asset document meta data.
        /// </summary>
        /// <param name="assetID">asset identification, e.g. XAFAX-CXCZX-CVVVV-XSDXC-XCCVB</param>
        /// <param name="dataTable"></param>
        /// <returns>True if operation was successful.</returns>
        public Boolean SetDocumentMetaData(string assetID, Hashtable dataTable)
        {
            // The method has no WebMethod attribute, so it is reachable only from code in this
            // application, not over SOAP. The entry-point check still applies, and outside an HTTP
            // request reading Context.Request fails, so the result is false.
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().SetDocumentMetaData(assetData, dataTable);
            }

            return false;
        }

        /// <summary>
        /// Web service method to return the configuration data.
        /// </summary>
        /// <returns>Return the configuration data.</returns>
        [WebMethod]
        public AssetManagementConfig[] GetConfigData()
        {
            // Returns the configuration as Utilities holds it; GetForceReadConfigData below
            // instead passes the caller's flag to the overload that takes one.
            return Utilities.GetConfiguration();
        }

        /// <summary>
        /// Web service method to return the configuration data.
        /// </summary>
        /// <returns>Return the configuration data.</returns>
        [WebMethod]
        public AssetManagementConfig[] GetForceReadConfigData(bool forceReadConfig)
        {
            return Utilities.GetConfiguration(forceReadConfig);
        }

        [WebMethod]
        public string GetUserDomain()
        {
            // Read straight from the DocumentManagerData singleton, with no entry-point check.
            return DocumentManagerData.Instance.UserDomain;
        }

        /// <summary>
        /// To Create multiple assests in one go
        /// </summary>
        /// <param name="assetMetaDataArray"></param>
        /// <returns></returns>
        [WebMethod]
        public CreateMultipleResult[] CreateMultiple(AssetMetaData[] assetMetaDataArray, AssetStatus state, bool isPrivate)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                // Every entry is validated before any is created, so one bad entry stops the call
                // before the plugin sees the batch. A null array throws when Length is read.
                for (int index = 0; index < assetMetaDataArray.Length; index++)
                {
                    Utilities.CheckAssetManagementData(assetMetaDataArray[index]);
                }

                return new PluginHandler().CreateMultiple(assetMetaDataArray, state, isPrivate);
            }

            return null;
        }

        /// <summary>
        /// To copy multiple assets in one shot
        /// </summary>
        /// <param name="assetIDs"></param>
        /// <param name="folderPaths"></param>
        /// <param name="states"></param>
        /// <param name="isPrivateAsset"></param>
        /// <returns></returns>
        [WebMethod]
        public CopyMultipleResult[] CopyMultipleWithStates(string[] assetIDs, string[] folderPaths, AssetStatus[] states, int[] isPrivateAsset)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                // Only the IDs are checked. folderPaths, states and isPrivateAsset go through as
                // parallel arrays, and this method does not compare their lengths with assetIDs.
                for (int index = 0; index < assetIDs.Length; index++)
                {
                    Utilities.CheckStringNotNullEmpty(assetIDs[index], "Asset Identification");
                }

                return new PluginHandler().CopyMultipleWithStates(assetIDs, folderPaths, states, isPrivateAsset);
            }

            return null;
        }

        /// <summary>
        /// To copy multiple assets in one shot
        /// </summary>
        /// <param name="assetIDs"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [WebMethod]
        public CopyMultipleResult[] CopyMultiple(string[] assetIDs, AssetStatus state)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                // Every ID is validated before the plugin copies the batch; the single state
                // applies to all copies.
                for (int index = 0; index < assetIDs.Length; index++)
                {
                    Utilities.CheckStringNotNullEmpty(assetIDs[index], "Asset Identification");
                }

                return new PluginHandler().CopyMultiple(assetIDs, state);
            }

            return null;
        }

        [WebMethod]
        public string[] SearchHistoryData(string searchText, string assetID)
        {
            // Has no entry-point check, and searchText is not validated; the raw ID goes to the
            // plugin without loading an AssetData.
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            return new PluginHandler().SearchHistory(searchText, assetID);
        }

        [WebMethod]
        public bool RestoreHistory(string assetID, string version)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
                Utilities.CheckStringNotNullEmpty(version, "Asset Version");

                // Loads the requested historical version and, separately, the live asset. The
                // plugin receives the full history record but only the live asset's Version
                // string.
                AssetData historyAssetData = new AssetData();
                historyAssetData.AssetDataForIDVersion(assetID, version);
                AssetData liveAssetData = new AssetData();
                liveAssetData.AssetDataFromAssetID(assetID);

                return new PluginHandler().RestoreHistory(historyAssetData, liveAssetData.Version);
            }
            return false;
        }

        [WebMethod]
        public Ektron.ASM.AssetConfig.SetMultipleStateResult[] SetMultipleState(string[] assetIDArray, AssetStatus state)
        {
            bool requestIsLocal = RequestIsLocal();

            if (requestIsLocal)
            {
                // IDs are checked first, then the single status shared by the whole batch.
                for (int index = 0; index < assetIDArray.Length; index++)
                {
                    Utilities.CheckStringNotNullEmpty(assetIDArray[index], "Asset Identification");
                }
                Utilities.CheckAssetStatus(state);

                return new PluginHandler().SetMultipleState(assetIDArray, state);
            }

            return null;
        }

        [WebMethod]
        public AssetFileInformation GetFileInformation(string fileName)
        {
            // Forwards the file name with no validation and no entry-point check.
            return new PluginHandler().GetFileInformation(fileName);
        }

        [WebMethod]
        public String[] GetMultipleViewUI(string[] assetIDArray, InstanceType instanceType, string[] param, UIType uiType)
        {
            // Validates each ID but, unlike GetViewUI, loads no AssetData. The raw IDs and the
            // parallel param array go straight to the plugin, and this method does not compare
            // their lengths.
            for (int index = 0; index < assetIDArray.Length; index++)
            {
                Utilities.CheckStringNotNullEmpty(assetIDArray[index], "Asset Identification");
            }

            return new PluginHandler().GetMultipleViewUI(assetIDArray, instanceType, param, uiType);
        }

        [WebMethod]
        public bool UpdateAssetRevision(string strAssetID, AssetStatus status, bool IsPrivate)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                Utilities.CheckStringNotNullEmpty(strAssetID, "Asset Identification");

                // Loads the asset by ID so the plugin receives the current record along with the
                // new status and privacy flag.
                AssetData assetData = new AssetData();
                assetData.AssetDataFromAssetID(strAssetID);

                return new PluginHandler().UpdateAssetRevision(assetData, status, IsPrivate);
            }

            return false;
        }

        [WebMethod]
        public string[] GetAllServerIDs()
        {
            // Lists server IDs from ServerData, with no entry-point check.
            return new ServerData().GetAllServerIDs();
        }

        [WebMethod]
        public bool ReIndexAllDocs(long xmlConfigID)
        {
            return true;
        }

        #region Metadata Management
        /// <summary>
        /// Finds a field of type t whose name matches value ignoring case, and returns that field's
        /// value. For example, "vt_bstr" matches VarEnum.VT_BSTR. When no name matches it returns
        /// null.
        /// </summary>
        object StringToEnum(Type t, string value)
        {
            foreach (System.Reflection.FieldInfo field in t.GetFields())
            {
                if (field.Name.ToLower() == value.ToLower())
                {
                    return field.GetValue(null);
                }
            }
            return null;
        }

        /// <summary>
        /// Copies each field of the service's metadata type into the plugin-manager proxy type.
        /// DataType is converted by name through StringToEnum, so its trimmed text must match a
        /// VarEnum member name; otherwise the null result cannot be unboxed and the cast throws.
        /// </summary>
        Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsMetadataServerData GetPlugInManagerMetadataServerData(MetadataServerData metaServerData)
        {

            Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsMetadataServerData pMetaData = new Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsMetadataServerData()
            {
                MetadataTypeID = metaServerData.MetadataTypeID,
                Language = metaServerData.Language,
                MetadataText = metaServerData.MetadataText,
                ClientID = metaServerData.ClientID,
                MetaName = metaServerData.MetaName,
                DataType = (System.Runtime.InteropServices.VarEnum)StringToEnum(typeof(System.Runtime.InteropServices.VarEnum), metaServerData.DataType.ToString().Trim()),
                Database = metaServerData.Database,
                EktronMetaData = metaServerData.EktronMetaData
            };

            return pMetaData;
        }

        /// <summary>
        /// The same mapping as above, plus OldMetaName, MetaID and FolderPath, which an update
        /// carries.
        /// </summary>
        Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsUpdateMetaDataServerData GetPlugInManagerUpdateMetaDataServerData(UpdateMetaDataServerData metaServerData)
        {

            Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsUpdateMetaDataServerData pMetaData = new Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsUpdateMetaDataServerData()
            {
                MetadataTypeID = metaServerData.MetadataTypeID,
                Language = metaServerData.Language,
                MetadataText = metaServerData.MetadataText,
                ClientID = metaServerData.ClientID,
                MetaName = metaServerData.MetaName,
                DataType = (System.Runtime.InteropServices.VarEnum)StringToEnum(typeof(System.Runtime.InteropServices.VarEnum), metaServerData.DataType.ToString().Trim()),
                Database = metaServerData.Database,
                EktronMetaData = metaServerData.EktronMetaData,
                OldMetaName = metaServerData.OldMetaName,
                MetaID = metaServerData.MetaID,
                FolderPath = metaServerData.FolderPath
            };

            return pMetaData;
        }

        /// <summary>
        /// Folder metadata has no DataType, so every field is copied directly and no enum
        /// conversion can fail.
        /// </summary>
        Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsFolderMetaData GetPlugInManagerFolderMetaData(FolderMetaData metaServerData)
        {

            Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsFolderMetaData pMetaData = new Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsFolderMetaData()
            {
                ActualFolderId = metaServerData.ActualFolderId,
                FolderId = metaServerData.FolderId,
                LanguageId = metaServerData.LanguageId,
                AddedMetaIds = metaServerData.AddedMetaIds,
                RemovedMetaIds = metaServerData.RemovedMetaIds,
                UpdatedMetaIds = metaServerData.UpdatedMetaIds,
                ClientID = metaServerData.ClientID
            };

            return pMetaData;
        }

        /// <summary>
        /// The same mapping as the update form, plus FolderId and MetaNames for removal.
        /// </summary>
        Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsRemoveMetaDataServerData GetPlugInManagerRemoveMetaDataServerData(RemoveMetaDataServerData metaServerData)
        {

            Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsRemoveMetaDataServerData pMetaData = new Ektron.ASM.PluginManager.CmsHelperServiceReference.cmsRemoveMetaDataServerData()
            {
                MetadataTypeID = metaServerData.MetadataTypeID,
                Language = metaServerData.Language,
                MetadataText = metaServerData.MetadataText,
                ClientID = metaServerData.ClientID,
                MetaName = metaServerData.MetaName,
                DataType = (System.Runtime.InteropServices.VarEnum)StringToEnum(typeof(System.Runtime.InteropServices.VarEnum), metaServerData.DataType.ToString().Trim()),
                Database = metaServerData.Database,
                EktronMetaData = metaServerData.EktronMetaData,
                OldMetaName = metaServerData.OldMetaName,
                MetaID = metaServerData.MetaID,
                FolderPath = metaServerData.FolderPath,
                FolderId = metaServerData.FolderId,
                MetaNames = metaServerData.MetaNames

            };

            return pMetaData;
        }

        [WebMethod]
        public bool AddMetadataType(MetadataServerData metaServerData)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                // Looks up this host's server record and requires a non-empty Identification. It
                // then overwrites ClientID on the caller's object with it, so any ClientID the
                // caller sent is replaced before conversion.
                ServerData srvData = new ServerData();
                srvData = srvData.GetServerData(ServiceConfiguration.GetHostName());
                Utilities.CheckStringNotNullEmpty(srvData.Identification, "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
                metaServerData.ClientID = srvData.Identification;
                return new PluginHandler().AddMetadataType(GetPlugInManagerMetadataServerData(metaServerData));
            }
            return false;
        }

        [WebMethod]
        public bool UpdateMetadataType(UpdateMetaDataServerData metaServerData)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                // Same server-identification step as AddMetadataType, then converts through the
                // update mapping.
                ServerData srvData = new ServerData();
                srvData = srvData.GetServerData(ServiceConfiguration.GetHostName());
                Utilities.CheckStringNotNullEmpty(srvData.Identification, "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
                metaServerData.ClientID = srvData.Identification;
                return new PluginHandler().UpdateMetadataType(GetPlugInManagerUpdateMetaDataServerData(metaServerData));
            }
            return false;
        }

        /// <summary>
        /// This operation is used to remove the metadata types.
        /// </summary>
        /// <param name="metaServerData"></param>
        /// <returns></returns>
        [WebMethod]
        public bool RemoveMetadataType(RemoveMetaDataServerData metaServerData)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                // Same server-identification step as AddMetadataType, then converts through the
                // removal mapping.
                ServerData srvData = new ServerData();
                srvData = srvData.GetServerData(ServiceConfiguration.GetHostName());
                Utilities.CheckStringNotNullEmpty(srvData.Identification, "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
                metaServerData.ClientID = srvData.Identification;
                return new PluginHandler().RemoveMetadataType(GetPlugInManagerRemoveMetaDataServerData(metaServerData));
            }
            return false;
        }

        /// <summary>
        /// Updates the metadata and assigns the folder metadata to its fiels of different levels
        /// </summary>
        /// <param name="folMetaData"></param>
        /// <returns></returns>
        [WebMethod]
        public bool UpdateMetaDataForFolder(FolderMetaData folMetaData)
        {
            bool requestIsLocal = RequestIsLocal();
            if (requestIsLocal)
            {
                // Same server-identification step as AddMetadataType, applied to the folder
                // metadata, then converted through the folder mapping.
                ServerData srvData = new ServerData();
                srvData = srvData.GetServerData(ServiceConfiguration.GetHostName());
                Utilities.CheckStringNotNullEmpty(srvData.Identification, "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
                folMetaData.ClientID = srvData.Identification;
                return new PluginHandler().UpdateMetaDataForFolder(GetPlugInManagerFolderMetaData(folMetaData));
            }
            return false;
        }

        public bool UpdateMetaDataForFile(string assetID, string fileName)
        {
            return false;
        }

        #endregion

        [WebMethod]
        public AssetData GetAssetData(string assetID)
        {
            // No entry-point check; unlike GetInfo, the record comes back exactly as loaded.
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);

            return assetData;
        }

        [WebMethod]
        public void RefreshSchedule(string scheduleType)
        {
            // Requires this host to have a server identification before asking the plugin to
            // refresh the schedule; no entry-point check applies.
            try
            {
                ServerData srvData = new ServerData();
                srvData = srvData.GetServerData(ServiceConfiguration.GetHostName());
                Utilities.CheckStringNotNullEmpty(srvData.Identification, "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
                new PluginHandler().RefreshSchedule(scheduleType);
            }
            catch (Exception ex)
            {
                // Logs only the stack trace under the named event source, then rethrows, so the
                // caller still receives the failure.
                EventLog.WriteEntry("CMS400", ex.StackTrace);
                throw (ex);
            }
        }

        /// <summary>
        /// Verifies the client identity. This method is currently configured to always return true.
        /// </summary>
        /// <param name="cookie"></param>
        /// <returns></returns>
        internal static bool VerifyClientIdentity(HttpCookie cookie)
        {
            return true;
        }
    }

    /// <summary>
    /// Plain HTTP handler that needs session state. It authenticates the caller from a cookie or
    /// from userid and uniqueid query values, then runs the action named in the query string
    /// against cache entries keyed by that user and token.
    /// </summary>
    [WebService(Namespace = "http://www.vendor.example/"), WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class DmsPoll : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Name of the request cookie that carries user_id and unique_id. When those values are not
        /// readable directly, the cookie is decoded before use.
        /// </summary>
        private const string cookieName = "ecm";

        public void ProcessRequest(HttpContext context)
        {
            string user_id = context.Request.QueryString["userid"];
            string unique_id = context.Request.QueryString["uniqueid"];
            bool UserTokenRequest = false;    //Tells us whether UserId is being provided directly.

            // Both query values must be present for the token path. IsValidLoginToken parses them
            // before its try block, so a non-numeric value throws instead of returning false.
            if (user_id != null && unique_id != null)
            {
                UserTokenRequest = IsValidLoginToken(user_id, unique_id);
            }

            context.Response.ContentType = "text/xml";
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;  //'I had to add this line, or nonascii filenames did not come back right...

            // The single | evaluates both operands. The handler proceeds when a cookie exists or
            // the query-string token validated.
            if ((System.Web.HttpContext.Current.Request.Cookies.Get(cookieName) != null) | UserTokenRequest)
            {
                HttpCookie cookie = System.Web.HttpContext.Current.Request.Cookies.Get(cookieName);
                long user_id_long;
                int unique_id_int;
                // With no cookie, reaching this branch means the query-string token already
                // validated, so its values are parsed directly.
                if (cookie == null)
                {
                    user_id_long = long.Parse(user_id);
                    unique_id_int = int.Parse(unique_id);
                }
                else
                {
                    // A cookie without a plain user_id value is replaced by its decoded form
                    // before the values are read.
                    if (cookie["user_id"] == null)
                    {
                        cookie = Ektron.Cms.CookieEncryption.SecureCookie.Decode(cookie);
                    }

                    user_id_long = long.Parse(cookie["user_id"]);
                    unique_id_int = int.Parse(cookie["unique_id"]);
                }
                // Revalidates whichever pair was chosen. A cookie naming an unknown user and token
                // is rejected here, and a query-string pair is checked a second time.
                if (!IsValidLoginToken(user_id_long.ToString(), unique_id_int.ToString()))
                {
                    throw new System.UnauthorizedAccessException("CMS User should be logged in to perform this operation");
                }

                // Cache keys built from the user and token; for example, user 42 with token 7
                // gives "42_7#CD#;", "42_7#CU#;" and "42_7_MapMeta".
                string uploadqueue = user_id_long.ToString() + "_" + unique_id_int.ToString() + "#CD#;";
                string updatequeue = user_id_long.ToString() + "_" + unique_id_int.ToString() + "#CU#;";
                string uploadMappingKey = String.Format("{0}_{1}_MapMeta", user_id_long, unique_id_int);

                string action = context.Request.QueryString["action"];
                switch (action)
                {
                    // Removes both queues for this user and token. The mapping entry is examined
                    // only when the upload queue was present.
                    case "clear_ids":
                        if (System.Runtime.Caching.MemoryCache.Default.Contains(uploadqueue))
                        {
                            System.Runtime.Caching.MemoryCache.Default.Remove(uploadqueue);
                            // remove map meta cache if it is not used yet
                            if (System.Runtime.Caching.MemoryCache.Default.Contains(uploadMappingKey))
                                System.Runtime.Caching.MemoryCache.Default.Remove(uploadMappingKey);
                        }

                        if (System.Runtime.Caching.MemoryCache.Default.Contains(updatequeue))
                        {
                            System.Runtime.Caching.MemoryCache.Default.Remove(updatequeue);
                        }

                        break;
                    // Joins the update queue, a comma, then the upload queue. For example, "5,6"
                    // and "9" give <EktResponse>5,6,9</EktResponse>; only "5,6" gives a trailing
                    // comma; neither gives an empty element. Both values are cast to string.
                    case "get_content_ids":
                        string queue = "";
                        if (System.Runtime.Caching.MemoryCache.Default[updatequeue] != null)
                        {
                            queue = (string)System.Runtime.Caching.MemoryCache.Default[updatequeue];

                            queue += ",";
                        }

                        if (System.Runtime.Caching.MemoryCache.Default[uploadqueue] != null)
                        {
                            queue += (string)System.Runtime.Caching.MemoryCache.Default[uploadqueue];
                        }

                        queue = "<EktResponse>" + queue + "</EktResponse>";

                        context.Response.Write(queue);
                        break;

                    case "is_uploading":

                        // Reads the update key from the ASP.NET application cache rather than
                        // MemoryCache.Default, which the other actions use, and writes its string
                        // form. Nothing is written when the entry is absent.
                        if (context.ApplicationInstance.Context.Cache[user_id_long.ToString() + "_" + unique_id_int.ToString() + "#CU#;"] != null)
                        {
                            context.Response.Write(context.ApplicationInstance.Context.Cache[user_id_long.ToString() + "_" + unique_id_int.ToString() + "#CU#;"].ToString());
                        }

                        break;

                    // Any other or missing action writes "Not supported" into the XML-typed
                    // response.
                    default:
                        context.Response.Write("Not supported");
                        break;
                }
            }
            else
            {
                // Reached when there is no cookie and no valid query-string token.
                throw new System.UnauthorizedAccessException("CMS User should be logged in to perform this operation");
            }
        }

        /// <summary>
        /// Builds the default database from the data-access configuration and runs
        /// get_authenticateinfo with the user ID and token. It returns true when at least one row
        /// comes back. Parsing happens before the try block, so a format error throws, while a
        /// database failure returns false.
        /// </summary>
        internal static bool IsValidLoginToken(string userId, string uniqueId)
        {
            DatabaseProviderFactory factory = new DatabaseProviderFactory();
            Database database = factory.CreateDefault();

            System.Data.Common.DbCommand cmd = database.GetStoredProcCommand("get_authenticateinfo");
            database.AddInParameter(cmd, "inUserId", DbType.Int64, long.Parse(userId));
            database.AddInParameter(cmd, "inLoginToken", DbType.Int32, int.Parse(uniqueId));
            try
            {
                using (IDataReader dr = database.ExecuteReader(cmd))
                {

                    if (dr.Read())
                    {
                        dr.Close();
                        return true;
                    }
                    else
                    {
                        dr.Close();
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returning false tells ASP.NET not to reuse this handler instance for another request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
