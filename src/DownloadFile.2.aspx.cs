using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Text;
using System.Configuration.Internal;
using System.IO;
using System.IO.Compression;
using System.Xml.XPath;
using Ektron.Cms.CookieEncryption;

namespace AssetManagement
{
    using Ektron.ASM.AssetConfig;
    using Ektron.Cms;
    using Ektron.WindowsServices.Common;
    using Ektron.ASM.Documents;
    using Ektron.ASM.FileHandler;
    using Settings = AssetManagement.Properties.Resource;

    public class DownloadFile : System.Web.UI.Page
    {
        private const string cookieName = "ecm";
        private string _version = "";
        private string _mimeType = "";
        #region Global Private Variables


        /// <summary>
        /// The id of the asset to get the contnet
        /// </summary>
        private string assetID;

        /// <summary>
        /// The transformation id of the asset
        /// </summary>
        private string transID;        

        /// <summary>
        /// The id of the user to autenticate
        /// </summary>
        private string userID;

        /// <summary>
        /// The id of the site to authenticate the user
        /// </summary>
        private string siteID;

        /// <summary>
        /// The asset object
        /// </summary>
        private AssetData asset;

        /// <summary>
        /// To display the history
        /// </summary>
        private bool isHistory;

        /// <summary>
        /// Lenght of content chunk from server
        /// </summary>
        private int length;

        /// <summary>
        /// The total length of the file
        /// </summary>
        private long fileSize;


        #endregion

        #region EventHandlers

        /// <summary>
        /// This is elevent to onload event of the page .
        /// </summary>
        /// <param name="sender">Sender that causes the event.</param>
        /// <param name="e">Information for the event</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            //First Check whether request is comming from LoadBalance Feature, If yes skip validation
            if (LoadBalanceRequestFile.isLoadBalanceFileRequest(HttpContext.Current) == false)
            {
                //Fetch the user id
                this.userID = HttpUtility.HtmlEncode(Request.QueryString["user_id"]);
                this.siteID = HttpUtility.HtmlEncode(Request.QueryString["site_id"]);

                this._mimeType = HttpUtility.HtmlEncode(Request.QueryString["mimeType"]);
                //Authenticate the user
                this.AuthenticateUser();
            }
            Utilities.ReadConfiguration(ServiceConfiguration.GetHostName());
            //Fetch the Asset id
            this.assetID = HttpUtility.HtmlEncode(Request.QueryString["ID"]);

            if (this.assetID.IndexOf('&') > 0)
            {
                this.assetID = this.assetID.Remove(this.assetID.IndexOf('&'));
            }

            //Fetch the Transformation id
            this.transID = HttpUtility.HtmlEncode(Request.QueryString["TID"]);

            // If the transformation id is not blank and is different from the id of the asset, delete the same from the storage,
            // only where it lies inside the storage location.
            if ((this.transID != null) && (this.transID != "") && (this.transID.IndexOf(this.assetID) < 0))
            {
                string transPath = Path.GetFullPath(Path.Combine(DocumentManagerData.Instance.StorageLocation, this.transID));
                if (transPath.StartsWith(Path.GetFullPath(DocumentManagerData.Instance.StorageLocation)))
                {
                    Ektron.Storage.StorageClient.Context.File.Delete(transPath);
                }
            }

