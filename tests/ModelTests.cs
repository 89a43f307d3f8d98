/*
 * Runs the model's jobs as the pages join them: ships whose cells are their board's own cells,
 * fired on, sunk, looked around and saved and loaded with protobuf-net.
 */
using System.IO;
using System.Linq;
using ProtoBuf;
using Xunit;

namespace BattleshipGame.Tests
{
    /// <summary>
    /// Checks the model the way the game pages use it, on players whose ships are linked to their
    /// own board's cells. PlaceShip makes that link in both directions, and PlayerWithFleet puts
    /// the ships in a row each, one row below the last, starting at column 1. The tests cover
    /// firing, sinking, defeat, overlap, neighbour lookups and visibility. A last test saves a game
    /// with protobuf-net and loads it back into a separate GameContract.
    /// </summary>
    public class ModelTests
    {
        // Links a ship to the board cells from row and column on, as PlacementPage and LoadGame do
        private static void PlaceShip(Player player, Ship ship, char row, int column)
        {
            // Lays the ship along a row from left to right, one board cell per entry in Cells, so
            // CellCount must not carry it past the row's end.
            for (int i = 0; i < ship.CellCount; i++)
            {
                // Single throws if the row and column don't match exactly one board cell.
                ship.Cells[i] = player.PlayerBoard.Single(c => c.Row == row && c.Column == column + i);
                // The back link is what lets the model find the ship from a board cell that is
                // fired on.
                ship.Cells[i].ParentShip = ship;
            }
        }

        private static Player PlayerWithFleet()
        {
            Player player = new Player();
            char row = 'A';
            foreach (Ship ship in player.Ships)
                PlaceShip(player, ship, row++, 1);
            return player;
        }

        [Fact]
        public void FiringMarksMissOrHitAndFiringAgainChangesNothing()
        {
            Player player = PlayerWithFleet();
            // J10 counts as water because every ship starts at column 1 in rows from A down.
            Cell water = player.PlayerBoard.Single(c => c.Row == 'J' && c.Column == 10);
            Cell shipCell = player.Destroyer.Cells[0];

            water.ReceiveFire();
            shipCell.ReceiveFire();
            Assert.Equal(CellState.MISS, water.State);
            Assert.Equal(CellState.HIT, shipCell.State);

            // The cell is already MISS, so firing again with a ship attached must still leave it a
            // miss.
            water.ParentShip = player.Carrier;
            water.ReceiveFire();
            Assert.Equal(CellState.MISS, water.State);
        }

        [Fact]
        public void ShipSinksWhenEveryCellIsHitAndPlayerLosesWhenEveryShipSinks()
        {
            Player player = PlayerWithFleet();
            player.Destroyer.Cells[0].ReceiveFire();
            Assert.False(player.Destroyer.IsSunk);

            player.Destroyer.Cells[1].ReceiveFire();
            Assert.True(player.Destroyer.IsSunk);
            Assert.False(player.AllShipsSunk());

            // The destroyer's cells are fired on a second time here, which must not undo their
            // hits.
            foreach (Cell cell in player.Ships.SelectMany(s => s.Cells))
                cell.ReceiveFire();
            Assert.True(player.AllShipsSunk());
        }

        [Fact]
        public void ShipsOverlapOnlyWhenSharingACell()
        {
            Player player = new Player();
            // The overlap check relies on the carrier, which starts at C1, reaching C5, where the
            // destroyer starts.
            PlaceShip(player, player.Carrier, 'C', 1);
            PlaceShip(player, player.Destroyer, 'C', 5);
            // The cruiser lies directly below the carrier, touching it without sharing a cell, so
            // it must not count as overlapping.
            PlaceShip(player, player.Cruiser, 'D', 1);

            Assert.True(player.Destroyer.IsOverlapping(player.Carrier));
            Assert.False(player.Cruiser.IsOverlapping(player.Carrier));
        }

