// Stand-in for .ASM.PluginManager: the asset store that the service hands its work to.
// Assets live on the file system under DocumentManagerData.Instance.StorageLocation, one folder
// per asset, with their records in the AssetStore data file there. Written from its callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using Ektron.ASM.AssetConfig;
using Ektron.ASM.PluginManager.CmsHelperServiceReference;

namespace Ektron.ASM.PluginManager.CmsHelperServiceReference
{
    public class cmsMetadataServerData
    {
        public long MetadataTypeID;
        public int Language;
        public string MetadataText;
        public string ClientID;
        public string MetaName;
        public VarEnum DataType;
        public string Database;
        public bool EktronMetaData;
    }

    public class cmsUpdateMetaDataServerData : cmsMetadataServerData
    {
        public string OldMetaName;
        public long MetaID;
        public string FolderPath;
    }

    public class cmsRemoveMetaDataServerData : cmsUpdateMetaDataServerData
    {
        public long FolderId;
        public string[] MetaNames;
    }

    public class cmsFolderMetaData
    {
        public long ActualFolderId;
        public long FolderId;
        public int LanguageId;
        public string AddedMetaIds;
        public string RemovedMetaIds;
        public string UpdatedMetaIds;
        public string ClientID;
    }
}

namespace Ektron.ASM.PluginManager
{
    public class PluginHandler
    {
        public object Create(AssetMetaData assetMetaData, AssetStatus state)
        {
            return CreateAsset(assetMetaData, assetMetaData.FileName, state, false);
        }

        public CreateMultipleResult[] CreateMultiple(AssetMetaData[] assetMetaDataArray, AssetStatus state, bool isPrivate)
        {
            return assetMetaDataArray.Select(md => new CreateMultipleResult
            {
                AssetID = md.AssetID,
                Success = CreateAsset(md, md.FileName, state, isPrivate) != null
            }).ToArray();
        }

        public bool Retrieve(AssetData assetData, InstanceType instanceType, string param, string destFileName)
        {
            AssetData source = Instance(assetData.AssetID, instanceType, param);
            if (source.AssetID == null || !File.Exists(source.FilePath))
            {
                return false;
            }
            File.Copy(source.FilePath, destFileName, true);
            return true;
        }

        public bool CheckOut(AssetData assetData)
        {
            return ChangeAsset(assetData.AssetID, a =>
            {
                if (a.AssetStatus == AssetStatus.Deleted)
                {
                    return false;
                }
                a.AssetStatus = AssetStatus.CheckedOut;
                return true;
            });
        }

        public bool UndoCheckOut(AssetData assetData)
        {
            return ChangeAsset(assetData.AssetID, a =>
            {
                if (a.AssetStatus != AssetStatus.CheckedOut && a.AssetStatus != AssetStatus.OutOfDateCheckedOut)
                {
                    return false;
                }
                a.AssetStatus = AssetStatus.CheckedIn;
                return true;
            });
        }

        /// <summary>Stores the metadata's file as a new version of a checked-out asset; the old one becomes history.</summary>
        public bool Update(AssetMetaData assetMetaData, AssetData assetData, AssetStatus state)
        {
            if (assetData.AssetStatus != AssetStatus.CheckedOut && assetData.AssetStatus != AssetStatus.OutOfDateCheckedOut)
            {
                return false;
            }
            if (!File.Exists(assetMetaData.FileName))
            {
                return false;
            }
            return ChangeAsset(assetData.AssetID, a =>
            {
                NewVersion(a, assetMetaData.FileName, assetMetaData.AssetName ?? a.Handle);
                if (assetMetaData.MimeType != null)
                {
                    a.MimeType = assetMetaData.MimeType;
                }
                a.AssetStatus = state;
                return true;
            });
        }

        public bool UpdateAssetRevision(AssetData assetData, AssetStatus status, bool isPrivate)
        {
            return ChangeAsset(assetData.AssetID, a =>
            {
                NewVersion(a, a.FilePath, a.Handle);
                a.AssetStatus = status;
                a.IsPrivate = isPrivate;
                return true;
            });
        }