            if (!(this.Page.IsPostBack))
            {
                if (this.assetID != "")
                {
                    if (Request.QueryString["history"] != null)	//history version
                    {
                        this.isHistory = true;
                        //Fetch the version id
                        this._version = HttpUtility.HtmlEncode(Request.QueryString["version"]);

                        if (this._version == "")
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

        #endregion

        #region Web Form Designer generated code

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region Error Handler

        /// <summary>
        /// Error Hanlder for the generic error handling in the application.
        /// </summary>
        /// <param name="sender">Sender that causes the event.</param>
        /// <param name="e">Information for the event</param>
        public void Page_Error(object sender, EventArgs e)
        {
            Exception exc = Server.GetLastError().GetBaseException();
            StringBuilder strBuilder = new StringBuilder("<br><b>Error: </b>" + HttpUtility.HtmlEncode(exc.Message) + "<br>" + HttpUtility.HtmlEncode(Request.Url.ToString()));
            Response.Write(strBuilder.ToString());
            Response.StatusCode = 403;
            Server.ClearError();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Write an asset file to output stream.
        /// </summary>
        private void WriteAsset()
        {
            byte[] returnFile = null;
            asset = new AssetData();
            asset.AssetDataFromAssetID(this.assetID);
            string location = "";

            //if its an history call
            if (this.isHistory == true)
            {
                //return history version
                AssetRevision version = new AssetRevision();
                version.AssetRevisionForHandle(_version);
                location = DocumentManagerData.Instance.StorageLocation + asset.Storage + ConfigManager.pathChar + version.Handle;
            }
            else
            {
                location = DocumentManagerData.Instance.StorageLocation + asset.Storage + ConfigManager.pathChar + asset.Name;
            }

            if (!string.IsNullOrEmpty(location))
            {

                if (Ektron.Storage.StorageClient.Context.File.Exists(location) == false)
                {
                    //File not exists in Load Balance Mode,Request file from other node
                    if (DocumentManagerData.Instance.LoadBalanced == 1 && LoadBalanceRequestFile.isLoadBalanceFileRequest(HttpContext.Current) == false)
                    {
                        returnFile = LoadBalanceRequestFile.GetFileFromNetwork(HttpContext.Current);
                        if (returnFile == null)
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
                    using (System.IO.Stream file = Ektron.Storage.StorageClient.Context.File.DownloadStream(location))
                    {
                        fileSize = file.Length;
                        InitializeWriteResponse();
                        WriteFileData(file);
                        
                    }
                }
            }
        }

        /// <summary>
        /// Write file data to output stream.
        /// </summary>
        private void WriteFileData(System.IO.Stream sourceFile)
        {
            byte[] file = null;

            //1 MB Buffer size for chunking
            int bufferSize = 1048576;

            if (sourceFile == null || sourceFile.Length == 0)
            {
                file = new byte[1];
                file[0] = 0x20; //write a blank space
                Response.BinaryWrite(file);
                return;
            }
            else
            {
                file = new byte[bufferSize];
            }

            while (fileSize > 0)
            {
                length = sourceFile.Read(file, 0, bufferSize);
                if (length <= 0)
                {
                    break;
                }
                Response.OutputStream.Write(file, 0, length);
                Response.Flush();
                //Update the File Size
                fileSize -= length;
            }

            try
            {
                Response.End();
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Initalize the Http Respnonse Header intially
        /// </summary>
        private void InitializeWriteResponse()
        {

            Response.Clear();

            if (_mimeType == "" || _mimeType == null)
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
        /// Authenticate the user to ensure whether he has rights to view the document
        /// </summary>
        private void AuthenticateUser()
        {
            string requestedAssetId;
            long suspect_user_id;
            string suspectSiteId;
            int suspect_unique_id;
            int idDelimiterLocation = Request.QueryString["ID"].IndexOf("&");

            if (idDelimiterLocation <= 0)
            {
                idDelimiterLocation = Request.QueryString["ID"].Length;
            }
            requestedAssetId = (Request.QueryString["ID"].ToLower()).Substring(0, idDelimiterLocation);

            
            if ((System.Web.HttpContext.Current.Request.Cookies.Get(cookieName)) != null)
            {
                HttpCookie decodedCookie = HttpContext.Current.Request.Cookies.Get(cookieName);
                if (decodedCookie["user_id"] == null)
                {
                    decodedCookie = SecureCookie.Decode(decodedCookie);
                }

                suspect_user_id = long.Parse(decodedCookie["user_id"]);
                if (suspect_user_id == 0)
                {
                    throw new UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
                }
                suspectSiteId = decodedCookie["site_id"];

                if (suspectSiteId == "")
                {
                    throw new UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
                }
                suspect_unique_id = int.Parse(decodedCookie["unique_id"]);

                if (suspect_unique_id == 0)
                {
                    throw new UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(this.userID) || (this.userID == "0") || string.IsNullOrEmpty(this.siteID)
                    || string.IsNullOrEmpty(Request.QueryString["unique_id"])
                    || !DmsPoll.IsValidLoginToken(this.userID, Request.QueryString["unique_id"]))
                {
                    throw new UnauthorizedAccessException("You do not have access to the requested resource only logged in users can access private resources");
                }
            }
        }

        #endregion
    }        
}
