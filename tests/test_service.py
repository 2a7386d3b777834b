"""One test a job of AssetManagementService, through the running site."""
from site_helpers import call, get, items, text


def test_service_page_lists_web_methods():
    status, body = get("AssetManagementService.asmx")
    assert status == 200 and b"op=Create" in body and b"op=GetAllServerIDs" in body


def test_server_ids_hold_this_server():
    ids = [e.text for e in items(call("GetAllServerIDs"), "string")]
    assert len(ids) >= 1
