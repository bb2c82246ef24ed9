using System.Collections.Generic;
using System.Linq;

namespace ValdeTra
{
    /// <summary>
    /// The cells selected in a grid, as (row, column) bits. Cells keep the order in which they
    /// were selected.
    /// </summary>
    public class BitMatrix
    {
        public struct Cell
        {
            public int row;
            public int col;
        }

        private readonly List<Cell> m_cells = new List<Cell>();

        public bool this[int row, int col]
        {
            get { return m_cells.Any(c => c.row == row && c.col == col); }
            set
            {
                m_cells.RemoveAll(c => c.row == row && c.col == col);
                if (value) m_cells.Add(new Cell { row = row, col = col });
            }
        }

        public List<Cell> GetSelectedCells()
        {
            return m_cells;
        }

        public List<int> GetSelectedCellsInColumn(int col)
        {
            return m_cells.Where(c => c.col == col).Select(c => c.row).ToList();
        }
    }

    /// <summary>
    /// A grid selection as sent between collaborating clients.
    /// </summary>
    public class SharedBitMatrix
    {
        public List<BitMatrix.Cell> Cells { get; set; }
    }
}
