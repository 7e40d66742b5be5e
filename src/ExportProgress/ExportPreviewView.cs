/*
 * Turns frames of the running export into a bindable image. Initialize makes the view the data
 * context of its control and subscribes to the model's property changes and bitmap-buffer queries.
 * Shutdown removes both handlers, so the two calls must be paired or the model keeps the view
 * alive. Both event paths end in ShowFrame, which moves to the control's dispatcher before
 * building a frozen image and raising PreviewImage.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.AppFramework.WPF;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.ExportProgress
{
	/// <summary>
	/// Shows the frames of the running export
	/// </summary>
	public class ExportPreviewView : View
	{
		#region Constants

		/// <summary>
		/// View Id
		/// </summary>
		public const string ViewId = "ExportPreviewView";

		#endregion

		#region Private Fields

		private ExportPreviewControl _userControl;

		private ImageSource _previewImage;

		#endregion

		#region Constructor

		public ExportPreviewView()
		{
			_userControl = new ExportPreviewControl();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Last frame of the export, null when no export is running
		/// </summary>
		public ImageSource PreviewImage
		{
			get { return _previewImage; }
		}

		public IExportProgressModel ExportProgressModel
		{
			// Initialize and Shutdown need Model to be an IExportProgressModel already; otherwise
			// this is null and subscribing throws.
			get { return Model as IExportProgressModel; }
		}

		#endregion

		#region View

		public override string ViewName
		{
			get { return ViewId; }
		}

		public override FrameworkElement UIElement
		{
			get { return _userControl; }
		}

		public override void Initialize(MVCInfo info)
		{
			_userControl.DataContext = this;

			ExportProgressModel.PropertyChanged += OnExportProgressModelPropertyChanged;
			ExportProgressModel.QueryBitmapBuffer += OnQueryBitmapBuffer;

			base.Initialize(info);
		}

		public override void Shutdown()
		{
			ExportProgressModel.PropertyChanged -= OnExportProgressModelPropertyChanged;
			ExportProgressModel.QueryBitmapBuffer -= OnQueryBitmapBuffer;

			base.Shutdown();
		}

		public override void CreateChildViews()
		{
			base.CreateChildViews();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Raised on the thread of the transformer
		/// </summary>
		private void OnExportProgressModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "BitmapData")
			{
				ShowFrame(ExportProgressModel.BitmapData);
			}
		}

		private void OnQueryBitmapBuffer(object sender, QueryBitmapBufferEventArgs e)
		{
			ShowFrame(e.BitmapData);
		}

		private void ShowFrame(BitmapData bitmapData)
		{
			// BeginInvoke queues the update on the UI thread without blocking the caller, since
			// the events arrive on other threads; a null frame clears the preview.
			_userControl.Dispatcher.BeginInvoke(new Action(() =>
			{
				_previewImage = bitmapData != null ? CreateImage(bitmapData) : null;
				OnPropertyChanged("PreviewImage");
			}));
		}

		private static ImageSource CreateImage(BitmapData bitmapData)
		{
			// Stride is Width * 4 because Bgr32 uses four bytes per pixel, so a 640-pixel row
			// takes 2560 bytes; 96 DPI keeps the displayed size equal to the pixel size.
			BitmapSource image = BitmapSource.Create(bitmapData.Width, bitmapData.Height, 96, 96, PixelFormats.Bgr32, null,
				bitmapData.Pixels, bitmapData.Width * 4);
			image.Freeze();
			return image;
		}

		#endregion
	}
}
