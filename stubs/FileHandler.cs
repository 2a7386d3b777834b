// Stand-in for .ASM.FileHandler: the load-balanced file request between asset servers.
// The peer server is named by the appSetting "LoadBalancePeer" (a base URL of the peer site).
using System;
using System.Configuration;
using System.Net;
using System.Web;

namespace Ektron.ASM.FileHandler
{
    public static class LoadBalanceRequestFile
    {
        private const string FlagName = "LoadBalanced";

        public static bool isLoadBalanceFileRequest(HttpContext context)
        {
            return context.Request.QueryString[FlagName] == "1";
        }

        public static byte[] GetFileFromNetwork(HttpContext context)
        {
            string peer = ConfigurationManager.AppSettings["LoadBalancePeer"];
            if (string.IsNullOrEmpty(peer))
            {
                return null;
            }
            string url = peer.TrimEnd('/') + context.Request.AppRelativeCurrentExecutionFilePath.TrimStart('~')
                + "?" + context.Request.QueryString + "&" + FlagName + "=1";
            byte[] data;
            using (WebClient client = new WebClient())
            {
                try
                {
                    data = client.DownloadData(url);
                }
                catch (WebException)
                {
                    return null;
                }
                context.Response.Clear();
                context.Response.ContentType = client.ResponseHeaders[HttpResponseHeader.ContentType];
            }
            context.Response.BinaryWrite(data);
            return data;
        }
    }
}
