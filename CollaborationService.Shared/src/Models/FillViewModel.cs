/*
 * Describes a fill request: source task unique ids, selected field types, the fill kind and target
 * row indexes.
 */
using ValdeTra.support;
using System;
using System.Collections.Generic;

namespace CollaborationService.Shared.Models
{
    public class FillViewModel
    {
        public List<int> FillFromUniqueIds { get; set; }
        public List<int> SelectedFieldType { get; set; }
        public Fill.FillType Type { get; set; }
        public List<int> FillToItemsRowIndex { get; set; }
    }
}
