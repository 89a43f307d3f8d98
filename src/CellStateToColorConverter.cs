/*
 * Picks the brush that paints a bound Cell: packaged water, miss, hit or sunk tiles, or a plain
 * colour. It takes the whole Cell because the choice also depends on the cell's ship, and it
 * converts one way only.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace BattleshipGame
{
    class CellStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            Cell cell = (Cell)value;
            switch (cell.State)
            {
                case CellState.HIDDEN:

                    // Gray marks a hidden cell whose ship has IsHidden false, showing that ship;
                    // every other hidden cell shows water.
                    if (cell.ParentShip != null && !cell.ParentShip.IsHidden)
                        return new SolidColorBrush(Colors.Gray);
                    else 
                        return new ImageBrush
                        {
                            ImageSource = new BitmapImage(new Uri("ms-appx:///Assets/images/waterTile.png")),
                            Stretch = Stretch.Uniform
                        };


                case CellState.MISS:

                    return new ImageBrush
                    {
                        ImageSource = new BitmapImage(new Uri("ms-appx:///Assets/images/missTile.png")),
                        Stretch = Stretch.Uniform
                    };


                case CellState.HIT:

                    // The cell's ship decides the tile: hitAndSinkTile once IsSunk is true,
                    // hitTile before.
                    return new ImageBrush
                    {
                        ImageSource = new BitmapImage(new Uri("ms-appx:///Assets/images/" + 
                        (cell.ParentShip.IsSunk ? "hitAndSinkTile" : "hitTile") + ".png")),
                        Stretch = Stretch.Uniform
                    };

                default:

                    // Any state other than HIDDEN, MISS and HIT gets a plain blue brush.
                    return new SolidColorBrush(Colors.DeepSkyBlue);

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }

    }
}
