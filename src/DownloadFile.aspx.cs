using System;
using System.Web;
using System.Web.UI;
using System.IO;
using Ektron.Cms.CookieEncryption;
using Ektron.ASM.AssetConfig;
using Ektron.ASM.Documents.Util;
using Ektron.Storage;
using Ektron.ASM.FileHandler;
using Ektron.ASM;

namespace AssetManagement
{
    /// <summary>
    /// This class is used to read the file from the storage location
    /// and transfer it to the client.This is a supporting class that functions
    /// if Document Managemen is turned off
    /// </summary>
    public partial class DownloadFile : System.Web.UI.Page
    {
        private string assetID;
        private string transID;
        private string version = "";
        private string mimeType = "";
        private string userID;
        private string siteID;
        private AssetData asset;
        private bool isHistory;
        private const string cookieName = "ecm";
        private int length;
        private long fileSize;
        /// <summary>
        /// Page Load event handler for the DownloadFile Page
        /// </summary>
        /// <param name="sender">EventHandler that triggers the Page Load</param>
        /// <param name="e">Event Argument</param>
        private void Page_Load(object sender, EventArgs e)
        {
            // to authenticate the user in case of a normal file request and not a 
            // load balanced file forward request
            if (!LoadBalanceRequestFile.isLoadBalanceFileRequest(System.Web.HttpContext.Current))
            {

                userID = HttpUtility.HtmlEncode(Request.QueryString["user_id"]);
                siteID = HttpUtility.HtmlEncode(Request.QueryString["site_id"]);
                mimeType = HttpUtility.HtmlEncode(Request.QueryString["mimeType"]);
                AuthenticateUser();
            }
            Utilities.ReadConfiguration(Ektron.WindowsServices.Common.ServiceConfiguration.GetHostName());
            assetID = HttpUtility.HtmlEncode(Request.QueryString["ID"]);
            if (assetID.IndexOf('&') > 0)
            {
                assetID = assetID.Remove(assetID.IndexOf('&'));
            }
            transID = HttpUtility.HtmlEncode(Request.QueryString["TID"]);
            if (transID != null && transID != "" && transID.IndexOf(assetID) < 0)
            {
                // The transformation file is deleted only where it lies inside the storage location.
                string transPath = Path.GetFullPath(Path.Combine(DocumentManagerData.Instance.StorageLocation, transID));
                if (transPath.StartsWith(Path.GetFullPath(DocumentManagerData.Instance.StorageLocation)))
                {
                    Ektron.Storage.StorageClient.Context.File.Delete(transPath);
                }
            }
            if (!Page.IsPostBack)
            {
                if (assetID != "")
                {
                    if (Request.QueryString["history"] != null)
                    {
                        isHistory = true;
                        version = HttpUtility.HtmlEncode(Request.QueryString["version"]);
                        if (version == "")
                        {
                            throw new ArgumentNullException();
                        }
                    }
                    WriteAsset();
                }
                else
                {
                    throw new ArgumentNullException();
                }
            }
        }
        /// <summary>
        /// This method is called whenever 
        /// a error occurs during the page load
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event Argument</param>
        public void Page_Error(object sender, EventArgs e)
        {
            Exception error = Server.GetLastError().GetBaseException();
            string formatError = "<br><b>Error: </b>" + HttpUtility.HtmlEncode(error.Message)
                + "<br>" + HttpUtility.HtmlEncode(Request.Url.ToString());
            Response.Write(formatError);
            Response.StatusCode = 403;
            Server.ClearError();
        }
        #region overriden methods
        /// <summary>
        /// This event handler is used to add event handler
        /// for the page load event
        /// </summary>
        /// <param name="e">Event Argument</param>
        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary/>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
            this.Error += new System.EventHandler(this.Page_Error);
        }
        #endregion
        #region private methods
        /// <summary>
        /// This method reads the file from the asset Data 
        /// and places it in the HttpResponce by reading in
        /// chucks
        /// </summary>
        private void WriteAsset()
        {
            asset = new AssetData();
            asset.AssetDataFromAssetID(assetID);
            string filePath = "";
            if (isHistory)
            {
                AssetRevision assetRevision = new AssetRevision();
                assetRevision.AssetRevisionForHandle(version);
                filePath = DocumentManagerData.Instance.StorageLocation + asset.Storage + ConfigManager.pathChar + assetRevision.Handle;
            }
            else
            {
                filePath = DocumentManagerData.Instance.StorageLocation + asset.Storage + ConfigManager.pathChar + asset.Name;
            }
            if (!string.IsNullOrEmpty(filePath))
            {
                if (!StorageClient.Context.File.Exists(filePath))
                {
                    if (DocumentManagerData.Instance.LoadBalanced == 1 && !LoadBalanceRequestFile.isLoadBalanceFileRequest(System.Web.HttpContext.Current))
                    {
                        if (LoadBalanceRequestFile.GetFileFromNetwork(System.Web.HttpContext.Current) == null)
                        {
                            throw new FileNotFoundException();
                        }
                    }
                    else
                    {
                        throw new FileNotFoundException();
                    }
                }
                else
                {
                    try
                    {
                        using (Stream fileInStream = StorageClient.Context.File.DownloadStream(filePath))
                        {
                            fileSize = fileInStream.Length;

                            InitializeWriteResponse();
                            WriteFileData(fileInStream);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// This method reads the file in chunks
        /// and writes it into the Http response input stream
        /// </summary>
        private void WriteFileData(Stream sourceFile)
        {
            byte[] buffer = null;
            int bufferSize = 1024 * 1024;
            if (sourceFile == null || sourceFile.Length == 0)
            {
                buffer = new byte[1];
                buffer[0] = 32;
                Response.BinaryWrite(buffer);
            }
            else
            {
                buffer = new byte[bufferSize];
                while (fileSize > 0)
                {
                    length = sourceFile.Read(buffer, 0, bufferSize);
                    if (length <= 0)
                    {
                        break;
                    }
                    Response.OutputStream.Write(buffer, 0, length);
                    Response.Flush();
                    fileSize -= length;
                }
            }
            try
            {
                Response.End();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// This method initializes the [response]
        /// </summary>
        private void InitializeWriteResponse()
        {
            //clean all buffers
            Response.Clear();
            // to write it to a file in the folder in inline disposition 
            if (mimeType == "" || mimeType == null)
            {
                Response.ContentType = asset.MimeType;
                Response.AddHeader("Content-Disposition", "inline;filename=\"" + HttpUtility.UrlPathEncode(asset.Handle) + "\"");
            }
            else
            {
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment; filename=\"" + HttpUtility.UrlPathEncode(asset.Handle) + "\"");
            }
            Response.AddHeader("Accept-Header", fileSize.ToString());

        }
        /// <summary>
        /// This method extracts the userID and the siteID from the cookie,
        /// or checks the query's user against its login token in the database
        /// </summary>
        private void AuthenticateUser()
        {
            int indexVersion = Request.QueryString["ID"].IndexOf("&");

            if (indexVersion <= 0)
                indexVersion = Request.QueryString["ID"].Length;

            string assetId = Request.QueryString["ID"].ToLower().Substring(0, indexVersion);

            if (HttpContext.Current.Request.Cookies.Get(cookieName) != null)
            {
                HttpCookie httpCookie = HttpContext.Current.Request.Cookies.Get(cookieName);
                if (httpCookie["user_id"] == null)
                {
                    httpCookie = SecureCookie.Decode(httpCookie);
                }
                // Check which Content Manager has access to the file
                if (long.Parse(httpCookie["user_id"]) == 0)
                {
                    throw new System.UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
                }
                if (httpCookie["site_id"] == "")
                {
                    throw new System.UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
                }
                if (int.Parse(httpCookie["unique_id"]) == 0)
                {
                    throw new System.UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
                }
            }
            else if (string.IsNullOrEmpty(userID) || userID == "0" || string.IsNullOrEmpty(siteID)
                || string.IsNullOrEmpty(Request.QueryString["unique_id"])
                || !DmsPoll.IsValidLoginToken(userID, Request.QueryString["unique_id"]))
            {
                throw new System.UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
            }
        }
        #endregion

    }
}
