/*
 * A plain data holder pairing a fill brush, which is Bisque until set, with a numeric value;
 * neither property raises change notifications.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
    public class PieChartItem
    {
        private Brush _background = Brushes.Bisque;
        private double _value;

        public Brush Background
        {
            get { return _background; }
            set { _background = value; }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
    }

}
