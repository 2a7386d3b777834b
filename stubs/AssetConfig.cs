// Stand-in for .ASM.AssetConfig: the data types, the web.config section, the asset
// servers registry and the asset records that src/ reads and writes. Written from its callers.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Ektron.ASM.AssetConfig
{
    public enum AssetStatus { None, CheckedIn, CheckedOut, Published, Deleted, Pending, Saved, PublishingHtml, PublishingPdf, Staged, OutOfDateCheckedOut }
    public enum InstanceType { CHECKED_OUT, PENDING, HISTORY, VERSION }
    public enum AssetRevisionStatus { LIVE, HISTORY }
    public enum UIType { HTML, URL }
    public enum HistoryType { All, Labeled }
    public enum PurgeHistoryType { All, Version, OlderThanVersion }
    public enum enMetaDataType { Document, Cms }
    public enum ConfigType { StorageLocation, WebShareDir, CatalogName, CatalogLoc, DomainName, FileTypes, Logging, Version, NotifyServer, UserDomain, LoadBalanced, PdfGenerator }

    public class MetaDataEntry
    {
        public string Name;
        public string Value;
    }

    public class AssetMetaData
    {
        public string AssetID;
        public string AssetName;
        /// <summary>The uploaded file that becomes the asset's content.</summary>
        public string FileName;
        public string MimeType;
        public MetaDataEntry[] MetaData;
    }

    public class AssetSearchRequestData
    {
        /// <summary>File extension of the assets looked for, or "*".</summary>
        public string AssetType;
        public string SearchText;
    }

    public class SearchData
    {
        public string AssetID;
        public string Name;
        public string Version;
        public AssetStatus AssetStatus;
    }

    public class MetaDataGroup
    {
        public string AssetType;
        public enMetaDataType MetaType;
        public string[] MetaNames;
    }

    public class HistoryData
    {
        public string Version;
        public string Handle;
        public string Label;
        public DateTime Date;
    }

    public class CreateMultipleResult
    {
        public string AssetID;
        public bool Success;
    }

    public class CopyMultipleResult
    {
        public string OriginalAssetID;
        public string NewAssetID;
        public bool Success;
    }

    public class SetMultipleStateResult
    {
        public string AssetID;
        public bool Success;
    }

    public class AssetFileInformation
    {
        public string FileName;
        public bool Exists;
        public long Size;
        public DateTime LastModified;
    }

    public class AssetManagementConfig
    {
        public const int ConfigCount = 12;
        public ConfigType ConfigType;
        public string ConfigData;
        public bool ConfigReadOnly;
    }

    public class MetadataServerData
    {
        public long MetadataTypeID;
        public int Language;
        public string MetadataText;
        public string ClientID;
        public string MetaName;
        public string DataType;
        public string Database;
        public bool EktronMetaData;
    }

    public class UpdateMetaDataServerData : MetadataServerData
    {
        public string OldMetaName;
        public long MetaID;
        public string FolderPath;
    }

    public class RemoveMetaDataServerData : UpdateMetaDataServerData
    {
        public long FolderId;
        public string[] MetaNames;
    }

    public class FolderMetaData
    {
        public long ActualFolderId;
        public long FolderId;
        public int LanguageId;
        public string AddedMetaIds;
        public string RemovedMetaIds;
        public string UpdatedMetaIds;
        public string ClientID;
    }

    /// <summary>One kept revision of an asset; its file lies in the asset's storage folder under Handle.</summary>
    public class AssetRevision
    {
        public string AssetID;
        public string Version;
        public string Handle;
        public string Label;
        public DateTime Date;

        public void AssetRevisionForHandle(string handle)
        {
            foreach (AssetData asset in AssetStore.Load().Assets)
            {
                AssetRevision found = asset.Revisions.Find(r => r.Handle == handle);
                if (found != null)
                {
                    AssetID = found.AssetID; Version = found.Version; Handle = found.Handle; Label = found.Label; Date = found.Date;
                }
            }
        }
    }

    /// <summary>An asset's record. Its live file is StorageLocation + Storage + pathChar + Name.</summary>
    public class AssetData
    {
        public string AssetID;
        public string Name;
        public string Handle;
        public string Storage;
        public string MimeType;
        public string Version;
        public AssetStatus AssetStatus;
        public bool IsPrivate;
        public string FolderPath;
        public string Label;
        public List<MetaDataEntry> MetaData = new List<MetaDataEntry>();
        public List<AssetRevision> Revisions = new List<AssetRevision>();

        public void AssetDataFromAssetID(string assetID)
        {
            AssetData found = AssetStore.Load().Find(assetID);
            if (found != null)
            {
                CopyFrom(found);
            }
        }

        public void AssetDataForIDState(string assetID, AssetRevisionStatus status)
        {
            AssetDataFromAssetID(assetID);
            if (status == AssetRevisionStatus.HISTORY)
            {
                UseRevision(Revisions.Count > 0 ? Revisions[Revisions.Count - 1] : null);
            }
        }

        public void AssetDataForIDVersion(string assetID, string version)
        {
            AssetDataFromAssetID(assetID);
            if (Version != version)
            {
                UseRevision(Revisions.Find(r => r.Version == version));
            }
        }

        private void UseRevision(AssetRevision revision)
        {
            if (revision == null)
            {
                CopyFrom(new AssetData());
                return;
            }
            Name = revision.Handle;
            Version = revision.Version;
            Label = revision.Label;
        }

        internal void CopyFrom(AssetData other)
        {
            AssetID = other.AssetID; Name = other.Name; Handle = other.Handle; Storage = other.Storage;
            MimeType = other.MimeType; Version = other.Version; AssetStatus = other.AssetStatus;
            IsPrivate = other.IsPrivate; FolderPath = other.FolderPath; Label = other.Label;
            MetaData = new List<MetaDataEntry>(other.MetaData);
            Revisions = new List<AssetRevision>(other.Revisions);
        }

        internal string FilePath
        {
            get { return DocumentManagerData.Instance.StorageLocation + Storage + ConfigManager.pathChar + Name; }
        }
    }

    /// <summary>The data file "assets.xml" under the storage location that keeps every asset's record.</summary>
    public class AssetStore
    {
        private static readonly object sync = new object();
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(AssetStore));

        public List<AssetData> Assets = new List<AssetData>();
        public List<PluginManager.CmsHelperServiceReference.cmsMetadataServerData> MetadataTypes = new List<PluginManager.CmsHelperServiceReference.cmsMetadataServerData>();
        public List<PluginManager.CmsHelperServiceReference.cmsFolderMetaData> FolderMetaData = new List<PluginManager.CmsHelperServiceReference.cmsFolderMetaData>();
        public List<string> ScheduleRefreshes = new List<string>();

        private static string DataFile
        {
            get { return DocumentManagerData.Instance.StorageLocation + "assets.xml"; }
        }

        internal static AssetStore Load()
        {
            lock (sync)
            {
                if (!File.Exists(DataFile))
                {
                    return new AssetStore();
                }
                using (Stream stream = File.OpenRead(DataFile))
                {
                    return (AssetStore)serializer.Deserialize(stream);
                }
            }
        }

        /// <summary>Loads the store, lets change alter it and saves it back, all under one lock.</summary>
        internal static T Change<T>(Func<AssetStore, T> change)
        {
            lock (sync)
            {
                AssetStore store = Load();
                T result = change(store);
                Directory.CreateDirectory(DocumentManagerData.Instance.StorageLocation);
                using (Stream stream = File.Create(DataFile))
                {
                    serializer.Serialize(stream, store);
                }
                return result;
            }
        }

        internal AssetData Find(string assetID)
        {
            return assetID == null ? null : Assets.Find(a => a.AssetID == assetID);
        }
    }

    /// <summary>The "DocumentManagerData" section of web.config, and the request details filled in at run time.</summary>
    public class DocumentManagerData : ConfigurationSection
    {
        public static DocumentManagerData Instance;

        [ConfigurationProperty("StorageLocation", DefaultValue = "")]
        public string StorageLocation { get { return (string)this["StorageLocation"]; } set { this["StorageLocation"] = value; } }
        [ConfigurationProperty("WebShareDir", DefaultValue = "")]
        public string WebShareDir { get { return (string)this["WebShareDir"]; } set { this["WebShareDir"] = value; } }
        [ConfigurationProperty("CatalogName", DefaultValue = "")]
        public string CatalogName { get { return (string)this["CatalogName"]; } set { this["CatalogName"] = value; } }
        [ConfigurationProperty("CatalogLoc", DefaultValue = "")]
        public string CatalogLoc { get { return (string)this["CatalogLoc"]; } set { this["CatalogLoc"] = value; } }
        [ConfigurationProperty("DomainName", DefaultValue = "")]
        public string DomainName { get { return (string)this["DomainName"]; } set { this["DomainName"] = value; } }
        [ConfigurationProperty("FileTypes", DefaultValue = "")]
        public string FileTypes { get { return (string)this["FileTypes"]; } set { this["FileTypes"] = value; } }
        [ConfigurationProperty("InstalledVersion", DefaultValue = "")]
        public string InstalledVersion { get { return (string)this["InstalledVersion"]; } set { this["InstalledVersion"] = value; } }
        [ConfigurationProperty("LoadBalanced", DefaultValue = 0)]
        public int LoadBalanced { get { return (int)this["LoadBalanced"]; } set { this["LoadBalanced"] = value; } }
        [ConfigurationProperty("PdfGenerator", DefaultValue = "")]
        public string PdfGenerator { get { return (string)this["PdfGenerator"]; } set { this["PdfGenerator"] = value; } }
        [ConfigurationProperty("ServerID", DefaultValue = "")]
        public string ServerID { get { return (string)this["ServerID"]; } set { this["ServerID"] = value; } }
        [ConfigurationProperty("ServicePort", DefaultValue = "")]
        public string ServicePort { get { return (string)this["ServicePort"]; } set { this["ServicePort"] = value; } }
        [ConfigurationProperty("UserDomain", DefaultValue = "")]
        public string UserDomain { get { return (string)this["UserDomain"]; } set { this["UserDomain"] = value; } }

        public string PublishStorageLoc { get; set; }
        public string PrivatePublishLoc { get; set; }
        public string UploadedFilesLoc { get; set; }
        public string UploadedImagesLoc { get; set; }
        public string WebApp { get; set; }
        public string WebAppPath { get; set; }
        public string RequestUrl { get; set; }
        public string Root { get; set; }
    }

    public class ConfigManager
    {
        public static readonly char pathChar = Path.DirectorySeparatorChar;

        /// <summary>A new identification under which this server is kept.</summary>
        public static string GetNameForStore()
        {
            return Guid.NewGuid().ToString();
        }
    }

    /// <summary>An asset server, kept in the database table asset_server.</summary>
    public class ServerData
    {
        public string Identification;
        public string PdfCallbackUrl;
        public string SiteAddress;
        public bool Active;
        public DateTime DateModified;

        private static Database Db()
        {
            return new DatabaseProviderFactory().CreateDefault();
        }

        public void Create()
        {
            Database db = Db();
            var command = db.GetSqlStringCommand("insert into asset_server (identification, pdf_callback_url, site_address, active, date_modified) values (@id, @pdf, @site, @active, @modified)");
            db.AddInParameter(command, "id", DbType.String, Identification);
            db.AddInParameter(command, "pdf", DbType.String, PdfCallbackUrl);
            db.AddInParameter(command, "site", DbType.String, SiteAddress);
            db.AddInParameter(command, "active", DbType.Boolean, Active);
            db.AddInParameter(command, "modified", DbType.DateTime, DateModified);
            db.ExecuteNonQuery(command);
        }

        public ServerData GetServerData(string siteAddress)
        {
            Database db = Db();
            var command = db.GetSqlStringCommand("select identification, pdf_callback_url, site_address, active, date_modified from asset_server where site_address = @site");
            db.AddInParameter(command, "site", DbType.String, siteAddress);
            using (IDataReader reader = db.ExecuteReader(command))
            {
                if (!reader.Read())
                {
                    return null;
                }
                return new ServerData
                {
                    Identification = reader.GetString(0),
                    PdfCallbackUrl = reader.IsDBNull(1) ? "" : reader.GetString(1),
                    SiteAddress = reader.GetString(2),
                    Active = reader.GetBoolean(3),
                    DateModified = reader.GetDateTime(4)
                };
            }
        }

        public string[] GetAllServerIDs()
        {
            List<string> ids = new List<string>();
            Database db = Db();
            using (IDataReader reader = db.ExecuteReader(db.GetSqlStringCommand("select identification from asset_server order by identification")))
            {
                while (reader.Read())
                {
                    ids.Add(reader.GetString(0));
                }
            }
            return ids.ToArray();
        }
    }
}
