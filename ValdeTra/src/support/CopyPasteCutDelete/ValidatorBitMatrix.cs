/*
 * Checks that a cell selection covers the same tasks in every selected column, throwing
 * SelectionException if it does not, and returns the distinct selected column indices.
 */
using System.Collections.Generic;
using System.Linq;
using ValdeTra.support.SharedMPPFieldTypes;

namespace ValdeTra.support.CopyPasteCutDelete
{
    public class ValidatorBitMatrix
    {
        public static List<int> ValidateAndReturnColumns(BitMatrix bitMatrix)
        {
            if (bitMatrix.GetSelectedCells() == null || bitMatrix.GetSelectedCells().Count == 0)
                throw new SelectionException("At least one cell need to be selected");
            
            // validate if valid selected columns are returned by comparing column by column tasks 
            // to verify they all have the same tasks

            var columns = bitMatrix.GetSelectedCells().Select(cell => cell.col).Distinct().ToList();
            // The first column's tasks become the reference set, and each later column is compared
            // with it as a set, ignoring order and duplicates.
            HashSet<int> tasksHash = null;
            foreach (var col in columns)
            {
                var selectedTasksColumn = bitMatrix.GetSelectedCellsInColumn(col);
                if (tasksHash == null)
                {
                    tasksHash = new HashSet<int>(selectedTasksColumn);
                }
                // Example: columns 2 and 5 both holding tasks {1,3} pass, but if column 5 held
                // only {1} the selection is rejected.
                if (!tasksHash.SetEquals(selectedTasksColumn))
                {
                    throw new SelectionException("Invalid selection");
                }
            }
            return columns;
        }
    }
}
