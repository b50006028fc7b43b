/*
 * Gathers the items of one Exchange folder into a list, binding to the folder again and paging
 * through FindItems ten items at a time with the caller's property set, until the server reports
 * no more.
 */
using System;
using System.Collections.Generic;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders.FolderStructure
{
    public class ExItems
    {
        private Folder _folder;
        private ExchangeService _service;

        public ExItems(ExchangeService service, Folder folder)
        {
            _service = service;
            _folder = folder;
        }

        public IEnumerable<Item> GetItems(PropertySet ps)
        {
            List<Item> items = new List<Item>();
            ExchangeService service = ExMixedFoldersService.GetService(_folder.Service);
            Folder boundFolder = null;
            ItemView view;
            FindItemsResults<Item> results;
    
            try
            {
                // Binding with IdOnly loads just the folder's identity, which is enough for
                // FindItems; a failure is logged and then rethrown with its original stack.
                boundFolder = ExMixedFoldersService.FolderBind(service, _folder.Id, PropertySet.IdOnly, "");
            }
            catch (Exception ex)
            {
                Logger.LogError("Failed to bind to folder", ex.ToString());
                throw;
            }

            //Define the item view used to retrieve items in the folder
            view = new ItemView(10, 0, OffsetBasePoint.Beginning);
            view.PropertySet = ps;
            do
            {
                results = boundFolder.FindItems(view);
                foreach (var item in results)
                {
                    items.Add(item);
                }
                // Each page holds up to ten items from view.Offset, so moving the offset to
                // NextPageOffset steps it 0, 10, 20 until MoreAvailable turns false.
                if (results.NextPageOffset.HasValue)
                {
                    view.Offset = results.NextPageOffset.Value;
                }
            }
            while (results.MoreAvailable);
            return items;
        }
    }
}