        /// <summary>Replaces the asset's content with a copy of the original asset; creates the asset where it is missing.</summary>
        public bool CopyReplace(AssetMetaData assetMetaData, AssetData assetData, AssetData origAssetData, AssetStatus state)
        {
            if (origAssetData.AssetID == null || !File.Exists(origAssetData.FilePath))
            {
                return false;
            }
            if (assetData.AssetID == null)
            {
                return CreateAsset(assetMetaData, origAssetData.FilePath, state, origAssetData.IsPrivate) != null;
            }
            return ChangeAsset(assetData.AssetID, a =>
            {
                NewVersion(a, origAssetData.FilePath, origAssetData.Handle);
                a.MimeType = origAssetData.MimeType;
                a.AssetStatus = state;
                return true;
            });
        }

        public CopyMultipleResult[] CopyMultiple(string[] assetIDs, AssetStatus state)
        {
            return CopyMultipleWithStates(assetIDs, null, assetIDs.Select(id => state).ToArray(), null);
        }

        public CopyMultipleResult[] CopyMultipleWithStates(string[] assetIDs, string[] folderPaths, AssetStatus[] states, int[] isPrivateAsset)
        {
            return AssetStore.Change(store => assetIDs.Select((id, index) =>
            {
                CopyMultipleResult result = new CopyMultipleResult { OriginalAssetID = id };
                AssetData original = store.Find(id);
                if (original != null && File.Exists(original.FilePath))
                {
                    AssetData copy = new AssetData();
                    copy.CopyFrom(original);
                    copy.AssetID = copy.Storage = Guid.NewGuid().ToString();
                    copy.Version = "1";
                    copy.Label = null;
                    copy.Revisions.Clear();
                    copy.AssetStatus = states[index];
                    copy.IsPrivate = isPrivateAsset != null ? isPrivateAsset[index] == 1 : original.IsPrivate;
                    copy.FolderPath = folderPaths != null ? folderPaths[index] : original.FolderPath;
                    Directory.CreateDirectory(Path.GetDirectoryName(copy.FilePath));
                    File.Copy(original.FilePath, copy.FilePath);
                    store.Assets.Add(copy);
                    result.NewAssetID = copy.AssetID;
                    result.Success = true;
                }
                return result;
            }).ToArray());
        }

        public bool Delete(AssetData assetData)
        {
            return AssetStore.Change(store =>
            {
                AssetData a = store.Find(assetData.AssetID);
                if (a == null)
                {
                    return false;
                }
                store.Assets.Remove(a);
                string folder = Path.GetDirectoryName(a.FilePath);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                return true;
            });
        }

        public bool SetState(AssetData assetData, AssetStatus state, bool isPrivate)
        {
            return SetState(assetData, state, isPrivate, null);
        }

        public bool SetState(AssetData assetData, AssetStatus state, bool isPrivate, string originalFolderPath)
        {
            return ChangeAsset(assetData.AssetID, a =>
            {
                a.AssetStatus = state;
                a.IsPrivate = isPrivate;
                if (originalFolderPath != null)
                {
                    a.FolderPath = originalFolderPath;
                }
                return true;
            });
        }

        public SetMultipleStateResult[] SetMultipleState(string[] assetIDArray, AssetStatus state)
        {
            return assetIDArray.Select(id => new SetMultipleStateResult
            {
                AssetID = id,
                Success = ChangeAsset(id, a => { a.AssetStatus = state; return true; })
            }).ToArray();
        }

        /// <summary>Live assets of the requested type (file extension, or "*") whose name or metadata holds the search text.</summary>
        public SearchData[] Search(AssetSearchRequestData searchRequestData)
        {
            string text = searchRequestData.SearchText ?? "";
            return AssetStore.Load().Assets
                .Where(a => a.AssetStatus != AssetStatus.Deleted && IsOfType(a, searchRequestData.AssetType))
                .Where(a => Contains(a.Handle, text) || a.MetaData.Any(m => Contains(m.Value, text)))
                .Select(a => new SearchData { AssetID = a.AssetID, Name = a.Handle, Version = a.Version, AssetStatus = a.AssetStatus })
                .ToArray();
        }

