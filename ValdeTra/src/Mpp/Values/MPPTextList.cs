using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ValdeTra.Mpp
{
    /// <summary>
    /// A comma-separated list field, such as a task's resource names ("Anna,Bob[50%],Sand[3 t]"),
    /// initials or groups.
    /// </summary>
    public class MPPTextList : List<string>
    {
        /// <summary>
        /// One resource of a resource-names list: its name, the resource of that name in the file
        /// (null when there is none), and the amount in brackets. "Bob[50%]" is a work resource at
        /// 50 units, and so is "Bob[50]" when the file holds Bob as a work resource; "Sand[3 t]" a
        /// material resource at 3 with unit name "t", kept as 300 (units are a percent, as a file's
        /// are read); with no brackets the resource is work and units is -1 (the default).
        /// </summary>
        public class Item
        {
            public string name;
            public Resource res;
            public bool isWork = true;
            public string unitName = "";
            public double units = -1;
        }

        private static readonly Regex s_item = new Regex(@"^(.*?)\s*\[\s*([-+]?[0-9]*[.,]?[0-9]+)\s*(%|[^\]]*?)\s*\]$");

        public MPPTextList(string _list)
        {
            foreach (string item in (_list ?? "").Split(','))
            {
                if (item.Trim().Length > 0)
                    Add(item.Trim());
            }
        }

        public MPPTextList(MPPFile _file, string _list) : this(_list)
        {
        }

        /// <summary>
        /// Adds a text that the list does not hold yet.
        /// </summary>
        public void AddNew(string item)
        {
            if (!Contains(item))
                Add(item);
        }

        /// <summary>
        /// The list read as resource names, by name. A name given twice counts once.
        /// </summary>
        public Dictionary<string, Item> getItems(MPPFile file)
        {
            var items = new Dictionary<string, Item>();
            foreach (string text in this)
            {
                var item = new Item { name = text };
                Match match = s_item.Match(text);
                double amount;
                if (match.Success && double.TryParse(match.Groups[2].Value, NumberStyles.Number, CultureInfo.CurrentCulture, out amount))
                {
                    item.name = match.Groups[1].Value;
                    item.units = amount;
                    item.isWork = match.Groups[3].Value == "%";
                    if (!item.isWork)
                        item.unitName = match.Groups[3].Value;
                }
                if (items.ContainsKey(item.name))
                    continue;
                foreach (Resource resource in file.AllResources)
                {
                    if (string.Equals(resource.Name, item.name, StringComparison.CurrentCulture))
                    {
                        item.res = resource;
                        break;
                    }
                }
                if (!item.isWork && item.res?.IsWork() != true)
                    item.units *= 100;
                items.Add(item.name, item);
            }
            return items;
        }

        public override string ToString()
        {
            return string.Join(",", (IEnumerable<string>)this);
        }

        public static implicit operator string(MPPTextList list)
        {
            return list?.ToString();
        }
    }
}
