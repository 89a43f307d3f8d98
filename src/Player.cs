/*
 * Holds one side's state: a name, a 100-cell board and five ships of fixed length, serialized with
 * protobuf-net. The constructor fills the board, and Ships gathers the five ship properties for
 * AllShipsSunk, ToggleShipsVisibility and callers that loop over the fleet.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ProtoBuf;     // For use with serialization and data contracts

namespace BattleshipGame
{
    [ProtoContract]
    public class Player
    {
        [ProtoMember(1)]
        public string PlayerID { get; set; } = "Player 1";
        /// <summary>
        /// OverwriteList makes protobuf-net replace the board when deserializing instead of
        /// appending to the 100 cells the constructor already added.
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        public ObservableCollection<Cell> PlayerBoard { get; set; } = new ObservableCollection<Cell>();
        [ProtoMember(3)]
        public Ship Carrier { get; set; } = new Ship(5);
        [ProtoMember(4)]
        public Ship Battleship { get; set; } = new Ship(4);
        [ProtoMember(5)]
        public Ship Cruiser { get; set; } = new Ship(3);
        [ProtoMember(6)]
        public Ship Submarine { get; set; } = new Ship(3);
        [ProtoMember(7)]
        public Ship Destroyer { get; set; } = new Ship(2);

        /// <summary>
        /// Not serialized because it is rebuilt from the five ship properties on each get, smallest
        /// first; changing the returned collection doesn't change the player.
        /// </summary>
        [ProtoIgnore]
        public ObservableCollection<Ship> Ships
        {
            get
            {
                ObservableCollection<Ship> ships = new ObservableCollection<Ship>();
                ships.Add(Destroyer);
                ships.Add(Submarine);
                ships.Add(Cruiser);
                ships.Add(Battleship);
                ships.Add(Carrier);
                return ships;
            }
        }

        // Populates the player board
        public Player()
        {
            // Fills the board row by row, A1 to A10 then B1 and so on, giving the 100 cells that
            // ship positions are later matched against.
            PlayerBoard.Clear();

            for (char row = 'A'; row <= 'J'; row++)
            {
                for (int col = 1; col <= 10; col++)
                    PlayerBoard.Add(new Cell(row, col));
            }
        }

        // Used to check if player won game
        public bool AllShipsSunk()
        {
            return Ships.All(s => s.IsSunk);
        }

        // Toggle the visibility of ships; used for when the vs AI game mode is set & we want to put enemy ships onto the score board
        internal void ToggleShipsVisibility()
        {
            foreach (Ship s in Ships)
            {
                s.IsHidden = !s.IsHidden;
            } 
        }
    }
}
