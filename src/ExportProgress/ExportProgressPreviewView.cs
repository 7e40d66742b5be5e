using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using Action=System.Action;

namespace Braveren.NGStudio.EditorComponents.Export.ExportProgress
{
	/// <summary>
	/// Export progress view
	/// </summary>
	public class ExportProgressPreviewView : View
	{
		#region Constants

		/// <summary>
		/// View Id
		/// </summary>
		public const string ViewId = "ExportProgressView";

		#endregion

		#region Private Fields

		/// <summary>
		/// ExportProgressControl control
		/// </summary>
		private ExportProgressPreviewControl _userControl;

		/// <summary>
		/// AppFrame work error handler instance
		/// </summary>
		private IErrorHandler _errorHandler;

		#endregion
       
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ExportProgressPreviewView()
		{
			// The control is created up front so UIElement is never null; its DataContext is set
			// only in Initialize.
			_userControl = new ExportProgressPreviewControl();
		}
 
		#endregion

		#region Properties

		/// <summary>
		/// Gets the progress status string
		/// </summary>
		public string ProgressStatus
		{
			get
			{
				    return ExportProgressModel.ProgressStatus; 
			}
		}

		/// <summary>
		/// Gets the progress bar value
		/// </summary>
		public double ProgressValue
		{
			get
			{
				return ExportProgressModel.ProgressValue;
			}
		}

		/// <summary>
		/// Export progress model property
		/// </summary>
		public IExportProgressModel ExportProgressModel
		{
			get
			{
				// Returns null when no model is set or the model does not implement
				// IExportProgressModel; the members that use it do not check for null.
				return Model as IExportProgressModel;
			}
		}

		#endregion

		#region View

		/// <summary>
		/// ViewName
		/// </summary>
		public override string ViewName
		{
			get
			{
				return ExportProgressPreviewView.ViewId;
			}
		}

		/// <summary>
		/// ExportProgressControl control
		/// </summary>
		public override FrameworkElement UIElement
		{
			get
			{
				return _userControl;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Model property changed event handler
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">arguments</param>
		void OnExportProgressModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			//update proceed status and progress
			if (e.PropertyName == "ProgressStatus")
			{
				// Only ProgressStatus and ProgressValue are re-raised, under the same names as
				// this view's own properties; other model changes are ignored.
				OnPropertyChanged(e.PropertyName); //forwards a notification
			}
			else if (e.PropertyName == "ProgressValue")
			{
				OnPropertyChanged(e.PropertyName); //forwards a notification
			}
		}

		/// <summary>
		/// Progress model display error handler
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">display error event argument</param>
		private void OnDisplayError(object sender, DisplayErrorEventArgs e)
		{
			// The dialog is owned by the window that holds the control, and the user's choice goes
			// back to the model through MBReturn.
			e.MBReturn = ExportUtils.DisplayError(Window.GetWindow(_userControl), "Export", e.Text, e.MBFlags);       
		}

		/// <summary>
		/// Get provider logo
		/// </summary>
		/// <param name="providerName">provider name</param>
		/// <returns>provider logo drawing image</returns>
		private System.Windows.Media.DrawingImage GetProviderLogo(string providerName)
		{
			System.Windows.Media.DrawingImage providerLogo = null;

			switch (providerName)
			{
				case "YouTube":
					providerLogo = _userControl.FindResource("Skin02_YouTube_DrawingImage") as System.Windows.Media.DrawingImage;
					break;
			}

			return providerLogo;
		}

		/// <summary>
		/// Get provider sign in information in header
		/// </summary>
		/// <param name="providerName">provider name</param>
		/// <returns>provider information</returns>
		private string GetProviderSignInHeader(string providerName)
		{
			string providerInfo = null;

			switch (providerName)
			{
				case "YouTube":
					providerInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportProgress.YouTubeSignInHeader");
					break;
				default:
					providerInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportProgress.SignInHeader");
					break;
			}

			return providerInfo;
		}

		/// <summary>
		/// Get provider welcome information in header
		/// </summary>
		/// <param name="providerName">provider name</param>
		/// <returns>provider information</returns>
		private string GetProviderWelcomeLoginHeader(string providerName)
		{
			string providerInfo = null;

			switch (providerName)
			{
				case "YouTube":
					providerInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportProgress.YouTubeWelcomeLoginHeader");
					break;
				default:
					providerInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export.ExportProgress.WelcomeLoginHeader");
					break;
			}

			return providerInfo;
		}

		/// <summary>
		/// Login event hander
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">arguments</param>
		private void OnExportProgressModelQueryLogin(object sender, QueryLoginEventArgs e)
		{
		}

		#endregion

        #region Model

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="info">mvc information</param>
        public override void Initialize(MVCInfo info)
        {
            // Export Progress model is inited by Service of Export Component
            _errorHandler = PublicInterface.Get<IErrorHandler>();

            // A missing error handler stops initialization before any model event is subscribed,
            // so there is nothing to detach.
            if (_errorHandler == null)
            {
                throw new InvalidOperationException("IErrorHandler implementation is not found");
            }

            // watch the PropertyChanged event so that we can update properties which 
            // fire events in the old way
			ExportProgressModel.PropertyChanged += OnExportProgressModelPropertyChanged;

            // watch for DisplayError event in ExportProgressModel
			ExportProgressModel.DisplayError += OnDisplayError;

			// watch for QueryLogin event in ExportProgressModel
			ExportProgressModel.QueryLogin += OnExportProgressModelQueryLogin;

            // The control binds to this view, not to the model, so it receives the forwarded
            // notifications.
            _userControl.DataContext = this;
            
            // The base call comes last, after the model events are wired and the DataContext is
            // set.
            base.Initialize(info);
        }

		/// <summary>
		/// Shutdown
		/// </summary>
        public override void Shutdown()
        {
            // Detaches the same three handlers added in Initialize, so the model no longer holds
            // references to this view.
            ExportProgressModel.PropertyChanged -= OnExportProgressModelPropertyChanged;

            ExportProgressModel.DisplayError -= OnDisplayError;

            ExportProgressModel.QueryLogin -= OnExportProgressModelQueryLogin;

			base.Shutdown();
		}

		/// <summary>
		/// Creates the child views and attaches them to this view.
		/// </summary>
		public override void CreateChildViews()
		{
			base.CreateChildViews();
		}

		#endregion
	}
}
