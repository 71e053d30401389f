/*
 * Read-only view of a resource for the resource graph, giving its unique id, name and
 * overallocation flag. The constructor throws ArgumentNullException for a null view or resource,
 * so the properties read resource without their own checks.
 */
using System;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web
{
    public class ResourceGraphResource
    {
        private Resource resource;
        private ViewData view;

        public ResourceGraphResource(ViewData view, Resource resource)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            if (resource == null)
                throw new ArgumentNullException("resource");

            this.view = view;
            this.resource = resource;
        }

        public int UniqueId
        {
            get
            {
                return resource.UniqueID;
            }
        }

        public bool IsOverllocated
        {
            get
            {
                return resource.Overallocated.Bool;
            }
        }

        public string Name
        {
            get
            {
                return resource.Name;
            }
        }
    }
}
