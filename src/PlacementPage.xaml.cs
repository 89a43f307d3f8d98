/*
 * Lets the player lay out five ship GridViews on a square placement GridView, then turns their
 * pixel margins into board cells. A ship's position is held only in its grid's Margin: a left
 * margin of 820 marks a ship parked off the board, and any other value means it is on the grid.
 * Dragging changes the margin, and a finished drag or a right-click rotation calls SnapShipToGrid
 * and then re-evaluates the ready button from AllShipsHaveBeenPlaced and AnyShipIsOverlapping.
 * GetShipFromShipGrid converts margins into Ship cells. On ready, the player's ships are bound to
 * board cells, the computer fleet is placed and the game contract is passed to GamePage.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace BattleshipGame
{
    public sealed partial class PlacementPage : Page
    {
        /// <summary>
        /// The one game contract this page fills in and hands to GamePage; its players' boards and
        /// ships are what GetShipFromShipGrid and AiPlaceShips write into.
        /// </summary>
        private GameContract game = new GameContract();

        public PlacementPage()
        {
            this.InitializeComponent();
            // Starts disabled because the ships begin parked; only the checks after a drag,
            // rotation or reset turn it on again.
            readyButton.IsEnabled = false;
            // Fills the selector, then preselects the contract's current difficulty, so the
            // selector shows that value until the user picks another.
            difficultySelector.ItemsSource = TitlePage.difficulties;
            difficultySelector.SelectedItem = game.Difficulty;
        }

        private void OnPlacementGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the placement grid square by matching its width to its height; a cell is then
            // one tenth of that, so a 600-pixel height gives 60-pixel cells.
            placementGrid.Width = e.NewSize.Height;

            var placementGridItemsWrapGrid = (ItemsWrapGrid)placementGrid.ItemsPanelRoot;
            placementGridItemsWrapGrid.ItemWidth = e.NewSize.Height / 10;
            placementGridItemsWrapGrid.ItemHeight = placementGridItemsWrapGrid.ItemWidth;

            // Ship grids and both header grids take the same cell size so ships line up cell for
            // cell with the board; SnapShipToGrid and GetShipFromShipGrid read this size back from
            // ItemHeight.
            foreach (var shipGrid in ships.Children.Where(s => s is GridView).Cast<GridView>())
            {
                var shipsItemsWrapGrid = (ItemsWrapGrid)shipGrid.ItemsPanelRoot;
                shipsItemsWrapGrid.ItemWidth = placementGridItemsWrapGrid.ItemWidth;
                shipsItemsWrapGrid.ItemHeight = placementGridItemsWrapGrid.ItemWidth;
            }

            var columnHeaderItemsWrapGrid = (ItemsWrapGrid)columnHeaderGrid.ItemsPanelRoot;
            columnHeaderItemsWrapGrid.ItemWidth = placementGridItemsWrapGrid.ItemWidth;

            var rowHeaderItemsWrapGrid = (ItemsWrapGrid)rowHeaderGrid.ItemsPanelRoot;
            rowHeaderItemsWrapGrid.ItemHeight = placementGridItemsWrapGrid.ItemHeight;
        }

        private void OnDragShip(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            var shipGrid = (GridView)sender;

            // Stops moving the ship if it would go off of the window
            if (shipGrid.Margin.Left + shipGrid.ActualWidth + e.Delta.Translation.X >= Window.Current.Bounds.Width ||
                shipGrid.Margin.Top + shipGrid.ActualHeight + e.Delta.Translation.Y >= Window.Current.Bounds.Height ||
                shipGrid.Margin.Left + e.Delta.Translation.X < 0 || shipGrid.Margin.Top + e.Delta.Translation.Y < 0)
            {
                // Leaves the margin unchanged for this delta, so a move that would cross the
                // window edge is dropped while smaller later deltas can still apply.
                e.Handled = false;
            }
            else
            {
                // The ship's location is tracked as its left and top margin; right and bottom stay
                // 0.
                shipGrid.Margin = new Thickness(shipGrid.Margin.Left + e.Delta.Translation.X,
                                                shipGrid.Margin.Top + e.Delta.Translation.Y, 
                                                0, 0);
            }

            // Ends the manipulation once inertia starts, so a flicked ship doesn't keep sliding
            // and OnDragShipCompleted snaps it where the drag stopped.
            if (e.IsInertial)
                e.Complete();
        }

        private void OnDragShipCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            SnapShipToGrid((GridView)sender, placementGrid); // Snaps the ship to the placement grid after the user stops dragging
            readyButton.IsEnabled = (AllShipsHaveBeenPlaced() && !AnyShipIsOverlapping()); // Only enables the ready button if all ships have been placed properly
        }

        private void OnRightClickShip(object sender, RightTappedRoutedEventArgs e)
        {
            // The value 820 is the left margin ResetShips gives parked ships, and every check on
            // this page uses it to tell an unplaced ship.
            var shipGrid = (sender as GridView);
            var shipGridItemsWrapGrid = (ItemsWrapGrid)shipGrid.ItemsPanelRoot;

            // Doesn't allow the users roatate the ship if it isn't on the placement grid; prevents weird snapping logic
            if (shipGrid.Margin.Left != 820)
            {
                // Flips the ship's panel between a row and a column of cells, then re-snaps
                // because the new footprint can stick out past the grid's right or bottom edge.
                shipGridItemsWrapGrid.Orientation = (shipGridItemsWrapGrid.Orientation == Orientation.Horizontal) ? Orientation.Vertical : Orientation.Horizontal;
                SnapShipToGrid(shipGrid, placementGrid);
            }
            readyButton.IsEnabled = (AllShipsHaveBeenPlaced() && !AnyShipIsOverlapping()); // Only enables the ready button if all ships have been placed properly
        }

        // Snaps a ship to a specific grid view
        private void SnapShipToGrid(GridView shipToSnap, GridView gridToSnapTo)
        {
            double itemWidthHeight = ((ItemsWrapGrid)gridToSnapTo.ItemsPanelRoot).ItemHeight; // Gets one cell's width & height from the grid that we are snapping to
            var shipItemsWrapGrid = (ItemsWrapGrid)shipToSnap.ItemsPanelRoot;

            // Adds half a cell before dividing so the truncation below rounds to the nearest cell:
            // with 60-pixel cells, a ship 95 pixels right of the grid gives 125, 125/60 truncates
            // to 2, and it snaps to 120.
            Point snapLocation = new Point((shipToSnap.Margin.Left - gridToSnapTo.Margin.Left + itemWidthHeight / 2), (shipToSnap.Margin.Top - gridToSnapTo.Margin.Top + itemWidthHeight / 2));
            snapLocation.X = (int)(snapLocation.X / itemWidthHeight) * itemWidthHeight; // converts left margin into column value
            snapLocation.Y = (int)(snapLocation.Y / itemWidthHeight) * itemWidthHeight; // converts top margin into row value

            shipToSnap.Margin = new Thickness(snapLocation.X + gridToSnapTo.Margin.Left, snapLocation.Y + gridToSnapTo.Margin.Top,0,0); // Snaps the ship into the current column and row per cell

            // Ensures ships can snap to the edge of the grid without going off of it
            Size shipDimensions = new Size(itemWidthHeight, itemWidthHeight);
            // The footprint is the cell size times the ship's item count along its orientation, so
            // a 5-cell horizontal ship on 60-pixel cells is 300 wide.
            if (shipItemsWrapGrid.Orientation == Orientation.Horizontal)
                shipDimensions.Width *= shipToSnap.Items.Count();
            else
                shipDimensions.Height *= shipToSnap.Items.Count();

            // Clamps using the unclamped snap position: on a 600-pixel grid, that 300-wide ship
            // snapped at 360 would end at 660, so its left is moved to 300 to rest against the
            // right edge.
            if (snapLocation.X + shipDimensions.Width >= gridToSnapTo.ActualWidth)
                shipToSnap.Margin = new Thickness((gridToSnapTo.ActualWidth - shipDimensions.Width) + gridToSnapTo.Margin.Left, shipToSnap.Margin.Top, 0, 0);
            // Truncation toward zero already maps small negative offsets to 0 (−40 + 30 = −10
            // gives 0); larger ones such as −100 give −60 and are pinned to the left edge here.
            if (snapLocation.X < 0)
                shipToSnap.Margin = new Thickness(0 + gridToSnapTo.Margin.Left, shipToSnap.Margin.Top, 0, 0);

            // The vertical clamps mirror the horizontal ones and keep whatever left margin the
            // lines above settled on.
            if (snapLocation.Y + shipDimensions.Height >= gridToSnapTo.ActualHeight)
                shipToSnap.Margin = new Thickness(shipToSnap.Margin.Left, (gridToSnapTo.ActualHeight - shipDimensions.Height) + gridToSnapTo.Margin.Top, 0, 0);
            if (snapLocation.Y < 0)
                shipToSnap.Margin = new Thickness(shipToSnap.Margin.Left, 0 + gridToSnapTo.Margin.Top, 0, 0);
        }

        // This function grabs a ship from a ship grid and puts it into a Battleship Model Ship class
        // If we are using this to prepare a ship for the player board, we should set IsRelativeToPlayerBoard to true
        private Ship GetShipFromShipGrid(GridView shipGrid, bool isRelativeToPlayerBoard = false)
        {
            // A new ship sized by the grid's item count; for a parked ship it is returned without
            // any cell positions being set.
            Ship ship = new Ship(shipGrid.Items.Count());
            if (shipGrid.Margin.Left == 820) return ship;               // Stops this function if the ship isn't on the placementGrid

            double itemWidthHeight = ((ItemsWrapGrid)placementGrid.ItemsPanelRoot).ItemHeight;    // Gets one cell's width & height from the grid that we are snapping to
            Point gridLocation = new Point(shipGrid.Margin.Left - placementGrid.Margin.Left, shipGrid.Margin.Top - placementGrid.Margin.Top);   // Gets the margins of the ship grid relative to the placement grid

            // Determines the row and columns of the ship relative to the placement grid
            for (int i = 0; i < ship.CellCount; ++i)
            {
                // Each cell steps one cell size along the ship's orientation; columns are 1-based
                // and rows become letters, with .2 added so a position just below a cell boundary
                // still counts as that cell. With 60-pixel cells, a horizontal ship at (120, 60)
                // gives cell 1 the column (120 + 60 + .2) / 60 → 3, plus 1 = 4, and the row 1 + 65
                // = 'B'.
                if (((ItemsWrapGrid)shipGrid.ItemsPanelRoot).Orientation == Orientation.Horizontal)
                { 
                    ship.Cells[i].Column = (int)((gridLocation.X + itemWidthHeight * i + .2) / itemWidthHeight) + 1;
                    ship.Cells[i].Row = (char)((int)(gridLocation.Y / itemWidthHeight + .2) + 65);   // Needs to be 65 so we can use the ASCII value of capital A through J
                }    
                else
                {
                    ship.Cells[i].Column = (int)(gridLocation.X / itemWidthHeight + .2) + 1;
                    ship.Cells[i].Row = (char)((int)((gridLocation.Y + itemWidthHeight * i + .2) / itemWidthHeight) + 65);
                }
                ship.Cells[i].ParentShip = ship;
            }

            ship.Orientation = ((ItemsWrapGrid)shipGrid.ItemsPanelRoot).Orientation;

            // Ensures that the position of the ship is determined relative the player's board instead of the placement grid
            if (isRelativeToPlayerBoard) 
            { 
                for (int i = 0; i < ship.CellCount; ++i)
                {
                    // Swaps in the board's own Cell objects so Player_1's board and ships share
                    // the same instances; Single throws unless exactly one board cell has that row
                    // and column.
                    ship.Cells[i] = game.Player_1.PlayerBoard.Single(c => c.Column == ship.Cells[i].Column && c.Row == ship.Cells[i].Row);
                    // The parent link is set again because the swapped-in cell is a different
                    // object from the one linked above.
                    ship.Cells[i].ParentShip = ship;
                } 
            }

            return ship;  
        }

        // Checks that any are overlapping. Stops you from being able to click ready if some are still overlapping
        private bool AnyShipIsOverlapping()
        {
            bool isAnyOverlapping = false;
            // Only ships on the board are compared; the query is deferred, so it is re-evaluated
            // from the current margins each time it is enumerated.
            var shipGrids = ships.Children.Where(s => s is GridView && (s as GridView).Margin.Left != 820);

            foreach (GridView shipGrid in shipGrids)
            {
                // Rebuilds Ship objects from both grids for every pair, so each pair is tested in
                // both directions; IsOverlapping decides what counts as a collision.
                if (shipGrids.Any(otherShipGrid => otherShipGrid != shipGrid && GetShipFromShipGrid(shipGrid).IsOverlapping(GetShipFromShipGrid(otherShipGrid as GridView)))
                    && (shipGrid.Margin.Left != 820)) isAnyOverlapping = true;
            }

            return isAnyOverlapping;
        }

        // Checks that all ships have been placed before returning true
        private bool AllShipsHaveBeenPlaced()
        {
            // A ship counts as placed when its left margin is anything but the 820 parking column.
            return ships.Children.Where(s => s is GridView).All(s => s is GridView && (s as GridView).Margin.Left != 820);
        }

        // Attached to ReturnShipsButton
        // Resets the ships back to the right of the placement grid so the user can place them again
        private void ResetShips(object sender, RoutedEventArgs e)
        {
            foreach (GridView shipGrid in ships.Children.Where(s => s is GridView))
            {
                var shipGridItemsWrapGrid = (ItemsWrapGrid)shipGrid.ItemsPanelRoot;

                // Parked ships go back to horizontal so the next drag starts from the default
                // orientation.
                shipGridItemsWrapGrid.Orientation = Orientation.Horizontal;
                // Stacks ships at left 820, with tops 125 pixels apart starting at 50 in the order
                // of the ship grids: first 50, second 175, third 300.
                shipGrid.Margin = new Thickness(820, ships.Children.Where(s => s is GridView).ToList().IndexOf(shipGrid) * 125 + 50, 0, 0);
            }
            readyButton.IsEnabled = (AllShipsHaveBeenPlaced() && !AnyShipIsOverlapping()); // Only enables the ready button if all ships have been placed properly
        }

        // Uses AI to place ships automatically for the AI player
        public void AiPlaceShips()
        {
            // One generator per call; every placement below draws its orientation, row and column
            // from it.
            Random random = new Random();

            // Check that AI ship doesn't overlap any other ships
            foreach (Ship ship in game.Player_2.Ships) 
            {
                // Redraws the whole placement until this ship overlaps none of player 2's other
                // ships; ships come in Ships order, so the destroyer goes first.
                do // Keeps checking to see if ship is overlapping other ships and replaces ship if so
                {
                    // Next(0, 2) yields 0 or 1, one of the two enum values.
                    ship.Orientation = (Orientation)random.Next(0,2); // Cast integer to Orientation enum

                    if (ship.Orientation == Orientation.Horizontal)
                    {
                        char randomRow = (char)random.Next('A', 'A' + 10); // Grab a random row letter
                        // The upper bound of Next is exclusive, so columns run from 1 to 11 minus
                        // the length: a 5-cell ship starts in columns 1 to 6 and its last cell is
                        // at most column 10, while rows span 'A' to 'J'.
                        int randomColumn = random.Next(1, 10 - ship.CellCount + 2);

                        for (int i = 0; i < ship.CellCount; ++i)
                        {
                            ship.Cells[i].Row = randomRow;
                            ship.Cells[i].Column = randomColumn + i;
                        }
                    }
                    else // Strictly vertical
                    {
                        // Vertical ships limit the starting row instead: a 5-cell ship starts
                        // between 'A' and 'F' so its last row is at most 'J', and any column from
                        // 1 to 10 is allowed.
                        char randomRow = (char)random.Next('A', 'A' + 10 - ship.CellCount + 1); // Grab a random row letter
                        int randomColumn = random.Next(1, 10 + 1);

                        for (int i = 0; i < ship.CellCount; ++i)
                        {
                            ship.Cells[i].Row = (char)(randomRow + i);
                            ship.Cells[i].Column = randomColumn;
                        }
                    }
                } while (game.Player_2.Ships.Any(s => ship != s && ship.IsOverlapping(s)));

                // Has the cells of the ship reference cells that reside on the player 2 gameboard
                for (int i = 0; i < ship.CellCount; ++i)
                {
                    // Rebinds the random cells to player 2's board cells, as GetShipFromShipGrid
                    // does for player 1, so board and ship share the same Cell objects.
                    ship.Cells[i] = game.Player_2.PlayerBoard.Single(c => c.Column == ship.Cells[i].Column && c.Row == ship.Cells[i].Row);
                    ship.Cells[i].ParentShip = ship;    // Sets the parent ship of the cell to this ship to make it possible to change other ship values thru the score board
                    // Marks the computer's ships hidden; Player.ToggleShipsVisibility can flip
                    // this later.
                    ship.IsHidden = true;
                }
            }
        }

        // Gets ships and puts it into the player board and enables you to move onto the next page if all ships have been placed
        void ReadyButtonClicked(object sender, RoutedEventArgs e)
        {
            // Puts the ships placed on the placement grid into the model
            game.Player_1.Carrier = GetShipFromShipGrid(carrierShipGrid, true);
            // Converts the five ship grids into Player_1's ships, with cells taken from Player_1's
            // board.
            game.Player_1.Battleship = GetShipFromShipGrid(battleshipShipGrid, true);
            game.Player_1.Cruiser = GetShipFromShipGrid(cruiserShipGrid, true);
            game.Player_1.Submarine = GetShipFromShipGrid(submarineShipGrid, true);
            // Next, AiPlaceShips fills player 2, whose ID is then set explicitly because Player
            // gives every ID "Player 1" by default; an empty name entry falls back to its
            // placeholder text.
            game.Player_1.Destroyer = GetShipFromShipGrid(destroyerShipGrid, true);

            // AI picks locations of Ships and puts it into the model
            AiPlaceShips();

            // Ensures player ID is either what's typed or what's in the placeholder text;
            game.Player_1.PlayerID = (playerNameEntry.Text == "") ? playerNameEntry.PlaceholderText : playerNameEntry.Text;

            // Ensures player2 ID is set properly
            game.Player_2.PlayerID = "AI Player";

            // Sets the difficulty of the game
            game.Difficulty = (Difficulty)difficultySelector.SelectedItem;

            // Navigates to the Game Page
            Frame.Navigate(typeof(GamePage), game);
        }
    }
}
