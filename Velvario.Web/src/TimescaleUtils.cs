/*
 * Converts stored color values to drawing colors and fetches web content into memory, alongside a
 * certificate check and a tree node type for usage rows. GetColor reads either an RGB value
 * through the MPP color helpers or an index into the fixed ColorItems table. UrlDownloader makes a
 * first request to confirm that the URL answers, then streams the body into the caller's
 * MemoryStream and rewinds it. UsageItem nodes link to a parent, and setting Parent appends the
 * node to that parent's Childs list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;

using EltaVo;
using Velvario.Web;
using Velvario.MPPPCL;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Data;
using Velvario.MPPPCL.XmlData;

namespace Velvario.Web
{

    public struct ColorItem
    {
        public string ColorName;
        public Color Color;
        public ColorItem(string mColorName, Color mColor)
        {
            ColorName = mColorName;
            Color = mColor;
        }
    }

    public class TimescaleUtils
    {
        /// <summary>
        /// With colorrgb true, the value goes through MPPColors and ConvertMPP, apart from one
        /// value mapped straight to gray. With it false, the value is an index into ColorItems and
        /// must be 0 to 16, or an IndexOutOfRangeException is thrown.
        /// </summary>
        public static Color GetColor(int color, bool colorrgb)
        {
            if(colorrgb) {
                if (color == -16777216)
                    // Return a gray color.
                    return Color.FromArgb(127, 127, 127);

                return ConvertMPP.Color(Velvario.MPPPCL.Mpp.MPPColors.GetColor(color, colorrgb));
            }
            else {
                return ColorItems[color].Color;
            }
        }

        /// <summary>
        /// The position of each entry defines what a stored index means; index 0 is the automatic
        /// entry and shows as silver, the same color as index 16.
        /// </summary>
        public static ColorItem[] ColorItems = 
        {
            new ColorItem("kColor_Automatic", Color.Silver),
            new ColorItem("kColor_Black", Color.Black),
            new ColorItem("kColor_Red", Color.Red),
            new ColorItem("kColor_Yellow", Color.Yellow),
            new ColorItem("kColor_Lime", Color.Lime),
            new ColorItem("kColor_Aqua", Color.Aqua),
            new ColorItem("kColor_Blue", Color.Blue),
            new ColorItem("kColor_Fuchsia", Color.Fuchsia),
            new ColorItem("kColor_White", Color.White),
            new ColorItem("kColor_Maroon", Color.Maroon),
            new ColorItem("kColor_Green", Color.Green),
            new ColorItem("kColor_Olive", Color.Olive),
            new ColorItem("kColor_Navy", Color.Navy),
            new ColorItem("kColor_Purple", Color.Purple),
            new ColorItem("kColor_Teal", Color.Teal),
            new ColorItem("kColor_Gray", Color.Gray),
            new ColorItem("kColor_Silver", Color.Silver)
        };

    }

    public class TrustAllCertificatePolicy : System.Net.ICertificatePolicy
    {
        public TrustAllCertificatePolicy()
        {}

        /// <summary>
        /// Accepts the certificate only when problem is 0, so any reported certificate problem
        /// rejects the connection.
        /// </summary>
        public bool CheckValidationResult(ServicePoint sp,
         X509Certificate cert, WebRequest req, int problem)
        {
            return problem == 0;
        }
    }

    public class UrlDownloader
    {
        private MemoryStream m_Stream;
        private string m_Address;
        private System.Net.HttpWebRequest m_webRequest;
        private string m_destination; 
        public UrlDownloader(MemoryStream _stream) 
        {
            m_Stream = _stream;
            m_Address = "";
        }
        public UrlDownloader(string _destination)
        {
            m_destination = _destination;
            m_Address = "";
            m_Stream = null;
        }
        /// <summary>
        /// No exception reaches the caller: a malformed address or a failed first request returns
        /// before anything is read, and errors while reading are caught and dropped.
        /// </summary>
        public void Download(string _address)
        {
            m_Address = _address;

            Uri url = null;
            try
            {
                // Make sure we have a valid Uri
                url = new Uri(m_Address);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                HttpWebResponse lResponse = null;

                m_webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                lResponse = (HttpWebResponse)m_webRequest.GetResponse();

                // Gets the size of the file to be downloaded, if the host provides one
                long lFileSize = lResponse.ContentLength;

                lResponse.Close();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                System.Net.WebClient lClient = new System.Net.WebClient();
                Stream lStream = null;

                // This opens a reader on the URL - all that's left to do is read the byte array
                lStream = lClient.OpenRead(url);
                int bufferSize = 2048;
                int bytesRead = 0;
                byte[] buffer = new byte[bufferSize];

                // Data is written at the stream's current position in reads of up to 2048 bytes,
                // then the stream is rewound to 0 so the caller reads from the start.
                if (m_Stream != null)
                {
                    // Disposing this writer would also close m_Stream, which the caller still
                    // reads after the rewind.
                    BinaryWriter writer = new BinaryWriter(m_Stream);

                    while ((bytesRead = lStream.Read(buffer, 0, bufferSize)) > 0)
                    {
                        writer.Write(buffer, 0, bytesRead);
                    }
                    writer.Flush();
                }

                if (m_Stream != null)
                    m_Stream.Seek(0, System.IO.SeekOrigin.Begin);

                lStream.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    public class UsageItem : ICloneable
    {
    	public object Item;
    	public UsageItemTypes Type;
    	public string ItemName;
    	public float TotalWork;
    	public Velvario.MPPPCL.Support.Collections.SortedList Keys;
    	public System.Collections.Generic.List<UsageItem> Childs;
    	public System.Collections.Generic.Dictionary<string,decimal> workPerDay;

    	private UsageItem m_Parent;

    	public UsageItem()
    	{
    		Item = null;
    		Type = UsageItemTypes.NONE;
    		ItemName = "";
    		TotalWork = 0;
    		Keys = new Velvario.MPPPCL.Support.Collections.SortedList();
    		Parent = null;
    		Childs = new System.Collections.Generic.List<UsageItem>();
    		workPerDay = new System.Collections.Generic.Dictionary<string, decimal>();
    	}

    	public Velvario.Web.UsageItem Parent
    	{
    		get
    		{
    			return m_Parent;
    		}
    		// Setting Parent appends this node to the new parent's Childs without removing it from
    		// an earlier parent, so setting the same parent twice adds the node twice.
    		set
    		{
    			m_Parent = value;
    			if (m_Parent != null)
    			{
    				m_Parent.Childs.Add(this);
    			}
    		}
    	}

    	public UsageItem(Velvario.Web.UsageItem parent): this()
    	{
    		this.Parent = parent;
    	}
    	/// <summary>
    	/// The copy shares the same Keys list and parent, and assigning Parent also adds the copy
    	/// to that parent's Childs. Childs and workPerDay start empty rather than being copied.
    	/// </summary>
    	public object Clone()
    	{
    		UsageItem o = new UsageItem();
    		o.Item = Item;
    		o.Type = Type;
    		o.ItemName = ItemName;
    		o.TotalWork = TotalWork;
    		o.Keys = Keys;
    		o.Parent = Parent;
    		return o;
    	}
    }
}
