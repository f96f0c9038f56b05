/*
 * Keeps a grid's pages in insertion order. Pages come either from the Add callback, which receives
 * a new default page already in the list, or from Bind, which builds one page per
 * IDynamicPivotGridPage source and copies its values, settings, fields and calculated items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridPageCollection : CollectionBase
    {
        public DynamicPivotGridPage GetPageById(string pageId)
        {
            // Uses ordinal string equality and returns the first match, so with duplicate ids the
            // earlier page wins. Returns null when no page matches.
            return List.Cast<DynamicPivotGridPage>().FirstOrDefault(page => page.Id == pageId);
        }

        public IList<DynamicPivotGridPage> GetAllPages()
        {
            return List.Cast<DynamicPivotGridPage>().ToList();
        }

        private void AddCore(DynamicPivotGridPage page)
        {
            List.Add(page);
        }

        private DynamicPivotGridPage CreatePage()
        {
            DynamicPivotGridPage dynamicPivotGridPage = new DynamicPivotGridPage();
            AddCore(dynamicPivotGridPage);
            return dynamicPivotGridPage;
        }

        private DynamicPivotGridPage Add()
        {
            return CreatePage();
        }

        public void Add(Action<DynamicPivotGridPage> method)
        {
            method(Add());
        }

        public void Bind(IList<IDynamicPivotGridPage> pages)
        {
            // Appends to the existing pages rather than replacing them.
            AssignPages(pages);
        }

        private void AssignPages(IList<IDynamicPivotGridPage> pages)
        {
            if (pages == null)
            {
                throw new ArgumentNullException("pages");
            }

            foreach (var page in pages)
            {
                AssignPage(page);
            }
        }

        private void AssignPage(IDynamicPivotGridPage page)
        {
            // The page is added before Assign validates the source. If any step throws, that page
            // stays in the collection with whatever had been copied, and pages from earlier
            // sources remain as well.
            var dynamicPivotGridPage = CreatePage();
            dynamicPivotGridPage.Assign(page);
            dynamicPivotGridPage.QueryDesignerSettings.Assign(page.GetQueryDesignerSettings());
            dynamicPivotGridPage.Fields.AssignFields(page.GetFields());
            dynamicPivotGridPage.CustomCalculatedItems.AssignCustomCalculatedItems(page.GetCustomCalculatedItems());
        }
    }
}
