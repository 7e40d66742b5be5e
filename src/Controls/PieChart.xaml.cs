/*
 * Draws a two-wedge ring chart of free versus used space onto the canvas declared in the XAML. A
 * change to FreeSpace, UsedSpace or the DataContext rebuilds the wedges. InitialAngle, HoleSize
 * and Width are only read during a rebuild, so changing them alone does not redraw. Each rebuild
 * clears the canvas, then places the free wedge at InitialAngle and the used wedge directly after
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Braveren.NGStudio.EditorComponents.Export.Controls
{
	public partial class PieChart : UserControl
	{
		public static readonly DependencyProperty InitialAngleProperty =
            DependencyProperty.Register("InitialAngle", typeof(double), typeof(PieChart), new UIPropertyMetadata(0.0));

		public PieChart()
		{
			InitializeComponent();
			this.DataContextChanged += OnPieChartDataContextChanged;
		}

		/// <summary>
		/// Initial angle of the pie chart
		/// </summary>
		public double InitialAngle
		{
			get
			{
				return (double)GetValue(InitialAngleProperty);
			}
			set
			{
				SetValue(InitialAngleProperty, value);
			}
		}

		public static readonly DependencyProperty FreeSpaceProperty =
            DependencyProperty.Register("FreeSpace", typeof(ulong), typeof(PieChart), new UIPropertyMetadata(0UL, DepPropertyChanged));

		/// <summary>
		/// Free space shown by the pie chart
		/// </summary>
		public ulong FreeSpace
		{
			get
			{
				return (ulong)GetValue(FreeSpaceProperty);
			}
			set
			{
				SetValue(FreeSpaceProperty, value);
			}
		}

		public static readonly DependencyProperty UsedSpaceProperty =
            DependencyProperty.Register("UsedSpace", typeof(ulong), typeof(PieChart), new UIPropertyMetadata(0UL, DepPropertyChanged));

		/// <summary>
		/// Used space shown by the pie chart
		/// </summary>
		public ulong UsedSpace
		{
			get
			{
				return (ulong)GetValue(UsedSpaceProperty);
			}
			set
			{
				SetValue(UsedSpaceProperty, value);
			}
		}

		/// <summary>
		/// Shared change callback for FreeSpace and UsedSpace; it redraws the owning chart.
		/// </summary>
		private static void DepPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var pieChart = obj as PieChart;
			if (pieChart != null)
			{
				pieChart.ConstructPiePieces();
			}
		}

		public static readonly DependencyProperty HoleSizeProperty =
            DependencyProperty.Register("HoleSize", typeof(double), typeof(PieChart), new UIPropertyMetadata(0.0));

		/// <summary>
		/// Size of the inner hole relative to the radius of the pie chart
		/// </summary>
		public double HoleSize
		{
			get
			{
				return (double)GetValue(HoleSizeProperty);
			}
			set
			{
				SetValue(HoleSizeProperty, value);
			}
		}

		private void OnPieChartDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ConstructPiePieces();
		}

		/// <summary>
		/// Caps an angle at 359 and raises exactly 0 to 1. For example, 360 becomes 359 and 0
		/// becomes 1, while values above 0 and below 1 pass through unchanged.
		/// </summary>
		private double CorrectWedgeAngle(double wedgeAngle)
		{
			double retValue = wedgeAngle;
			retValue = retValue > 359.0 ? 359.0 : retValue;
			retValue = retValue == 0.0 ? retValue + 1.0 : retValue;
			return retValue;
		}

		private void ConstructPiePieces()
		{

			double childAcquired = UsedSpace;
			double childRemained = FreeSpace;

			childRemained = childRemained < 0.0 ? 0.0 : childRemained;

			// When both sizes are zero, free is set to 10, which avoids the 0/0 division. The free
			// angle is then 360, corrected to 359, and the used angle is 0, corrected to 1.
			if (childRemained == 0.0 && childAcquired == 0.0)
			{
				childRemained = 10.0;
				childAcquired = 0.0;
			}

			// Both wedges are centred at (radius, radius). For example, a Width of 100 and a
			// HoleSize of 0.5 give a radius of 50 and an inner radius of 25.
			double radius = this.Width / 2;
			double innerRadius = radius * HoleSize;
			double totalChildrenCount = childRemained + childAcquired;

			canvas.Children.Clear();


			double currentAngle = InitialAngle;

			double totalWedgeAngle;

			// FindResource throws if the brush key cannot be resolved from this control upward.
			Brush freeStroke = (Brush)FindResource("Skin02_ExportChartBG_Brush");
			Brush freeFill = (Brush)FindResource("Skin02_ExportChartBG_Brush");

			// Each wedge gets its share of 360 degrees. For example, free 3 and used 1 give 270
			// for free and 90 for used, starting at 270 past InitialAngle.
			totalWedgeAngle = CorrectWedgeAngle(childRemained * 360 / totalChildrenCount);

			PieChartPiece freePie = new PieChartPiece()
			{
				Radius = radius,
				InnerRadius = innerRadius,
				CentreX = radius,
				CentreY = radius,
				Stroke = freeStroke,
				WedgeAngle = totalWedgeAngle,
				RotationAngle = currentAngle,
				Fill = freeFill
			};

			currentAngle += totalWedgeAngle;
            canvas.Children.Insert(0, freePie);

			Brush usedStroke = (Brush)FindResource("Skin02_ExportActiveChartBG_Brush");
			Brush usedFill = (Brush)FindResource("Skin02_ExportActiveChartBG_Brush");

			totalWedgeAngle = CorrectWedgeAngle(childAcquired * 360 / totalChildrenCount);

			PieChartPiece usedPie = new PieChartPiece()
			{
				Radius = radius,
				InnerRadius = innerRadius,
				CentreX = radius,
				CentreY = radius,
				Stroke = usedStroke,
				WedgeAngle = totalWedgeAngle,
				RotationAngle = currentAngle,
				Fill = usedFill
			};

			currentAngle += totalWedgeAngle;

            // Both pieces are inserted at index 0, so the children end up as used then free, and
            // the free wedge renders on top.
            canvas.Children.Insert(0, usedPie);
		}
	}
}
