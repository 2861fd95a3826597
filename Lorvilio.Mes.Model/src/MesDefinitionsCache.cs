/*
 * Keeps an in-memory list of cache items with no duplicates. Update turns one data reading result
 * into a device item, unit items and reading-definition items. Add and Contains let callers check
 * or insert single items.
 */
using System;
using System.Collections.Generic;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Mes;

namespace Lorvilio.Mes.Model;
public class MesDefinitionsCache
{
    /// <summary>
    /// Duplicates are found with List.Contains, which compares these record items by value over
    /// every field and scans the whole list on each check.
    /// </summary>
    private List<MesDefinitionsCacheItem> _items = new List<MesDefinitionsCacheItem>();


    public void Clear()
    {
        _items.Clear();
    }
    public void Update(DataReadingResult dataReadingResult)
    {
        MesDefinitionsCacheItem dataReadingDeviceItem =
             MesDefinitionsCacheExtensions.CreateDeviceCacheItem(
                 MesDeviceModelFactory.Create(dataReadingResult));
        if (!_items.Contains(dataReadingDeviceItem))
        {
            _items.Add(dataReadingDeviceItem);
        }
        foreach (var unit in MesUnitModelFactory.Create(dataReadingResult))
        {
            MesDefinitionsCacheItem dataReadingUnitItem =
                 MesDefinitionsCacheExtensions.CreateUnitCacheItem(unit);
            if (!_items.Contains(dataReadingUnitItem))
            {
                _items.Add(dataReadingUnitItem);
            }
        }
        // The second argument is passed as null. Each returned definition is added unless an equal
        // item is already present.
        foreach (var readingDef in MesReadingDefModel.Create(dataReadingResult, null))
        {
            MesDefinitionsCacheItem dataReadingDefItem =
                 MesDefinitionsCacheExtensions.
                 CreateReadingDefCacheItem(readingDef);
            if (!_items.Contains(dataReadingDefItem))
            {
                _items.Add(dataReadingDefItem);
            }
        }
    }
    public bool Contains(MesDefinitionsCacheItem mesDefinitionsCacheItem)
    {
        return _items.Contains(mesDefinitionsCacheItem);
    }
    /// <summary>
    /// Returns false and leaves the list unchanged when an equal item exists, and true after
    /// appending a new one.
    /// </summary>
    public bool Add(MesDefinitionsCacheItem mesDefinitionsCacheItem)
    {
        if (_items.Contains(mesDefinitionsCacheItem))
        {
            return false;
        }
        _items.Add(mesDefinitionsCacheItem);
        return true;
    }
}
