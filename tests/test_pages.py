"""DmsPoll.asmx and DownloadFile.aspx through the running site."""
import subprocess

from site_helpers import get
from test_service import new_asset

USER, TOKEN = 7, 1234


def sql(statement):
    subprocess.run(["psql", "-h", "127.0.0.1", "-U", "postgres", "-d", "assetmanagement", "-qc", statement], check=True)


sql("insert into users values (%d, 'ann', %d) on conflict (user_id) do update set login_token = %d" % (USER, TOKEN, TOKEN))


def poll(action, user=USER, token=TOKEN):
    return get("DmsPoll.asmx?userid=%s&uniqueid=%s&action=%s" % (user, token, action))


def test_dmspoll_actions_for_valid_token():
    assert poll("get_content_ids") == (200, b"<EktResponse></EktResponse>")
    assert poll("clear_ids") == (200, b"")
    assert poll("is_uploading") == (200, b"")
    assert poll("other") == (200, b"Not supported")


def test_dmspoll_cookie_credentials():
    assert get("DmsPoll.asmx?action=get_content_ids", cookie="ecm=user_id=%d&unique_id=%d" % (USER, TOKEN))[0] == 200


def test_dmspoll_refuses_wrong_or_missing_token():
    for status, body in (poll("get_content_ids", token=999), get("DmsPoll.asmx?action=get_content_ids"),
                         get("DmsPoll.asmx?action=x", cookie="ecm=user_id=%d&unique_id=1" % USER)):
        assert status == 500 and b"UnauthorizedAccessException" in body


def test_download_streams_asset_to_logged_in_user():
    asset_id = new_asset(b"download me")
    status, body = get("DownloadFile.aspx?ID=%s&user_id=7&site_id=1&unique_id=%d" % (asset_id, TOKEN))
    assert (status, body) == (200, b"download me")
    assert get("DownloadFile.aspx?ID=%s" % asset_id, cookie="ecm=user_id=7&site_id=1&unique_id=5") == (200, b"download me")


def test_download_refuses_anonymous_user():
    asset_id = new_asset()
    for path, cookie in (("DownloadFile.aspx?ID=%s&user_id=0&site_id=1" % asset_id, None),
                         ("DownloadFile.aspx?ID=%s" % asset_id, None),
                         ("DownloadFile.aspx?ID=%s&user_id=7&site_id=1" % asset_id, None),
                         ("DownloadFile.aspx?ID=%s&user_id=7&site_id=1&unique_id=999" % asset_id, None),
                         ("DownloadFile.aspx?ID=%s" % asset_id, "ecm=user_id=0&site_id=1&unique_id=5"),
                         ("DownloadFile.aspx?ID=%s" % asset_id, "ecm=user_id=7&site_id=1&unique_id=0")):
        status, body = get(path, cookie)
        assert status == 403 and b"You do not have access" in body


def test_download_of_missing_asset_fails():
    status, body = get("DownloadFile.aspx?ID=no-such-asset&user_id=7&site_id=1&unique_id=%d" % TOKEN)
    assert status == 403 and b"Error" in body
