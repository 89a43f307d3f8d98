/*
 * Runs the title screen: one button opens the placement page, another reads a saved .bs match with
 * protobuf-net and opens the game page with it, and a third exits. Before navigating, loading
 * relinks every ship cell to the board cell at the same position, showing player 1's fleet and
 * hiding player 2's. The constructor also asks for the next launch to fill the screen.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace BattleshipGame
{
    public sealed partial class TitlePage : Page
    {
        public static List<int> columnHeader = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        public static List<string> rowHeader = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J" };

        public static List<Difficulty> difficulties = Enum.GetValues(typeof(Difficulty)).Cast<Difficulty>().ToList();

        public TitlePage()
        {
            this.InitializeComponent();
            MaximizeWindowOnLoad();
        }

        private void StartNewGame(object sender, RoutedEventArgs e)
        {
            (Window.Current.Content as Frame).Navigate(typeof(PlacementPage));
        }

        private async void LoadGame(object sender, RoutedEventArgs e)
        {
            var openPicker = new FileOpenPicker();
            openPicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
            openPicker.FileTypeFilter.Add(".bs");
            // A null result means the picker was cancelled, so nothing is loaded.
            var loadedFile = await openPicker.PickSingleFileAsync();

            if (loadedFile != null)
            {
                CachedFileManager.DeferUpdates(loadedFile);
                GameContract saveGame;
                // A damaged or mismatched file throws while it is read or relinked; it is
                // reported and the title page stays.
                try
                {
                    using (var readStream = await loadedFile.OpenStreamForReadAsync())
                        saveGame = Serializer.Deserialize<GameContract>(readStream);

                    foreach (var ship in saveGame.Player_1.Ships)
                    {
                        for (int i = 0; i < ship.CellCount; i++)
                        {
                            // Swaps the saved cell for the board cell at the same Column and Row, so
                            // ship and board share one instance and hits recorded on the board count
                            // toward IsSunk; Single throws if the board has no such cell or more than
                            // one.
                            ship.Cells[i] = saveGame.Player_1.PlayerBoard.Single(c => c.Column == ship.Cells[i].Column && c.Row == ship.Cells[i].Row);
                            ship.Cells[i].ParentShip = ship;
                            // Set inside the loop, so a ship with no cells keeps its saved IsHidden.
                            ship.IsHidden = false;
                        }
                    }
                    foreach (var ship in saveGame.Player_2.Ships)
                    {
                        for (int i = 0; i < ship.CellCount; i++)
                        {
                            ship.Cells[i] = saveGame.Player_2.PlayerBoard.Single(c => c.Column == ship.Cells[i].Column && c.Row == ship.Cells[i].Row);
                            ship.Cells[i].ParentShip = ship;
                            ship.IsHidden = true;
                        }
                    }
                }
                catch (Exception)
                {
                    await new MessageDialog("The file is not a saved Battleship game.").ShowAsync();
                    return;
                }

                (Window.Current.Content as Frame).Navigate(typeof(GamePage), saveGame);
            }
        }

        public void MaximizeWindowOnLoad()
        {
            var displayInformation = DisplayInformation.GetForCurrentView();
            var screenSize = new Windows.Foundation.Size(displayInformation.ScreenWidthInRawPixels, displayInformation.ScreenHeightInRawPixels);

            // Converts raw pixels to view pixels: a 2560 by 1440 screen at 1.5 raw pixels per view
            // pixel gives 1706.67 by 960; an invalid scale falls back to 1.0.
            double dpiScale = displayInformation.ResolutionScale == ResolutionScale.Invalid ? 1.0 : displayInformation.RawPixelsPerViewPixel;

            var scaledScreenSize = new Windows.Foundation.Size(screenSize.Width / dpiScale, screenSize.Height / dpiScale);

            ApplicationView.PreferredLaunchViewSize = scaledScreenSize;
            ApplicationView.PreferredLaunchWindowingMode = ApplicationViewWindowingMode.PreferredLaunchViewSize;
        }

        private void ExitGame(object sender, RoutedEventArgs e)
        {
            Application.Current.Exit();
        }
    }
}
