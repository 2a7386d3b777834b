"""One test a job of AssetManagementService, through the running site."""
from site_helpers import call, get, items, text


def test_service_page_lists_web_methods():
    status, body = get("AssetManagementService.asmx")
    assert status == 200 and b"op=Create" in body and b"op=GetAllServerIDs" in body


def test_server_ids_hold_this_server():
    ids = [e.text for e in items(call("GetAllServerIDs"), "string")]
    assert len(ids) >= 1


import os
import subprocess
import tempfile
import threading
import uuid


def test_first_requests_at_once_register_this_server_once():
    from test_pages import sql
    subprocess.run(["bash", ".ci/site", "stop"], check=True)
    sql("delete from asset_server")
    subprocess.run(["bash", ".ci/site"], check=True)
    threads = [threading.Thread(target=call, args=("GetAllServerIDs",)) for _ in range(8)]
    [t.start() for t in threads]
    [t.join() for t in threads]
    assert len(items(call("GetAllServerIDs"), "string")) == 1


def new_asset(content=b"hello asset", name="report.txt", state="CheckedIn", meta=None):
    """Creates an asset from a new upload file through Create; returns its id."""
    path = os.path.join(tempfile.mkdtemp(), name)
    with open(path, "wb") as f:
        f.write(content)
    asset_id = str(uuid.uuid4())
    data = {"AssetID": asset_id, "AssetName": name, "FileName": path, "MimeType": "text/plain"}
    if meta:
        data["MetaData"] = ("MetaDataEntry", [{"Name": k, "Value": v} for k, v in meta.items()])
    assert call("Create", assetMetaData=data, state=state).text == "true"
    return asset_id


def retrieve(asset_id, instance="CHECKED_OUT", param=""):
    dest = os.path.join(tempfile.mkdtemp(), "out")
    ok = call("Retrieve", assetID=asset_id, instanceType=instance, param=param, destFileName=dest).text
    return open(dest, "rb").read() if ok == "true" else None


def info(asset_id):
    return call("GetInfo", assetID=asset_id)


def upload(content):
    path = os.path.join(tempfile.mkdtemp(), "new.txt")
    with open(path, "wb") as f:
        f.write(content)
    return path


def test_site_data_for_sync():
    result = call("GetDataForCurrentSite")
    assert text(result, "AssetsPath").endswith("assets")
    assert text(result, "UploadedImagesPath").endswith("uploadedimages")


def test_create_and_retrieve():
    asset_id = new_asset(b"first content")
    assert retrieve(asset_id) == b"first content"
    assert text(call("GetAssetData", assetID=asset_id), "Version") == "1"


def test_create_multiple():
    paths = [upload(b"a"), upload(b"b")]
    ids = [str(uuid.uuid4()) for _ in paths]
    result = call("CreateMultiple", assetMetaDataArray=("AssetMetaData", [
        {"AssetID": i, "AssetName": "m.txt", "FileName": p} for i, p in zip(ids, paths)]), state="CheckedIn", isPrivate=True)
    assert [text(r, "Success") for r in items(result, "CreateMultipleResult")] == ["true", "true"]
    assert retrieve(ids[1]) == b"b"


def test_update_keeps_old_version_as_history():
    asset_id = new_asset(b"v1")
    assert call("Update", assetMetaData={"AssetID": asset_id, "FileName": upload(b"v2")}, state="CheckedIn").text == "true"
    assert retrieve(asset_id) == b"v2"
    history = items(call("GetHistory", assetID=asset_id, historyType="All"), "HistoryData")
    assert [text(h, "Version") for h in history] == ["1"]
    assert retrieve(asset_id, "VERSION", "1") == b"v1"


def test_update_asset_revision():
    asset_id = new_asset(b"same")
    assert call("UpdateAssetRevision", strAssetID=asset_id, status="Published", IsPrivate=False).text == "true"
    data = call("GetAssetData", assetID=asset_id)
    assert (text(data, "Version"), text(data, "AssetStatus")) == ("2", "Published")


def test_copy_replace_and_copies():
    original = new_asset(b"original")
    target = new_asset(b"target")
    assert call("CopyReplace", assetMetaData={"AssetID": target, "AssetName": "t.txt"}, origAssetID=original, state="CheckedIn").text == "true"
    assert retrieve(target) == b"original"
    copies = items(call("CopyMultiple", assetIDs=("string", [original]), state="Published"), "CopyMultipleResult")
    assert retrieve(text(copies[0], "NewAssetID")) == b"original"
    copies = items(call("CopyMultipleWithStates", assetIDs=("string", [original]), folderPaths=("string", ["/f"]),
                        states=("AssetStatus", ["Staged"]), isPrivateAsset=("int", [1])), "CopyMultipleResult")
    copy = info(text(copies[0], "NewAssetID"))
    assert (text(copy, "AssetStatus"), text(copy, "FolderPath")) == ("Staged", "/f")
    # The remote endpoint AssetManagement.asmx copies nothing.
    with open(os.path.join(os.environ["SITE_DIR"], "AssetManagement.asmx"), "w") as f:
        f.write('<%@ WebService Language="C#" Class="AssetManagement.AssetManagementService" %>')
    assert items(call("CopyMultipleWithStates", page="AssetManagement.asmx", assetIDs=("string", [original]), folderPaths=("string", ["/f"]),
                      states=("AssetStatus", ["Staged"]), isPrivateAsset=("int", [1])), "CopyMultipleResult") == []


def test_delete():
    asset_id = new_asset()
    assert call("Delete", assetID=asset_id).text == "true"
    assert retrieve(asset_id) is None