        [Fact]
        public void NeighbourLookupsFindTheCellAtThatDistanceAndNullPastAnEdge()
        {
            var board = new Player().PlayerBoard;
            Cell c5 = board.Single(c => c.Row == 'C' && c.Column == 5);

            Assert.Same(board.Single(c => c.Row == 'C' && c.Column == 3), Cell.CellLeftOf(c5, board, 2));
            Assert.Same(board.Single(c => c.Row == 'C' && c.Column == 7), Cell.CellRightOf(c5, board, 2));
            Assert.Same(board.Single(c => c.Row == 'A' && c.Column == 5), Cell.CellAbove(c5, board, 2));
            Assert.Same(board.Single(c => c.Row == 'E' && c.Column == 5), Cell.CellBelow(c5, board, 2));

            // The distances are chosen to go one step past each edge: C5 minus 5 is column 0, plus
            // 6 is column 11, three rows above C is before A, and eight rows below C is past J.
            Assert.Null(Cell.CellLeftOf(c5, board, 5));
            Assert.Null(Cell.CellRightOf(c5, board, 6));
            Assert.Null(Cell.CellAbove(c5, board, 3));
            Assert.Null(Cell.CellBelow(c5, board, 8));

            // Called without a distance, CellBelow gives the cell straight below, which is next to
            // C5.
            Assert.True(c5.IsNextTo(Cell.CellBelow(c5, board)));
            // D6 is diagonal to C5, so it must not count as next to it.
            Assert.False(c5.IsNextTo(Cell.CellBelow(Cell.CellRightOf(c5, board), board)));
        }

        [Fact]
        public void ToggleShipsVisibilityFlipsEveryShip()
        {
            Player player = PlayerWithFleet();
            player.Carrier.IsHidden = true;

            player.ToggleShipsVisibility();

            Assert.False(player.Carrier.IsHidden);
            Assert.All(player.Ships.Where(s => s != player.Carrier), s => Assert.True(s.IsHidden));
        }

        [Theory]
        [InlineData(Difficulty.EASY)]
        [InlineData(Difficulty.MEDIUM)]
        [InlineData(Difficulty.HARD)]
        public void SaveAndLoadKeepsBoardsShipsNamesAndDifficulty(Difficulty difficulty)
        {
            // Each Difficulty value runs, EASY included, which checks that the first value still
            // survives a save and load.
            GameContract game = new GameContract { Player_1 = PlayerWithFleet(), Player_2 = PlayerWithFleet(), Difficulty = difficulty };
            game.Player_1.PlayerID = "Ann";
            game.Player_2.PlayerID = "AI Player";
            game.Player_2.Carrier.Cells[0].ReceiveFire();
            // Index 99 is the last of the board's 100 cells, so a miss is saved as well as the
            // carrier hit.
            game.Player_2.PlayerBoard[99].ReceiveFire();
            game.Player_2.Destroyer.Orientation = Windows.UI.Xaml.Controls.Orientation.Vertical;

            GameContract loaded;
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, game);
                // The stream is rewound so that Deserialize reads from the start of what was just
                // written.
                stream.Position = 0;
                loaded = Serializer.Deserialize<GameContract>(stream);
            }

            Assert.Equal(difficulty, loaded.Difficulty);
            Assert.Equal("Ann", loaded.Player_1.PlayerID);
            Assert.Equal("AI Player", loaded.Player_2.PlayerID);
            Assert.Equal(100, loaded.Player_2.PlayerBoard.Count);
            Assert.Equal(game.Player_2.PlayerBoard.Select(c => (c.Row, c.Column, c.State)), loaded.Player_2.PlayerBoard.Select(c => (c.Row, c.Column, c.State)));
            // Only rows and columns are compared, because the loaded cells are different objects
            // from the saved ones.
            Assert.Equal(game.Player_1.Ships.SelectMany(s => s.Cells).Select(c => (c.Row, c.Column)), loaded.Player_1.Ships.SelectMany(s => s.Cells).Select(c => (c.Row, c.Column)));
            Assert.Equal(game.Player_2.Ships.Select(s => s.Orientation), loaded.Player_2.Ships.Select(s => s.Orientation));
            Assert.Equal(game.Player_2.Carrier.Cells.Select(c => (c.Row, c.Column, c.State)), loaded.Player_2.Carrier.Cells.Select(c => (c.Row, c.Column, c.State)));
        }
    }
}
