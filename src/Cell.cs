/*
 * Models one board square addressed by a letter row and a numeric column, with a link to the ship
 * on it. Firing turns a hidden square into MISS or HIT by that link, and the static lookups use
 * the neighbour tests to find the square a given distance away on a board.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ProtoBuf;

namespace BattleshipGame
{
    [ProtoContract]
    public class Cell
    {
        [ProtoMember(1)]
        public CellState State { get; set; } = CellState.HIDDEN;

        [ProtoMember(2)]
        public int Column { get; set; }

        [ProtoMember(3)]
        public char Row { get; set; }

        /// <summary>
        /// Kept out of serialization, so a cell read back from saved data starts with no ship link.
        /// </summary>
        [ProtoIgnore]
        public Ship ParentShip { get; set; } = null;

        public Cell() { }

        public Cell(char row, int column)
        {
            // Stored upper-case because the neighbour tests compare characters exactly; the
            // property setter does no such conversion.
            Row = char.ToUpper(row);
            Column = column;
        }

        public void ReceiveFire()
        {
            // Only a hidden cell changes, so firing again at a MISS or HIT cell has no effect.
            if (State == CellState.HIDDEN)
            {
                if (ParentShip == null) State = CellState.MISS;
                else State = CellState.HIT;
            }
        }

        public bool IsNextTo(Cell other)
        {
            return this.IsLeftOf(other) || this.IsRightOf(other) || this.IsAbove(other) || this.IsBelow(other);
        }

        public bool IsLeftOf(Cell other, int spacesCount = 1)
        {
            return (this.Row == other.Row && this.Column == other.Column - spacesCount);
        }
        public static Cell CellLeftOf(Cell cell, ObservableCollection<Cell> board, int spacesCount = 1)
        {
            // Null when nothing lies that far away, as past a board edge; Single throws if two
            // cells share that position.
            return board.Where(c => c.IsLeftOf(cell, spacesCount)).Count() != 0 ? board.Single(c => c.IsLeftOf(cell, spacesCount)) : null;
        }
        public bool IsRightOf(Cell other, int spacesCount = 1)
        {
            return (this.Row == other.Row && this.Column == other.Column + spacesCount);
        }
        public static Cell CellRightOf(Cell cell, ObservableCollection<Cell> board, int spacesCount = 1)
        {
            return board.Where(c => c.IsRightOf(cell, spacesCount)).Count() != 0 ? board.Single(c => c.IsRightOf(cell, spacesCount)) : null;
        }

        public bool IsAbove(Cell other, int spacesCount = 1)
        {
            // Rows are compared by character code: with spacesCount 1, a cell in row 'B' is above
            // the cell in row 'C' of the same column.
            return (this.Row == other.Row - spacesCount && this.Column == other.Column);
        }
        public static Cell CellAbove(Cell cell, ObservableCollection<Cell> board, int spacesCount = 1)
        {
            return board.Where(c => c.IsAbove(cell, spacesCount)).Count() != 0 ? board.Single(c => c.IsAbove(cell, spacesCount)) : null;
        }

        public bool IsBelow(Cell other, int spacesCount = 1)
        {
            return (this.Row == other.Row + spacesCount && this.Column == other.Column);
        }
        public static Cell CellBelow(Cell cell, ObservableCollection<Cell> board, int spacesCount = 1)
        {
            return board.Where(c => c.IsBelow(cell, spacesCount)).Count() != 0 ? board.Single(c => c.IsBelow(cell, spacesCount)) : null;
        }

    }
}