def test_check_out_and_undo():
    asset_id = new_asset()
    assert call("CheckOut", assetID=asset_id).text == "true"
    assert text(info(asset_id), "AssetStatus") == "CheckedOut"
    assert call("UndoCheckOut", assetID=asset_id).text == "true"
    assert text(info(asset_id), "AssetStatus") == "CheckedIn"


def test_states():
    asset_id = new_asset()
    assert call("SetState", assetID=asset_id, state="Published", isPrivate=True).text == "true"
    assert (text(info(asset_id), "AssetStatus"), text(info(asset_id), "IsPrivate")) == ("Published", "true")
    assert call("SetMoveState", assetID=asset_id, state="Staged", isPrivate=False, originalFolderPath="/moved").text == "true"
    assert text(info(asset_id), "FolderPath") == "/moved"
    result = call("SetMultipleState", assetIDArray=("string", [asset_id, "missing"]), state="Pending")
    assert [text(r, "Success") for r in items(result, "SetMultipleStateResult")] == ["true", "false"]


def test_search_matches_name_and_metadata():
    word = uuid.uuid4().hex
    asset_id = new_asset(meta={"Keywords": "about " + word})
    found = items(call("Search", searchRequestData={"AssetType": "*", "SearchText": word}), "SearchData")
    assert [text(s, "AssetID") for s in found] == [asset_id]


def test_metadata_supported():
    asset_id = new_asset(meta={"Author": "ann"})
    groups = call("GetMetaDataSupported", assetType="txt", metaType="Document")
    assert "Author" in [e.text for g in items(groups, "MetaDataGroup") for e in g.iter() if e.tag.endswith("string")]


def test_history_search_purge_restore():
    asset_id = new_asset(b"v1")
    call("Update", assetMetaData={"AssetID": asset_id, "FileName": upload(b"v2")}, state="CheckedIn")
    call("Update", assetMetaData={"AssetID": asset_id, "FileName": upload(b"v3")}, state="CheckedIn")
    assert call("RestoreHistory", assetID=asset_id, version="1").text == "true"
    assert retrieve(asset_id) == b"v1"
    assert items(call("SearchHistoryData", searchText="", assetID=asset_id), "string")
    assert call("PurgeHistory", assetID=asset_id, purgeType="All", param="").text == "true"
    assert items(call("GetHistory", assetID=asset_id, historyType="All"), "HistoryData") == []


def test_label_and_new_handle():
    asset_id = new_asset()
    assert text(call("Label", assetID=asset_id, inLabel="final"), "Label") == "final"
    labeled = items(call("GetHistory", assetID=asset_id, historyType="Labeled"), "HistoryData")
    call("SetNewAssetHandle", assetID=asset_id, newHandle="renamed.txt")
    assert retrieve(asset_id) == b"hello asset"
    assert text(info(asset_id), "Handle") == "renamed.txt"


def test_file_information():
    result = call("GetFileInformation", fileName="assets.xml")
    assert text(result, "Exists") == "true" and int(text(result, "Size")) > 0


def test_user_interfaces():
    asset_id = new_asset(name="ui.txt")
    assert "ui.txt" in call("GetEditUI", assetID=asset_id, uiType="HTML").text
    assert call("GetAddUI", uiType="HTML", assetType="txt").text
    assert "ui.txt" in call("GetViewUI", assetID=asset_id, instanceType="CHECKED_OUT", param="", uiType="HTML").text
    views = items(call("GetMultipleViewUI", assetIDArray=("string", [asset_id]), instanceType="CHECKED_OUT",
                       param=("string", [""]), uiType="URL"), "string")
    assert asset_id in views[0].text


def config():
    return {text(c, "ConfigType"): text(c, "ConfigData") for c in items(call("GetConfigData"), "AssetManagementConfig")}


def test_config_saved_and_kept_over_restart():
    assert call("SetConfigData", assetConfigArray=("AssetManagementConfig", [
        {"ConfigType": "UserDomain", "ConfigData": "corp", "ConfigReadOnly": False}])).text == "true"
    assert config()["UserDomain"] == "corp"
    assert call("GetUserDomain").text == "corp"
    # The saved Web.config starts the site again, whole: settings, handlers and database.
    subprocess.run(["bash", ".ci/site", "stop"], check=True)
    subprocess.run(["bash", ".ci/site"], check=True)
    forced = items(call("GetForceReadConfigData", forceReadConfig=True), "AssetManagementConfig")
    assert {text(c, "ConfigType"): text(c, "ConfigData") for c in forced}["UserDomain"] == "corp"
    test_service_page_lists_web_methods()
    test_server_ids_hold_this_server()
    from test_pages import poll
    assert poll("get_content_ids") == (200, b"<EktResponse></EktResponse>")


def test_metadata_types_and_folder_metadata():
    meta = {"MetadataTypeID": 5, "Language": 1033, "MetadataText": "t", "MetaName": "Region", "DataType": "VT_BSTR",
            "Database": "cms", "EktronMetaData": True}
    assert call("AddMetadataType", metaServerData=meta).text == "true"
    assert call("UpdateMetadataType", metaServerData=dict(meta, MetaName="Area", OldMetaName="Region", MetaID=5, FolderPath="/")).text == "true"
    assert call("RemoveMetadataType", metaServerData=dict(meta, MetaName="Area", MetaID=5, FolderId=0,
                                                          MetaNames=("string", ["Area"]))).text == "true"
    assert call("UpdateMetaDataForFolder", folMetaData={"ActualFolderId": 1, "FolderId": 1, "LanguageId": 1033,
                                                        "AddedMetaIds": "5"}).text == "true"


def test_schedule_refresh():
    call("RefreshSchedule", scheduleType="daily")
    assert "daily" in open("/var/tmp/assetmanagement/assets.xml").read()
