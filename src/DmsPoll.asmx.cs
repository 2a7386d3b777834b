/*
 * Answers polling requests about a user's pending content-id queues, which are held in MemoryCache
 * under keys built from a user id and a unique login id. The pair comes from the "ecm" cookie or
 * from the userid and uniqueid query parameters. Either way it must pass IsValidLoginToken, a
 * stored-procedure check that DownloadFile's AuthenticateUser also calls, before any action runs.
 * The "action" query parameter then chooses whether to clear the queues, return their ids as XML,
 * or report the upload state.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.Services;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Runtime.Caching;
using Ektron.Cms.CookieEncryption;
using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace AssetManagement
{
    using Cms = Ektron.Cms;
    using AMDoc = Ektron.ASM.Documents;

    [WebService(Namespace = "http://assetservices.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]   
    public class DmsPoll : System.Web.IHttpHandler, IRequiresSessionState
    {
        private const string cookieName = "ecm";
        
        public void ProcessRequest(HttpContext context)
        {
            string userIdParam = context.Request.QueryString["userid"];
            string UniqueParam = context.Request.QueryString["uniqueid"];
            bool isValidUserToken = false;
            // The early token check needs both query values; if either is missing, only a cookie
            // can let the request through.
            if (userIdParam != null && UniqueParam != null)
            {
                isValidUserToken = IsValidLoginToken(userIdParam, UniqueParam);
            }
            context.Response.ContentType = "text/xml";
            context.Response.ContentEncoding = Encoding.UTF8;

            // When a cookie is present it wins, even if the query parameters are also valid.
            if ((HttpContext.Current.Request.Cookies.Get(cookieName) != null) || (isValidUserToken))
            {
                HttpCookie decodedCookie = HttpContext.Current.Request.Cookies.Get(cookieName);
                long userId;
                int uniqueid;
                if (decodedCookie != null)
                {
                    // A cookie with no readable user_id is treated as encrypted and decoded before
                    // parsing.
                    if (decodedCookie["user_id"] == null)
                    {
                        decodedCookie = SecureCookie.Decode(decodedCookie);
                    }
                    // Non-numeric values throw a FormatException here rather than an
                    // UnauthorizedAccessException.
                    userId = long.Parse(decodedCookie["user_id"]);
                    uniqueid = int.Parse(decodedCookie["unique_id"]);
                }
                else
                {
                    userId = long.Parse(userIdParam);
                    uniqueid = int.Parse(UniqueParam);
                }
                // This second check is what verifies cookie-supplied values; on the query path it
                // repeats the earlier check.
                if (!IsValidLoginToken(userId.ToString(), uniqueid.ToString()))
                {
                    throw new UnauthorizedAccessException("CMS User should be logged in to perform this operation");
                }

                //clear queue cache
                string uploadqueue = userId.ToString() + "_" + uniqueid.ToString() + "#CD#;";
                // For user 42 with unique id 7, the keys are "42_7#CD#;" for uploads and
                // "42_7#CU#;" for updates, and the mapping key is "42_7_MapMeta".
                string updatequeue = userId.ToString() + "_" + uniqueid.ToString() + "#CU#;";

                //clear mapping cache
                string uploadMappingKey = string.Format("{0}_{1}_MapMeta", userId, uniqueid);

                switch (context.Request.QueryString["action"])
                {
                    case "clear_ids":
                        // The mapping entry is removed only when the upload queue also exists.
                        if (System.Runtime.Caching.MemoryCache.Default.Contains(uploadqueue, null))
                        {
                            System.Runtime.Caching.MemoryCache.Default.Remove(uploadqueue);
                            //remove mapping cache
                            if (System.Runtime.Caching.MemoryCache.Default.Contains(uploadMappingKey, null))
                            {
                                System.Runtime.Caching.MemoryCache.Default.Remove(uploadMappingKey);
                            }
                        }

                        if (System.Runtime.Caching.MemoryCache.Default.Contains(updatequeue, null))
                        {
                            System.Runtime.Caching.MemoryCache.Default.Remove(updatequeue);
                        }
                        return;

                    case "get_content_ids":
                        //get update ids
                        string queue = "";
                        if (System.Runtime.Caching.MemoryCache.Default[updatequeue] != null)
                        {
                            queue = (String)System.Runtime.Caching.MemoryCache.Default[updatequeue];
                            // The comma joins the update ids to the upload ids. Update "1,2" plus
                            // upload "3" gives "<EktResponse>1,2,3</EktResponse>". With only an
                            // update queue the list ends in a comma, and with neither queue the
                            // element is empty.
                            queue += ",";
                        }
                        //get upload ids
                        if (System.Runtime.Caching.MemoryCache.Default[uploadqueue] != null)
                        {
                            queue += (String)System.Runtime.Caching.MemoryCache.Default[uploadqueue];
                        }
                        queue = "<EktResponse>" + queue + "</EktResponse>";
                        context.Response.Write(queue);
                        return;

                    case "is_uploading":
                        // This reads the ASP.NET application Cache, a different store from
                        // MemoryCache.Default, using the update-queue key. If the entry is absent,
                        // nothing is written.
                        if (context.ApplicationInstance.Context.Cache[userId.ToString() + "_" + uniqueid.ToString() + "#CU#;"] != null)
                        {
                            context.Response.Write(context.ApplicationInstance.Context.Cache[userId.ToString() + "_" + uniqueid.ToString() + "#CU#;"].ToString());
                        }
                        return;

                    default:
                        // A missing or unknown action also lands here.
                        context.Response.Write("Not supported");
                        return;
                }

            }
            else
            {
                // Reached when there is no cookie and the query parameters were missing or failed
                // the token check.
                throw new UnauthorizedAccessException("CMS User should be logged in to perform this operation");
            }
        }

        /// <summary>
        /// Returns true when get_authenticateinfo yields at least one row for the user id and
        /// token. The parsing happens outside the try block, so non-numeric input throws, while a
        /// database error returns false.
        /// </summary>
        internal static bool IsValidLoginToken(string userId, string uniqueId)
        {
            DatabaseProviderFactory factory = new DatabaseProviderFactory();
            Database dataBase = factory.CreateDefault();
            DbCommand command = dataBase.GetStoredProcCommand("get_authenticateinfo");
            dataBase.AddInParameter(command, "inUserId", DbType.Int64, long.Parse(userId));
            dataBase.AddInParameter(command, "inLoginToken", DbType.Int32, int.Parse(uniqueId));

            try
            {
                using (IDataReader reader = dataBase.ExecuteReader(command))
                {
                    if (reader.Read())
                    {
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        reader.Close();
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET use a new handler instance for each request.
                return false;
            }
        }
    }
}
