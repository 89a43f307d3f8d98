/*
 * Runs one round between the player and the computer on two 10 by 10 boards. A click on the enemy
 * board fires at a hidden cell, turns off further clicks and, unless every enemy ship is sunk,
 * starts AiDoTurn. AiDoTurn waits, fires back at the player's board and turns clicks on again
 * unless the player has lost. Every shot writes the changed cells back into their board at their
 * own index. The shared GameContract can be written to a user-chosen file at any time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace BattleshipGame
{
public sealed partial class GamePage : Page
{
    /// <summary>
    /// Only a placeholder until OnNavigatedTo replaces it with the game passed in during
    /// navigation.
    /// </summary>
    private GameContract game = new GameContract();

    public GamePage()
    {
        this.InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        game = (GameContract) e.Parameter;
        // The player moves first, so the enemy board starts out clickable.
        aiPlayerGrid.IsItemClickEnabled = true;
    }

    private void OnPlayerGridSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Both boards are sized from this one grid's height. With a height of 500, each board
        // becomes 500 wide with 50 by 50 cells, so exactly 10 cells fit in each row.
        playerGrid.Width = e.NewSize.Height;
        ItemsWrapGrid playerGridIwg = (ItemsWrapGrid)playerGrid.ItemsPanelRoot;
        playerGridIwg.ItemWidth = e.NewSize.Height / 10;
        playerGridIwg.ItemHeight = playerGridIwg.ItemWidth;

        ((ItemsWrapGrid)playerColumnHeaderGrid.ItemsPanelRoot).ItemWidth = playerGridIwg.ItemWidth;
        ((ItemsWrapGrid)playerRowHeaderGrid.ItemsPanelRoot).ItemHeight = playerGridIwg.ItemHeight;

        aiPlayerGrid.Width = e.NewSize.Height;
        ItemsWrapGrid aiPlayerGridIwg = (ItemsWrapGrid)aiPlayerGrid.ItemsPanelRoot;
        aiPlayerGridIwg.ItemWidth = e.NewSize.Height/10;
        aiPlayerGridIwg.ItemHeight = aiPlayerGridIwg.ItemWidth;

        ((ItemsWrapGrid)enemyPlayerColumnHeaderGrid.ItemsPanelRoot).ItemWidth = aiPlayerGridIwg.ItemWidth;
        ((ItemsWrapGrid)enemyPlayerRowHeaderGrid.ItemsPanelRoot).ItemHeight = aiPlayerGridIwg.ItemHeight;
    }

    /// <summary>
    /// Clicks on cells that are not hidden do nothing, so a cell can be fired on once only.
    /// </summary>
    private void EnemyPlayerCellClicked(object sender, ItemClickEventArgs e)
    {
        Cell c = (Cell) e.ClickedItem;
        if (c != null)
        {
            if (c.State.Equals(CellState.HIDDEN))
            {
                c.ReceiveFire();
                // On a sinking shot, every cell of that ship is written back, not just the one
                // hit.
                if (c.ParentShip != null && c.ParentShip.IsSunk)
                {
                    foreach (Cell shipCell in c.ParentShip.Cells)
                    {
                        // The same cell object goes back into the slot it already held.
                        game.Player_2.PlayerBoard[game.Player_2.PlayerBoard.IndexOf(shipCell)] = shipCell;
                    }
                }
                else
                {
                    game.Player_2.PlayerBoard[game.Player_2.PlayerBoard.IndexOf(c)] = c;
                }

                // Clicks stay off through the computer's turn, and also for good once the player
                // has won.
                aiPlayerGrid.IsItemClickEnabled = false;
                if (game.Player_2.AllShipsSunk())
                {
                    winTextblock.Text = game.Player_1.PlayerID + " Wins!";
                    continueButton.Visibility = Visibility.Visible;
                }
                else
                {
                    AiDoTurn();
                }
            }
        }
    }

    /// <summary>
    /// Letter keys have VirtualKey values equal to their uppercase character codes, so casting to
    /// Char lets the key be compared with 'T'.
    /// </summary>
    private void OnKeyUp(object sender, KeyRoutedEventArgs e)
    {
        if (Char.ToUpper((Char)e.Key).Equals('T'))
            game.Player_2.ToggleShipsVisibility();
        // The board is rebound after every key release, whatever the key. Clearing ItemsSource
        // first makes the GridView rebuild all cells, so the converter recolours them.
        aiPlayerGrid.ItemsSource = null;
        aiPlayerGrid.ItemsSource = game.Player_2.PlayerBoard;
    }

    private async void SaveGame(object sender, RoutedEventArgs e)
    {
        FileSavePicker savePicker = new FileSavePicker
        {
            SuggestedStartLocation = PickerLocationId.DocumentsLibrary
        };
        savePicker.FileTypeChoices.Add("Battleship Game File", new System.Collections.Generic.List<string> { ".bs" });
        savePicker.SuggestedFileName = "BattleshipGame";

        StorageFile file = await savePicker.PickSaveFileAsync();
        if (file != null)
        {
            // Holds back remote updates to the picked file while it is being written.
            CachedFileManager.DeferUpdates(file);
            using (var stream = await file.OpenStreamForWriteAsync())
            {
                // Empties an existing file first, so a shorter save leaves none of the old bytes
                // behind.
                stream.SetLength(0);
                ProtoBuf.Serializer.Serialize(stream, game);
            }
            // Lets the file's provider commit the written file and releases the deferral.
            await CachedFileManager.CompleteUpdatesAsync(file);
        }
    }

    private void ContinueButton_Click(object sender, RoutedEventArgs e)
    {
        Frame.Navigate(typeof(TitlePage));
    }

    public async void AiDoTurn()
    {
        // The pause lasts from 1000 to 1999 ms, since the upper bound of Next is exclusive.
        Random r = new Random();
        await Task.Delay(r.Next(1000, 2000));
        // Use the targeted search while a damaged ship is still afloat, unless on the easiest level
        if (game.Player_1.PlayerBoard.Any(c => c.State == CellState.HIT && !c.ParentShip.IsSunk) && game.Difficulty != Difficulty.EASY)
        {
            // Execute smart algorithm
            var possibleShipCells = new System.Collections.Generic.List<Cell>(game.Player_1.PlayerBoard.Where(c => c.State == CellState.HIT && !c.ParentShip.IsSunk));
            // These are the hidden cells next to any hit on a ship still afloat. The smart branch
            // only runs when such a hit exists.
            var unusedPotentialShipCells = new System.Collections.Generic.List<Cell>(game.Player_1.PlayerBoard.Where(c => c.State == CellState.HIDDEN && possibleShipCells.Any(pc => c.IsNextTo(pc))));
            // The six queries below keep hidden cells that would continue a line of hits. A cell
            // can be added by more than one query, which makes it more likely to be picked.
            var possShipOptionsCells = new System.Collections.Generic.List<Cell>();
            possShipOptionsCells.AddRange(unusedPotentialShipCells.Where(c => possibleShipCells.Any(psc => psc == Cell.CellLeftOf(c, game.Player_1.PlayerBoard, 1)) && possibleShipCells.Any(psc => psc == Cell.CellRightOf(c, game.Player_1.PlayerBoard, 1))));
            // Example: with hits at C5 and D5, for E5 CellLeftOf at distances 1 and 2 gives D5 and
            // C5, so E5 is added. B5 gets in the same way through the CellRightOf query.
            possShipOptionsCells.AddRange(unusedPotentialShipCells.Where(c => possibleShipCells.Any(psc => psc == Cell.CellLeftOf(c, game.Player_1.PlayerBoard, 1)) && possibleShipCells.Any(psc => psc == Cell.CellLeftOf(c, game.Player_1.PlayerBoard, 2))));
            possShipOptionsCells.AddRange(unusedPotentialShipCells.Where(c => possibleShipCells.Any(psc => psc == Cell.CellRightOf(c, game.Player_1.PlayerBoard, 1)) && possibleShipCells.Any(psc => psc == Cell.CellRightOf(c, game.Player_1.PlayerBoard, 2))));
            possShipOptionsCells.AddRange(unusedPotentialShipCells.Where(c => possibleShipCells.Any(psc => psc == Cell.CellAbove(c, game.Player_1.PlayerBoard, 1)) && possibleShipCells.Any(psc => psc == Cell.CellBelow(c, game.Player_1.PlayerBoard, 1))));
            possShipOptionsCells.AddRange(unusedPotentialShipCells.Where(c => possibleShipCells.Any(psc => psc == Cell.CellAbove(c, game.Player_1.PlayerBoard, 1)) && possibleShipCells.Any(psc => psc == Cell.CellAbove(c, game.Player_1.PlayerBoard, 2))));
            possShipOptionsCells.AddRange(unusedPotentialShipCells.Where(c => possibleShipCells.Any(psc => psc == Cell.CellBelow(c, game.Player_1.PlayerBoard, 1)) && possibleShipCells.Any(psc => psc == Cell.CellBelow(c, game.Player_1.PlayerBoard, 2))));
            // On HARD, a cell that extends a line of hits is chosen if there is one. On MEDIUM, or
            // when no line exists, any hidden cell next to a hit may be chosen.
            Cell cellToFireOn;
            // If not empty, pick possibility and shoot it. Should pick the same direction as the ship that has been damaged
            if (possShipOptionsCells.Count() != 0 && game.Difficulty == Difficulty.HARD)
                cellToFireOn = possShipOptionsCells.ElementAt(r.Next(possShipOptionsCells.Count()));
            else // pick one of the hidden cells next to a hit and shoot it
                cellToFireOn = unusedPotentialShipCells.ElementAt(r.Next(unusedPotentialShipCells.Count()));
            cellToFireOn.ReceiveFire();
            if (cellToFireOn.ParentShip != null && cellToFireOn.ParentShip.IsSunk) // Ship sunk
            {
                foreach (Cell c in cellToFireOn.ParentShip.Cells)
                {
                    game.Player_1.PlayerBoard[game.Player_1.PlayerBoard.IndexOf(c)] = c;
                }
            }
            else
            {
                game.Player_1.PlayerBoard[game.Player_1.PlayerBoard.IndexOf(cellToFireOn)] = cellToFireOn;
            }
        }
        else
        {
            // Dumb algorithm
            Cell cellToFireOn = game.Player_1.PlayerBoard.Where(c => c.State == CellState.HIDDEN).ElementAt(r.Next(0,game.Player_1.PlayerBoard.Where(c => c.State == CellState.HIDDEN).Count()));
            // The easy level, and any turn with no open hit, fires at a random hidden cell
            // anywhere on the board.
            cellToFireOn.ReceiveFire();

            if (cellToFireOn.ParentShip != null && cellToFireOn.ParentShip.IsSunk) // Ship sunk
            {
                foreach (Cell c in cellToFireOn.ParentShip.Cells)
                {
                    game.Player_1.PlayerBoard[game.Player_1.PlayerBoard.IndexOf(c)] = c;
                }
            }
            else
            {
                game.Player_1.PlayerBoard[game.Player_1.PlayerBoard.IndexOf(cellToFireOn)] = cellToFireOn;
            }
        }
        // Check win/loss condition (if the AI destroyed all ships)
        if (game.Player_1.AllShipsSunk())
        {
            // The win controls are looked up by name inside the page that the current window's
            // frame is showing.
            Grid gamePageGrid = ((Window.Current.Content as Frame).Content as GamePage).Content as Grid;
            (gamePageGrid.FindName("winTextblock") as TextBlock).Text = game.Player_2.PlayerID + " Wins!";
            (gamePageGrid.FindName("continueButton") as Button).Visibility = Visibility.Visible;
        }
        else // if not they can have another turn
        {
            // Handing the turn back to the player happens only here, after the computer's shot has
            // been applied.
            aiPlayerGrid.IsItemClickEnabled = true;
        }
    }
}
}