        public MetaDataGroup[] GetMetaDataSupported(string assetType, enMetaDataType metaType)
        {
            AssetStore store = AssetStore.Load();
            IEnumerable<string> names = metaType == enMetaDataType.Cms
                ? store.MetadataTypes.Select(m => m.MetaName)
                : store.Assets.Where(a => IsOfType(a, assetType)).SelectMany(a => a.MetaData.Select(m => m.Name));
            string[] distinct = names.Distinct().ToArray();
            if (distinct.Length == 0)
            {
                return new MetaDataGroup[0];
            }
            return new[] { new MetaDataGroup { AssetType = assetType, MetaType = metaType, MetaNames = distinct } };
        }

        public bool SetDocumentMetaData(AssetData assetData, Hashtable dataTable)
        {
            return ChangeAsset(assetData.AssetID, a =>
            {
                foreach (DictionaryEntry entry in dataTable)
                {
                    a.MetaData.RemoveAll(m => m.Name == (string)entry.Key);
                    a.MetaData.Add(new MetaDataEntry { Name = (string)entry.Key, Value = Convert.ToString(entry.Value) });
                }
                return true;
            });
        }

        public HistoryData[] GetHistory(AssetData assetData, HistoryType historyType)
        {
            return assetData.Revisions
                .Where(r => historyType == HistoryType.All || !string.IsNullOrEmpty(r.Label))
                .Select(r => new HistoryData { Version = r.Version, Handle = r.Handle, Label = r.Label, Date = r.Date })
                .ToArray();
        }

        /// <summary>The versions of the asset's history whose label or handle holds the text.</summary>
        public string[] SearchHistory(string searchText, string assetID)
        {
            AssetData a = AssetStore.Load().Find(assetID);
            if (a == null)
            {
                return new string[0];
            }
            return a.Revisions.Where(r => Contains(r.Label, searchText ?? "") || Contains(r.Handle, searchText ?? ""))
                .Select(r => r.Version).ToArray();
        }

        public bool PurgeHistory(AssetData assetData, PurgeHistoryType purgeType, string param)
        {
            return ChangeAsset(assetData.AssetID, a =>
            {
                foreach (AssetRevision revision in a.Revisions.ToArray())
                {
                    if (purgeType == PurgeHistoryType.All
                        || (purgeType == PurgeHistoryType.Version && revision.Version == param)
                        || (purgeType == PurgeHistoryType.OlderThanVersion && int.Parse(revision.Version) < int.Parse(param)))
                    {
                        File.Delete(RevisionPath(a, revision));
                        a.Revisions.Remove(revision);
                    }
                }
                return true;
            });
        }

        /// <summary>Makes a history revision the live version again; the live one is kept as history first.</summary>
        public bool RestoreHistory(AssetData historyAssetData, string liveVersion)
        {
            return ChangeAsset(historyAssetData.AssetID, a =>
            {
                AssetRevision revision = a.Revisions.Find(r => r.Handle == historyAssetData.Name);
                if (revision == null || a.Version != liveVersion)
                {
                    return false;
                }
                NewVersion(a, RevisionPath(a, revision), a.Handle);
                return true;
            });
        }

        public AssetData Label(AssetData assetData, string label)
        {
            if (!ChangeAsset(assetData.AssetID, a => { a.Label = label; return true; }))
            {
                return null;
            }
            AssetData labelled = new AssetData();
            labelled.AssetDataFromAssetID(assetData.AssetID);
            return labelled;
        }

