/*
 * Models one ship as a protobuf-net contract. Its cells, orientation and hidden flag are
 * serialized, while sunk state and size are computed from the cells on each read. Overlap is found
 * by comparing column and row pairs between two ships.
 */
using ProtoBuf;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Windows.UI.Xaml.Controls;

namespace BattleshipGame
{
    [ProtoContract]
    public class Ship
    {
        /// <summary>
        /// OverwriteList makes deserialization replace the initializer's collection rather than
        /// append to it.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        public ObservableCollection<Cell> Cells { get; set; } = new ObservableCollection<Cell>();

        /// <summary>
        /// Horizontal is the initializer's value and so the one left out of a save; naming it as the
        /// default makes protobuf-net write Vertical, the enum's zero, instead of dropping it.
        /// </summary>
        [ProtoMember(2), DefaultValue(Orientation.Horizontal)]
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public Ship()
        {

        }

        /// <summary>
        /// Fills the ship with size new cells, each pointing back to this ship; for example, size 3
        /// gives CellCount 3.
        /// </summary>
        public Ship(int size) // For re-creating ships that were defined by Cell Count
        {
            foreach (var cell in Cells)
            {
                if (cell.ParentShip != null) cell.ParentShip = null;
            }
            Cells.Clear();

            for (int i = 0; i < size; i++)
            {
                Cells.Add(new Cell() { ParentShip = this });
            }
        }


        [ProtoMember(3)]
        public bool IsHidden { get; set; } = false;

        /// <summary>
        /// A ship with no cells counts as sunk, since zero hits equals zero cells.
        /// </summary>
        [ProtoIgnore]
        public bool IsSunk => Cells.Where(c => c.State == CellState.HIT).Count() == CellCount;

        [ProtoIgnore]
        public int CellCount => Cells.Count();

        /// <summary>
        /// Overlapping ships will cause vulnerabilities in the code.
        /// <para/>
        /// This checks if this ship instance is intersecting with the other ship instance.
        /// </summary>
        public bool IsOverlapping(Ship other)
        {
            foreach (var cell in other.Cells)
            {
                if (Cells.Any(c => c.Column == cell.Column && c.Row == cell.Row))
                    return true;
            }
            return false;
        }
    }
}
