"""Helpers for the tests: calls to the site that tests/run serves on 127.0.0.1:$SITE_PORT."""
import os
import urllib.error
import urllib.request
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape

BASE = "http://127.0.0.1:%s/" % os.environ.get("SITE_PORT", "8091")
NS = "urn:ektron.assetconfig"


def get(path, cookie=None):
    """Returns (status, body) of a GET of path."""
    request = urllib.request.Request(BASE + path, headers={"Cookie": cookie} if cookie else {})
    try:
        with urllib.request.urlopen(request, timeout=120) as response:
            return response.status, response.read()
    except urllib.error.HTTPError as error:
        return error.code, error.read()


def _xml(value):
    if isinstance(value, dict):
        return "".join("<%s>%s</%s>" % (k, _xml(v), k) for k, v in value.items())
    if isinstance(value, tuple):  # (item element name, [items])
        return "".join("<%s>%s</%s>" % (value[0], _xml(v), value[0]) for v in value[1])
    if isinstance(value, bool):
        return "true" if value else "false"
    return escape(str(value))


def call(method, page="AssetManagementService.asmx", **params):
    """Calls a web method of AssetManagementService by SOAP at page; returns its result element,
    or raises RuntimeError with the fault's text."""
    body = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
            '<soap:Body><%s xmlns="%s">%s</%s></soap:Body></soap:Envelope>' % (method, NS, _xml(params), method))
    request = urllib.request.Request(BASE + page, body.encode(), {
        "Content-Type": "text/xml; charset=utf-8", "SOAPAction": '"%s/%s"' % (NS, method)})
    try:
        with urllib.request.urlopen(request, timeout=120) as response:
            root = ET.fromstring(response.read())
    except urllib.error.HTTPError as error:
        raise RuntimeError(error.read().decode(errors="replace"))
    return root.find(".//{%s}%sResult" % (NS, method))


def text(element, name):
    return element.findtext("{%s}%s" % (NS, name))


def items(element, name):
    return [] if element is None else element.findall("{%s}%s" % (NS, name))