        /// <summary>Renames the asset's live file to the new handle.</summary>
        public void SetNewAssetHandle(string assetID, string newHandle)
        {
            ChangeAsset(assetID, a =>
            {
                string oldPath = a.FilePath;
                a.Name = Path.GetFileName(newHandle);
                a.Handle = newHandle;
                File.Move(oldPath, a.FilePath);
                return true;
            });
        }

        public AssetFileInformation GetFileInformation(string fileName)
        {
            FileInfo info = new FileInfo(Path.Combine(DocumentManagerData.Instance.StorageLocation, fileName));
            return new AssetFileInformation
            {
                FileName = fileName,
                Exists = info.Exists,
                Size = info.Exists ? info.Length : 0,
                LastModified = info.Exists ? info.LastWriteTimeUtc : DateTime.MinValue
            };
        }

        public string GetEditUI(AssetData assetData, UIType uiType)
        {
            return AssetUI(assetData, "edit", "", uiType);
        }

        public string GetAddUI(UIType uiType, string assetType)
        {
            string url = DocumentManagerData.Instance.RequestUrl + "AssetManagementService.asmx?op=Create";
            if (uiType == UIType.URL)
            {
                return url;
            }
            return "<form class=\"add\" method=\"post\" enctype=\"multipart/form-data\" action=\"" + url + "\">"
                + "<input type=\"file\" accept=\"." + HttpUtility.HtmlAttributeEncode(assetType) + "\" /></form>";
        }

        public string GetViewUI(AssetData assetData, InstanceType instanceType, string param, UIType uiType)
        {
            string query = instanceType == InstanceType.HISTORY || instanceType == InstanceType.VERSION
                ? "&history=1&version=" + HttpUtility.UrlEncode(assetData.Name) : "";
            return AssetUI(assetData, "view", query, uiType);
        }

        public string[] GetMultipleViewUI(string[] assetIDArray, InstanceType instanceType, string[] param, UIType uiType)
        {
            return assetIDArray.Select((id, index) =>
                GetViewUI(Instance(id, instanceType, param != null ? param[index] : null), instanceType, null, uiType)).ToArray();
        }

        public bool AddMetadataType(cmsMetadataServerData metaData)
        {
            return AssetStore.Change(store =>
            {
                if (store.MetadataTypes.Any(m => m.MetaName == metaData.MetaName && m.ClientID == metaData.ClientID))
                {
                    return false;
                }
                store.MetadataTypes.Add(metaData);
                return true;
            });
        }

        public bool UpdateMetadataType(cmsUpdateMetaDataServerData metaData)
        {
            return AssetStore.Change(store =>
            {
                cmsMetadataServerData kept = store.MetadataTypes.Find(m => m.MetaName == metaData.OldMetaName && m.ClientID == metaData.ClientID);
                if (kept == null)
                {
                    return false;
                }
                kept.MetaName = metaData.MetaName;
                kept.MetadataText = metaData.MetadataText;
                kept.DataType = metaData.DataType;
                kept.Language = metaData.Language;
                kept.Database = metaData.Database;
                kept.EktronMetaData = metaData.EktronMetaData;
                return true;
            });
        }

        public bool RemoveMetadataType(cmsRemoveMetaDataServerData metaData)
        {
            string[] names = metaData.MetaNames ?? new[] { metaData.MetaName };
            return AssetStore.Change(store =>
                store.MetadataTypes.RemoveAll(m => names.Contains(m.MetaName) && m.ClientID == metaData.ClientID) > 0);
        }

        public bool UpdateMetaDataForFolder(cmsFolderMetaData folderMetaData)
        {
            return AssetStore.Change(store =>
            {
                store.FolderMetaData.RemoveAll(f => f.FolderId == folderMetaData.FolderId && f.LanguageId == folderMetaData.LanguageId);
                store.FolderMetaData.Add(folderMetaData);
                return true;
            });
        }

        public void RefreshSchedule(string scheduleType)
        {
            AssetStore.Change(store =>
            {
                store.ScheduleRefreshes.Add(DateTime.UtcNow.ToString("o") + " " + scheduleType);
                return true;
            });
        }

