"""The rules the web methods rest on: Utilities' validators turn bad input into faults."""
import uuid

from site_helpers import call, items
from test_service import info, new_asset


def fault(method, **params):
    try:
        call(method, **params)
    except RuntimeError as error:
        return str(error)
    raise AssertionError("%s took bad input" % method)


def test_asset_data_needs_id_and_name():
    asset_id = str(uuid.uuid4())
    assert "Asset Name cannot be null" in fault("Create", assetMetaData={"AssetID": asset_id, "AssetName": ""}, state="CheckedIn")
    assert "Asset Identification cannot be null" in fault("Retrieve", assetID="", instanceType="CHECKED_OUT", param="", destFileName="/tmp/x")
    assert items(info(asset_id), "AssetID") == []


def test_state_must_be_settable():
    asset_id = new_asset()
    assert "Asset status can only be set" in fault("SetState", assetID=asset_id, state="OutOfDateCheckedOut", isPrivate=False)


def test_search_and_label_need_their_text():
    assert "AssetType cannot be null" in fault("Search", searchRequestData={"AssetType": "", "SearchText": "x"})
    assert "Label cannot be null" in fault("Label", assetID=new_asset(), inLabel="")
