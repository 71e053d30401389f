/*
 * Describes paging state for the client. The four counts start at zero and pages starts as an
 * empty list, so callers must set them so they agree with each other.
 */
using System.Web;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    public class PaginationPacket : Packet
    {
        public int totalPages;
        public int currentPage;
        public int itemsPerPage;
        public int totalItems;
        public ArrayList pages;

        public PaginationPacket() : base()
        {
            pages = new ArrayList();
        }
    }
}