        private static AssetData CreateAsset(AssetMetaData assetMetaData, string sourceFile, AssetStatus state, bool isPrivate)
        {
            if (!File.Exists(sourceFile))
            {
                return null;
            }
            return AssetStore.Change(store =>
            {
                if (store.Find(assetMetaData.AssetID) != null)
                {
                    return null;
                }
                AssetData a = new AssetData
                {
                    AssetID = assetMetaData.AssetID,
                    Storage = assetMetaData.AssetID,
                    Name = Path.GetFileName(assetMetaData.AssetName),
                    Handle = assetMetaData.AssetName,
                    MimeType = assetMetaData.MimeType ?? MimeMapping.GetMimeMapping(assetMetaData.AssetName),
                    Version = "1",
                    AssetStatus = state,
                    IsPrivate = isPrivate
                };
                if (assetMetaData.MetaData != null)
                {
                    a.MetaData.AddRange(assetMetaData.MetaData);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(a.FilePath));
                File.Copy(sourceFile, a.FilePath, true);
                store.Assets.Add(a);
                return a;
            });
        }

        private static bool ChangeAsset(string assetID, Func<AssetData, bool> change)
        {
            return AssetStore.Change(store =>
            {
                AssetData a = store.Find(assetID);
                return a != null && change(a);
            });
        }

        /// <summary>Keeps the live file as a history revision, then makes the source file the next version.</summary>
        private static void NewVersion(AssetData a, string sourceFile, string handle)
        {
            AssetRevision revision = new AssetRevision
            {
                AssetID = a.AssetID,
                Version = a.Version,
                Handle = a.AssetID + "_v" + a.Version + "_" + a.Name,
                Label = a.Label,
                Date = DateTime.UtcNow
            };
            File.Copy(a.FilePath, RevisionPath(a, revision), true);
            a.Revisions.Add(revision);
            string oldPath = a.FilePath;
            a.Name = Path.GetFileName(handle);
            a.Handle = handle;
            if (oldPath != a.FilePath)
            {
                File.Delete(oldPath);
            }
            if (sourceFile != a.FilePath)
            {
                File.Copy(sourceFile, a.FilePath, true);
            }
            a.Version = (int.Parse(a.Version) + 1).ToString();
            a.Label = null;
        }

        private static string RevisionPath(AssetData a, AssetRevision revision)
        {
            return DocumentManagerData.Instance.StorageLocation + a.Storage + ConfigManager.pathChar + revision.Handle;
        }

        private static AssetData Instance(string assetID, InstanceType instanceType, string param)
        {
            AssetData a = new AssetData();
            if (instanceType == InstanceType.VERSION || (instanceType == InstanceType.HISTORY && !string.IsNullOrEmpty(param)))
            {
                a.AssetDataForIDVersion(assetID, param);
            }
            else if (instanceType == InstanceType.HISTORY)
            {
                a.AssetDataForIDState(assetID, AssetRevisionStatus.HISTORY);
            }
            else
            {
                a.AssetDataFromAssetID(assetID);
            }
            return a;
        }

        private static string AssetUI(AssetData a, string action, string query, UIType uiType)
        {
            if (a.AssetID == null)
            {
                return null;
            }
            string url = DocumentManagerData.Instance.RequestUrl + "DownloadFile.aspx?ID=" + HttpUtility.UrlEncode(a.AssetID) + query;
            if (uiType == UIType.URL)
            {
                return url;
            }
            return "<div class=\"" + action + "\"><a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">"
                + HttpUtility.HtmlEncode(a.Handle) + "</a> version " + HttpUtility.HtmlEncode(a.Version) + ", " + a.AssetStatus + "</div>";
        }

        private static bool IsOfType(AssetData a, string assetType)
        {
            return assetType == "*" || string.Equals(Path.GetExtension(a.Name).TrimStart('.'), assetType, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Contains(string value, string text)
        {
            return value != null && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
