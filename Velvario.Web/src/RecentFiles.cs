/*
 * Keeps a most-recent-first list of opened files, matched by Url, and converts it to and from JSON
 * text for a client-side cookie. Add moves a known Url to the front or inserts a new one at the
 * front. When inserting new, it drops the last entry if the list holds exactly nine. Reading from
 * a cookie replaces the whole list, and input that fails to parse gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Velvario.Web
{
    public class RecentFiles
    {
        private const int MaximumCapacity = 9;
        public List<RecentFileInfo> List;

        public RecentFiles()
        {
            List = new List<RecentFileInfo>(MaximumCapacity);
        }

        public void Add(RecentFileInfo fileInfo)
        {
            // string.Equals is ordinal and case-sensitive, and an entry whose Url is null throws
            // here. Example: with A,B,C, adding B again removes B from index 1 and puts the new B
            // object first, giving B,A,C.
            int idx = List.FindIndex(item => item.Url.Equals(fileInfo.Url));
            if (idx >= 0)
            {
                List.RemoveAt(idx);
                List.Insert(0, fileInfo);
            }
            else
            {
                if (List.Count == MaximumCapacity)
                    List.RemoveAt(MaximumCapacity - 1);
                List.Insert(0, fileInfo);
            }
        }

        public void InitializeFromClientSideCookie(string cookie)
        {
            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // Malformed or null cookie text makes Deserialize throw, which falls through to
                // the catch.
                List = serializer.Deserialize<List<RecentFileInfo>>(cookie);
            }
            catch
            { 
                List = new List<RecentFileInfo>(MaximumCapacity);
            }
        }

        public override string ToString()
        {
            // Any serialization error is swallowed, and the empty string is returned.
            string ret = "";

            try
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                ret = serializer.Serialize(List);
            }
            catch
            {
            }
            
            return ret;
        }

        public class RecentFileInfo
        {
            public string Cloud;
            public string FileName;
            public string Url;
            public string ImageUrl;

            public RecentFileInfo()
            {
                Cloud = "";
                FileName = "";
                Url = "";
                ImageUrl = "";
            }

            public RecentFileInfo(string cloudConsumerName, string name, string url)
            {
                Cloud = cloudConsumerName;
                FileName = name;
                Url = url;
                // "OneDrive(business)" shares OneDrive.png. Any other name is used directly as the
                // image file name.
                switch (cloudConsumerName)
                {
                    case "OneDrive(business)":
                        ImageUrl = "Images/ribbon/File/OneDrive.png";
                        break;
                    default:
                        ImageUrl = "Images/ribbon/File/" + cloudConsumerName + ".png";
                        break;
                }

            }
        }
    }
}
