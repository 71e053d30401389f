using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace EltaVo
{
    /// <summary>
    /// Checks the password of a protected plan and gives back the plan the reader can open.
    /// Plans are Microsoft Project XML files. A plan is protected when its root element holds a
    /// PasswordHash element (in the Project XML namespace) whose text is the SHA-256 hash of the
    /// UTF-8 password, as 64 hex digits. Any other stream (no marker, or not XML at all) is not
    /// protected: every password is correct for it and Decrypt returns its bytes unchanged.
    /// </summary>
    public class MPPPassword
    {
        public static readonly XNamespace ProjectNamespace = "http://schemas.microsoft.com/project";
        public static readonly XName MarkerName = ProjectNamespace + "PasswordHash";

        private readonly byte[] data;
        private readonly XDocument document;
        private readonly XElement marker;

        /// <summary>
        /// Reads the stream from its current position to the end; the stream is left open.
        /// </summary>
        public MPPPassword(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            data = copy.ToArray();
            try
            {
                document = XDocument.Load(new MemoryStream(data), LoadOptions.PreserveWhitespace);
                marker = document.Root.Elements(MarkerName).FirstOrDefault();
            }
            catch (Exception)
            {
                // Not XML: a binary plan or anything else is not protected in this sense.
                document = null;
                marker = null;
            }
        }

        /// <summary>
        /// True when the plan carries the password marker.
        /// </summary>
        public bool IsProtected
        {
            get { return marker != null; }
        }

        public bool IsCorrect(string password)
        {
            if (marker == null)
            {
                return true;
            }
            return string.Equals(marker.Value.Trim(), Hash(password), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The plan without its password marker, as a MemoryStream at position 0. The return type
        /// is object because the page casts it to Stream.
        /// </summary>
        public object Decrypt(string password)
        {
            if (!IsCorrect(password))
            {
                throw new CryptographicException("The password is not correct.");
            }
            if (marker == null)
            {
                return new MemoryStream(data);
            }
            XDocument open = new XDocument(document);
            open.Root.Elements(MarkerName).Remove();
            MemoryStream result = new MemoryStream();
            open.Save(result, SaveOptions.DisableFormatting);
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// The marker text for a password: SHA-256 of its UTF-8 bytes in lower-case hex.
        /// </summary>
        public static string Hash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""));
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
