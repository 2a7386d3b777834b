using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Runtime.InteropServices;
using System.IO;
using System.Data.SqlClient;

using Ektron.ASM.API;
using Ektron.ASM.AssetConfig;
using Ektron.ASM.DocumentTable;
using Ektron.ASM.PluginManager;
using Ektron.ASM.PluginManager.CmsHelperServiceReference;
using Ektron.ASM.Filter;
using Ektron.WindowsServices.Common;
using Ektron.FileSync.Common;
using CookieEncryption;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace AssetManagement
{
    /// <summary>
    /// Summary description for AssetManagementService
    /// </summary>
    [WebService(Namespace = "urn:ektron.assetconfig")]

    public class AssetManagementService : WebService
    {
        ConfigManager _configMgr;
        private IContainer components;

        public AssetManagementService()
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
            Utilities.ReadConfiguration(Ektron.WindowsServices.Common.ServiceConfiguration.GetHostName());
            
            _configMgr = new ConfigManager();
        }
	[WebMethod]
        public SitePathsForSync GetDataForCurrentSite()
        {
            SitePathsForSync sitePath = new SitePathsForSync();
            
            sitePath.AssetsPath = DocumentManagerData.Instance.PublishStorageLoc;
            sitePath.PrivateAssetsPath = DocumentManagerData.Instance.PrivatePublishLoc;
            sitePath.UploadedFilesPath = DocumentManagerData.Instance.UploadedFilesLoc;
            sitePath.UploadedImagesPath = DocumentManagerData.Instance.UploadedImagesLoc;
            return sitePath;
        }
        #region Component Designer generated code
        private void InitializeComponent() {}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #endregion
        
        #region Exposed methods for Asset Management

        /// <summary>
        /// Create is WebMethod for Asset Management.
        /// An acutal implementation of the Asset Management service call requesting
        /// Asset Creation.
        /// Validates the <see cref="AssetMetaData"/> and passes it with the given
        /// <see cref="AssetStatus"/> to the plugin handler.
        /// </summary>
        /// <param name="assetMetaData"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [WebMethod]
        public bool Create(AssetMetaData assetMetaData, AssetStatus state)
        {
            if (RequestIsLocal() == true)
            {
                Utilities.CheckAssetManagementData(assetMetaData);
                
                PluginHandler plugInHandler = new PluginHandler();
                
                AssetData createdData = plugInHandler.Create(assetMetaData, state);
                return (createdData == null) ? false : true;
            }
            else
                return false;
        }

        /// <summary>
        /// Retrieve is WebMethod for Asset Management.
        /// An actual implementation of the Asset Managment Service call requesting a
        /// file(asset) retrieval given its AssetID and InstanceType.
        /// Creates the <see cref="AssetData"/>.
        /// Calls the PluginHandlers Retrieve to determine if the content was checked out or checked in.
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="instanceType"></param>
        /// <param name="param"></param>
        /// <param name="destFileName"></param>
        [WebMethod]
        public bool Retrieve(string assetID, InstanceType instanceType, string param, string destFileName)
        {
            bool bRetrieved = false;

            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
     
            PluginHandler plugInHandler = new PluginHandler();
            bRetrieved = plugInHandler.Retrieve(assetData, instanceType, param, destFileName);
            return bRetrieved;
        }

        /// <summary>
        /// Update is a WebMethod for Asset Management.
        /// An actual implementation of the Asset Management Service call to update
        /// an existing(previously committed) asset.
        /// Calls CheckOut for the given asset data item through the <see cref="PluginHandler"/>
        /// and then updates it.
        /// </summary>
        /// <param name="assetMetaData"></param>
        /// <param name="state"></param>
        /// <returns>Bool</returns>
        [WebMethod]
        public bool Update(AssetMetaData assetMetaData, AssetStatus state)
        { 
            bool bDone = false;
           
            if (RequestIsLocal() == false)
                return false;
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetMetaData.AssetID);
            
            //Check Out the Asset From the Handler.
            PluginHandler plugInHandler = new PluginHandler();
            plugInHandler.CheckOut(assetData);
            assetData.AssetStatus = AssetStatus.Checkout;
            bDone = plugInHandler.Update(assetMetaData, assetData, state);
            
            return (bDone);
        }

        /// <summary>        
        /// Copy a specified Asset to a new Asset.
        /// </summary>
        /// <param name="assetMetaData"></param>
        /// <param name="origAssetID"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CopyReplace(AssetMetaData assetMetaData, string origAssetID, AssetStatus state)
        {
            bool bDone = false;

            if (RequestIsLocal() == false)
                return false;

            AssetData assetData = new AssetData();
            AssetData origAssetData = new AssetData();
            
            assetData.AssetDataFromAssetID(assetMetaData.AssetID);
            origAssetData.AssetDataFromAssetID(origAssetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            bDone = plugInHandler.CopyReplace(assetMetaData, assetData, origAssetData, state);
            return bDone;
        }

        /// <summary>
        /// Delete is a WebMethod for Asset Management.
        /// An actual implemenation of the Asset Management Service call
        /// to delete an existing(previously committed) asset.
        /// </summary>
        /// <param name="assetID"></param>
        /// <returns>Bool</returns>
        [WebMethod]
        public bool Delete(string assetID)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            bool bDeleted = plugInHandler.Delete(assetData);
            return bDeleted;
        }

        /// <summary>
        /// Check out the given asset.
        /// </summary>
        /// <param name="assetID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool CheckOut(string assetID)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            bool bCheckOut = plugInHandler.CheckOut(assetData);

            return bCheckOut;
        }

        /// <summary>        
        /// Undo Check out to bring it to last CheckIn State.
        /// </summary>
        /// <param name="assetID"></param>
        /// <returns></returns>
        [WebMethod]
        public bool UndoCheckOut(string assetID)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);

            PluginHandler plugInHandler = new PluginHandler();
            bool UndoCheckout = plugInHandler.UndoCheckOut(assetData);
            

            return UndoCheckout;
        }

        /// <summary>
        /// Set State is a WebMethod for Asset Management.
        /// Sets the AssetStatus of the given asset.
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="state"></param>
        /// <param name="isPrivate"></param>
        /// returns boolean
        [WebMethod]
        public bool SetState(string assetID, AssetStatus state, bool isPrivate)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            Utilities.CheckAssetStatus(state);
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            bool stateSet = plugInHandler.SetState(assetData, state, isPrivate);
            
            return stateSet;
        }

        /// <summary>
        /// SetMoveState is a function for Asset Management.
        /// Sets the AssetStatus of the given asset on moving to
        /// different folder.
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="state"></param>
        /// <param name="isPrivate"></param>
        /// <param name="originalFolderPath"></param>
        /// returns boolean
        [WebMethod]
        public bool SetMoveState(string assetID, AssetStatus state, bool isPrivate, string originalFolderPath)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            Utilities.CheckAssetStatus(state);
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            bool stateSet = plugInHandler.SetState(assetData, state, isPrivate, originalFolderPath);
            
            return stateSet;
        }
        /// <summary>
        /// Search is a webmethod for Asset Management.
        /// Validates the search request and returns the matching
        /// <see cref="SearchData"/> found by the plugin handler, or null.
        /// </summary>
        /// <param name="searchRequestData"></param>
        /// <returns>SearchData</returns>
        [WebMethod]
        public SearchData[] Search(AssetSearchRequestData searchRequestData)
        {
            Utilities.CheckSearchMetaData(searchRequestData);
            
            PluginHandler plugInHandler = new PluginHandler();
            SearchData[] searchResults = plugInHandler.Search(searchRequestData);

            return (SearchData[])Utilities.ReturnNullOrData(searchResults);
        }

        /// <summary>
        /// GetMetaDataSupported is a WebMethod for Asset Management.
        /// </summary>
        /// <param name="assetType"></param>
        /// <param name="metaType"></param>
        /// <returns></returns>
        [WebMethod]
        public MetaDataGroup[] GetMetaDataSupported(String assetType, enMetaDataType metaType)
        {
            if (RequestIsLocal() == false)
                return null;

            Utilities.CheckStringNotNullEmpty(assetType, "AssetType");
            
            PluginHandler plugInHandler = new PluginHandler();
            MetaDataGroup[] suppMetaData = plugInHandler.GetMetaDataSupported(assetType, metaType);
            
            return (MetaDataGroup[])Utilities.ReturnNullOrData(suppMetaData);
        }

        /// <summary>
        /// GetHistory is a WebMethod for Asset Management.
        /// Get all the version numbers for a particular asset.
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="historyType"></param>
        /// returns HistoryData
        [WebMethod]
        public HistoryData[] GetHistory(String assetID, HistoryType historyType)
        {
            if (RequestIsLocal() == false)
                return null;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            HistoryData[] vInfo = plugInHandler.GetHistory(assetData, historyType);
            
            return (HistoryData[])Utilities.ReturnNullOrData(vInfo);
        }

        /// <summary>
        /// PurgeHistory is a WebMethod for Asset Management.
        /// Purges the history of a particular asset.
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="purgeType"></param>
        /// <param name="param"></param>
        /// returns boolean
        [WebMethod]
        public bool PurgeHistory(String assetID, PurgeHistoryType purgeType, string param)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            bool purgeDone = plugInHandler.PurgeHistory(assetData, purgeType, param);
            return purgeDone;
        }
        [WebMethod]
        public AssetData GetInfo(String assetID)
        {
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            assetData.Version=assetData.Name;
            return assetData;
        }

        [WebMethod]
        public void SetNewAssetHandle(String assetID, String newHandle)
        {
            if (RequestIsLocal() == false)
                return;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            PluginHandler plugInHandler = new PluginHandler();
            plugInHandler.SetNewAssetHandle(assetID, newHandle);
            return;
        }


        /// <summary>
        /// Calls Label and passes the Asset Data and Label made to the proper
        /// externsion.
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="inLabel"></param>
        /// <returns></returns>
        [WebMethod]
        public AssetData Label(String assetID, String inLabel)
        {
            if (RequestIsLocal() == false)
                return null;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            Utilities.CheckStringNotNullEmpty(inLabel, "Label");
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            assetData = plugInHandler.Label(assetData, inLabel);
            return assetData;
        }


        /// <summary>
        /// The webservice call to retrieve the Edit UI that
        /// we will inject into the Edit system.
        /// Will call on the Plugin Interface to retrieve this UI
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="uiType"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetEditUI(String assetID, UIType uiType)
        {
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);


            PluginHandler plugInHandler = new PluginHandler();
            string ret = plugInHandler.GetEditUI(assetData, uiType);

            return ret;
        }
        [WebMethod]
        public string GetAddUI(UIType uiType, string assetType)
        {
            PluginHandler plugInHandler = new PluginHandler();
            string ret = plugInHandler.GetAddUI(uiType, assetType);
            return ret;
        }

        /// <summary>
        /// The Webservice call to retrieve the view side html - For use
        /// either in Live or Staging.
        /// </summary>
        /// <param name="assetID"></param>
        /// <param name="instanceType"></param>
        /// <param name="param"></param>
        /// <param name="uiType"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetViewUI(String assetID, InstanceType instanceType, string param, UIType uiType)
        {
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            AssetData assetData = new AssetData();

            switch(instanceType)
            {
                case InstanceType.Temporary:
                    assetData.AssetDataFromAssetID(assetID);
                    break;
                case InstanceType.Staging:
                    assetData.AssetDataFromAssetID(assetID);
                    break;
                case InstanceType.Preview:
                    assetData.AssetDataForIDState(assetID, AssetRevisionStatus.End);                    
                    break;
                case InstanceType.Archive:
                    assetData.AssetDataForIDVersion(assetID, param);
                    break;

            }
            if(assetData == null)
            {
                throw(new Exception("Asset requested doesn't exist in the system"));
            }
            
            PluginHandler plugInHandler = new PluginHandler();

            string ret = plugInHandler.GetViewUI(assetData, instanceType, param, uiType);

            return ret;
        }

        /// <summary>SetConfigData is a webmethod for Asset Management.
        /// Takes a Asset Management Config array with all data and writes
        /// the configuration for the current application path. Returns a Bool.
        /// </summary>
        /// <param name="assetConfigArray"></param>
        [WebMethod]
        public bool SetConfigData(AssetManagementConfig[] assetConfigArray)
        {
            if(RequestIsLocal() == true)
            {
                Utilities.WriteConfiguration(assetConfigArray, Context.Request.ApplicationPath);                    
                return true;
            }
            else
            {
                return false;
            }
        }      
        /// <summary>
        /// Function to check if the request is from local machine.
        /// Returns boolean value depending on presence.
        /// </summary>
        /// <returns></returns>
        
        protected bool RequestIsLocal()
        {
            try
            {
                string fileName = Path.GetFileName(Context.Request.AppRelativeCurrentExecutionFilePath);
                string extension = Path.GetExtension(Context.Request.AppRelativeCurrentExecutionFilePath);
                if((fileName.ToLower()=="assetmanagement.asmx")&&(extension.ToLower()==".asmx"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion		

        public bool SetDocumentMetaData(String assetID, Hashtable dataTable)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            
            PluginHandler plugInHandler = new PluginHandler();
            bool bSet = plugInHandler.SetDocumentMetaData(assetData, dataTable);
            return bSet;
        }
        /// <summary>
        /// Webmethod to retrieve the Config Data
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public AssetManagementConfig[] GetConfigData()
        {
            AssetManagementConfig[] assetConfigArray = Utilities.GetConfiguration();
            return assetConfigArray;
        }
        /// <summary>
        /// WebMethod to get data both from Cache and from database.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public AssetManagementConfig[] GetForceReadConfigData(Boolean forceReadConfig)
        {
            AssetManagementConfig[] assetConfigArray = Utilities.GetConfiguration(forceReadConfig);
            return assetConfigArray;
        }


        /// <summary>
        /// Returns the platform HTTP Authentication Domain
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetUserDomain()
        {
            return DocumentManagerData.Instance.UserDomain;
        }

        [WebMethod]
        public CreateMultipleResult[] CreateMultiple(AssetMetaData[] assetMetaDataArray, AssetStatus state, bool isPrivate)
        {
            if(RequestIsLocal() == true)
            {

                for(int i = 0; i < assetMetaDataArray.Length; i++)
                {
                    Utilities.CheckAssetManagementData(assetMetaDataArray[i]);
                }

                PluginHandler plugInHandler = new PluginHandler();
                CreateMultipleResult[] createdDataList = plugInHandler.CreateMultiple(assetMetaDataArray, state, isPrivate);
                return createdDataList;
            }
            else
            {
                return null;
            }
        }


        [WebMethod]
        public CopyMultipleResult[] CopyMultipleWithStates(string[] assetIDs, string[] folderPaths, AssetStatus[] states, int[] isPrivateAsset)
        {
            if (RequestIsLocal() == false)
                return null;

            for (int i = 0; i < assetIDs.Length; i++)
                Utilities.CheckStringNotNullEmpty(assetIDs[i], "Asset Identification");
            PluginHandler plugInHandler = new PluginHandler();

            CopyMultipleResult[] copyResults = plugInHandler.CopyMultipleWithStates(assetIDs, folderPaths, states, isPrivateAsset);

            return copyResults;
        }


        [WebMethod]
        public CopyMultipleResult[] CopyMultiple(string[] assetIDs, AssetStatus state)
        {
            if (RequestIsLocal() == false)
                return null;

            for (int i = 0; i < assetIDs.Length; i++)
                Utilities.CheckStringNotNullEmpty(assetIDs[i], "Asset Identification");

            PluginHandler plugInHandler = new PluginHandler();
            CopyMultipleResult[] copyResults = plugInHandler.CopyMultiple(assetIDs, state);

            return copyResults;
        }

         [WebMethod]
        public string[] SearchHistoryData(string searchText, string assetID)
        {
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");

            PluginHandler plugInHandler = new PluginHandler();

            return plugInHandler.SearchHistory(searchText, assetID);
        }


        [WebMethod]
        public bool RestoreHistory(String assetID, String version)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            // Make sure we do an actual version passed for restore.
            Utilities.CheckStringNotNullEmpty(version, "Asset Version");

            AssetData assetData = new AssetData();
            assetData.AssetDataForIDVersion(assetID, version);

            AssetData assetData_top = new AssetData();
            assetData_top.AssetDataFromAssetID(assetID);

            PluginHandler plugInHandler = new PluginHandler();
            return plugInHandler.RestoreHistory(assetData, assetData_top.Version);
        }


        /// <summary>
        /// SetMultipleState is a WebMethod for Asset Management.
        /// Sets the AssetStatus of each of the given assets.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SetMultipleStateResult[] SetMultipleState(string[] assetIDArray, AssetStatus state)
        {
            if (RequestIsLocal() == false)
                return null;

            SetMultipleStateResult[] setState = null;

            for (int i = 0; i < assetIDArray.Length; i++)
                Utilities.CheckStringNotNullEmpty(assetIDArray[i], "Asset Identification");

            Utilities.CheckAssetStatus(state);

            PluginHandler plugInHandler = new PluginHandler();
            setState = plugInHandler.SetMultipleState(assetIDArray, state);

            return setState;
        }

        [WebMethod]
        public AssetFileInformation GetFileInformation(String fileName)
        {
            PluginHandler plugInHandler = new PluginHandler();
            AssetFileInformation fileInformation = plugInHandler.GetFileInformation(fileName);
            return fileInformation;
        }


        [WebMethod]
        public string[] GetMultipleViewUI(string[] assetIDArray, InstanceType instanceType, string[] param, UIType uiType)
        {
            for (int i = 0; i < assetIDArray.Length; i++)
                Utilities.CheckStringNotNullEmpty(assetIDArray[i], "Asset Identification");

            PluginHandler plugInHandler = new PluginHandler();

            string[] ret = plugInHandler.GetMultipleViewUI(assetIDArray, instanceType, param, uiType);

            return ret;
        }

        [WebMethod]
        public bool UpdateAssetRevision(string strAssetID, AssetStatus status, bool IsPrivate)
        {
            if (RequestIsLocal() == false)
                return false;

            Utilities.CheckStringNotNullEmpty(strAssetID, "Asset Identification");

            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(strAssetID);

            PluginHandler plugInHandler = new PluginHandler();
            bool isRevisionUpdated = plugInHandler.UpdateAssetRevision(assetData, status, IsPrivate);
            return isRevisionUpdated;
        }
        

        /// <summary>
        /// Function to get the asset server table.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string[] GetAllServerIDs()
        {
            ServerData serverData = new ServerData();

            return serverData.GetAllServerIDs();
        }

        /// <summary>
        /// Reindex request for newly added xml configurations.
        /// Always reports success.
        /// </summary>
        /// <param name="xmlConfigID">Unique config id generated while inserting the data in xml database</param>
        /// <returns>boolean to indicate wheter function call succeed or failed</returns>
        [WebMethod]
        public bool ReIndexAllDocs(long xmlConfigID)
        {
            return true;
        }
       

        private object StringToEnum(Type t, string value)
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


        private cmsMetadataServerData GetPlugInManagerMetadataServerData(MetadataServerData metaServerData)
        {
            cmsMetadataServerData metaServerData1 = new cmsMetadataServerData();
            metaServerData1.MetadataTypeID = metaServerData.MetadataTypeID;
            metaServerData1.Language = metaServerData.Language;
            metaServerData1.MetadataText = metaServerData.MetadataText;
            metaServerData1.ClientID = metaServerData.ClientID;
            metaServerData1.MetaName = metaServerData.MetaName;
            metaServerData1.DataType = (VarEnum)StringToEnum(typeof(VarEnum), metaServerData.DataType.ToString().Trim());
            metaServerData1.Database = metaServerData.Database;
            metaServerData1.EktronMetaData = metaServerData.EktronMetaData;
            return metaServerData1;
        }

        private cmsUpdateMetaDataServerData GetPlugInManagerUpdateMetaDataServerData(UpdateMetaDataServerData metaServerData)
        {
            cmsUpdateMetaDataServerData metaServerData1 = new cmsUpdateMetaDataServerData();
            metaServerData1.MetadataTypeID = metaServerData.MetadataTypeID;
            metaServerData1.Language = metaServerData.Language;
            metaServerData1.MetadataText = metaServerData.MetadataText;
            metaServerData1.ClientID = metaServerData.ClientID;
            metaServerData1.MetaName = metaServerData.MetaName;
            metaServerData1.DataType = (VarEnum)StringToEnum(typeof(VarEnum), metaServerData.DataType.ToString().Trim());
            metaServerData1.Database = metaServerData.Database;
            metaServerData1.EktronMetaData = metaServerData.EktronMetaData;
            metaServerData1.OldMetaName = metaServerData.OldMetaName;
            metaServerData1.MetaID = metaServerData.MetaID;
            metaServerData1.FolderPath = metaServerData.FolderPath;
            return metaServerData1;
        }

        private cmsFolderMetaData GetPlugInManagerFolderMetaData(FolderMetaData metaServerData)
        {
            cmsFolderMetaData metaServerData1 = new cmsFolderMetaData();
            metaServerData1.ActualFolderId = metaServerData.ActualFolderId;
            metaServerData1.FolderId = metaServerData.FolderId;
            metaServerData1.LanguageId = metaServerData.LanguageId;
            metaServerData1.AddedMetaIds = metaServerData.AddedMetaIds;
            metaServerData1.RemovedMetaIds = metaServerData.RemovedMetaIds;
            metaServerData1.UpdatedMetaIds = metaServerData.UpdatedMetaIds;
            metaServerData1.ClientID = metaServerData.ClientID;
            return metaServerData1;
        }

        private cmsRemoveMetaDataServerData GetPlugInManagerRemoveMetaDataServerData(RemoveMetaDataServerData metaServerData)
        {
            cmsRemoveMetaDataServerData metaServerData1 = new cmsRemoveMetaDataServerData();
            metaServerData1.MetadataTypeID = metaServerData.MetadataTypeID;
            metaServerData1.Language = metaServerData.Language;
            metaServerData1.MetadataText = metaServerData.MetadataText;
            metaServerData1.ClientID = metaServerData.ClientID;
            metaServerData1.MetaName = metaServerData.MetaName;
            metaServerData1.DataType = (VarEnum)StringToEnum(typeof(VarEnum), metaServerData.DataType.ToString().Trim());
            metaServerData1.Database = metaServerData.Database;
            metaServerData1.EktronMetaData = metaServerData.EktronMetaData;
            metaServerData1.OldMetaName = metaServerData.OldMetaName;
            metaServerData1.MetaID = metaServerData.MetaID;
            metaServerData1.FolderPath = metaServerData.FolderPath;
            metaServerData1.FolderId = metaServerData.FolderId;
            metaServerData1.MetaNames = metaServerData.MetaNames;
            return metaServerData1;
        }

        /// <summary>
        /// Function to add data to cms metadatadefinition table.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool AddMetadataType(MetadataServerData metaServerData)
        {
            if (RequestIsLocal() == false)
                return false;
            /* Retrieve the server identification from asset server table while adding.This is 
            * further used to add to metadatatype,updatemetadatatype and remove metadatatype.
             */
            ServerData serverData = new ServerData();
            serverData = serverData.GetServerData(ServiceConfiguration.GetHostName());
            Utilities.CheckStringNotNullEmpty(serverData.Identification,
                "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
            metaServerData.ClientID = serverData.Identification;
            PluginHandler plugInHandler = new PluginHandler();
            bool bDone = plugInHandler.AddMetadataType(GetPlugInManagerMetadataServerData(metaServerData));
            return bDone;
        }

        /// <summary>
        /// Function to update data in the database.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool UpdateMetadataType(UpdateMetaDataServerData metaServerData)
        {
            if (RequestIsLocal() == false)
                return false;
            /* Retrieve the server identification from asset server table while adding.This is 
            * further used to add to metadatatype,updatemetadatatype and remove metadatatype.
             */
            ServerData serverData = new ServerData();
            serverData = serverData.GetServerData(ServiceConfiguration.GetHostName());
            Utilities.CheckStringNotNullEmpty(serverData.Identification,
                "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
            metaServerData.ClientID = serverData.Identification;
            PluginHandler plugInHandler = new PluginHandler();
            bool bDone = plugInHandler.UpdateMetadataType(GetPlugInManagerUpdateMetaDataServerData(metaServerData));
            return bDone;
        }

        /// <summary>
        /// Function to remove data from the database.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool RemoveMetadataType(RemoveMetaDataServerData metaServerData)
        {
            if (RequestIsLocal() == false)
                return false;
            /* Retrieve the server identification from asset server table while adding.This is 
            * further used to add to metadatatype,updatemetadatatype and remove metadatatype.
             */
            ServerData serverData = new ServerData();
            serverData = serverData.GetServerData(ServiceConfiguration.GetHostName());
            Utilities.CheckStringNotNullEmpty(serverData.Identification,
                "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
            metaServerData.ClientID = serverData.Identification;
            PluginHandler plugInHandler = new PluginHandler();
            bool bDone = plugInHandler.RemoveMetadataType(GetPlugInManagerRemoveMetaDataServerData(metaServerData));
            return bDone;
        }

        [WebMethod]
        public bool UpdateMetaDataForFolder(FolderMetaData folMetaData)
        {
            if (RequestIsLocal() == false)
                return false;
            /* Retrieve the server identification from asset server table while adding.This is 
            * further used to add to metadatatype,updatemetadatatype and remove metadatatype.
             */
            ServerData serverData = new ServerData();
            serverData = serverData.GetServerData(ServiceConfiguration.GetHostName());
            Utilities.CheckStringNotNullEmpty(serverData.Identification,
                "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");
            folMetaData.ClientID = serverData.Identification;
            PluginHandler plugInHandler = new PluginHandler();
            bool bDone = plugInHandler.UpdateMetaDataForFolder(GetPlugInManagerFolderMetaData(folMetaData));
            return bDone;
        }

        public bool UpdateMetaDataForFile(string assetID, string fileName)
        {            
                return false;                                    
        }

        [WebMethod]
        public AssetData GetAssetData(String assetID)
        {
            Utilities.CheckStringNotNullEmpty(assetID, "Asset Identification");
            AssetData assetData = new AssetData();
            assetData.AssetDataFromAssetID(assetID);
            return assetData;
        }



        [WebMethod]
        public void RefreshSchedule(string scheduleType)
        {
            try
            {
                /* Retrieve the server identification from asset server table while adding.This is 
                 * further used to add to metadatatype,updatemetadatatype and remove metadatatype.
                 */
                ServerData serverData = new ServerData();
                serverData = serverData.GetServerData(ServiceConfiguration.GetHostName());
                Utilities.CheckStringNotNullEmpty(serverData.Identification,
                    "Server Identification for " + ServiceConfiguration.GetHostName() + " in AssetServerTable");


                PluginHandler plugInHandler = new PluginHandler();
                plugInHandler.RefreshSchedule(scheduleType);
            }
            
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("CMS400", ex.StackTrace);
                throw ex;
            }
            


        }

        internal static bool VerifyClientIdentity(HttpCookie cookie)
        {
            return true;
        }
	}
}
