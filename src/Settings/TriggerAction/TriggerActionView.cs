/*
 * A view that exposes the trigger-action model's switches to TriggerActionControl, which binds to
 * the view itself as its DataContext. Initialize subscribes to the model's ShowShutDownDialog and
 * PropertyChanged events, and Shutdown removes both subscriptions. Initialize therefore needs a
 * model that implements ITriggerActionModel. Model property changes are re-raised under the same
 * names so the bindings refresh. A shutdown request is answered through a modal confirmation
 * dialog.
 */
using System;
using System.Windows;
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction
{
	public class TriggerActionView : View
	{
		public const string ViewId = "TriggerActionView";
		private TriggerActionControl _userControl;

		public bool EnableAcousticNotification
		{
			// These four flags dereference TriggerActionModel directly, so they throw when the
			// model does not implement ITriggerActionModel.
			get { return TriggerActionModel.EnableAcousticNotification; }
			set { TriggerActionModel.EnableAcousticNotification = value; }
		}

		public bool EnableOpenFolder
		{
			get { return TriggerActionModel.EnableOpenFolder; }
			set { TriggerActionModel.EnableOpenFolder = value; }
		}

		public bool EnableShutdownPC
		{
			get { return TriggerActionModel.EnableShutdownPC; }
			set { TriggerActionModel.EnableShutdownPC = value; }
		}

		public bool EnableAddObjectIntoDatabase
		{
			get { return TriggerActionModel.EnableAddObjectIntoDatabase; }
			set { TriggerActionModel.EnableAddObjectIntoDatabase = value; }
		}

		public bool EnabledStateAddObjectIntoDatabase
		{
			get
			{
				// Unlike the other flags, this one reads the concrete TriggerActionModel class.
				// Without that model it reports true and ignores assignments.
				var model = Model as TriggerActionModel;
				return model == null || model.EnabledStateAddObjectIntoDatabase;
			}
			set
			{
				var model = Model as TriggerActionModel;
				if (model != null)
				{
					model.EnabledStateAddObjectIntoDatabase = value;
				}
			}
		}

		public TriggerActionView()
		{
			this._userControl = new TriggerActionControl();
		}

		public ITriggerActionModel TriggerActionModel
		{
			get { return Model as ITriggerActionModel; }
		}

        #region Overridden View methods
        public override System.Windows.FrameworkElement UIElement
        {
            get { return this._userControl; }
        }

        public override String ViewName
        {
            get { return ViewId; }
        }
        #endregion

        #region Overridden BaseView methods
        public override void Initialize(MVCInfo info)
		{
			base.Initialize(info);

			// Bindings in the control resolve against this view's wrapper properties, not against
			// the model.
			this._userControl.DataContext = this;

			this.TriggerActionModel.ShowShutDownDialog += this.ShowShutDownDialog;
			this.TriggerActionModel.PropertyChanged += OnTriggerActionModelPropertyChanged;
		}

		public override void CreateChildViews()
		{
			base.CreateChildViews();
		}

		public override void Shutdown()
		{
			this.TriggerActionModel.ShowShutDownDialog -= this.ShowShutDownDialog;
			this.TriggerActionModel.PropertyChanged -= OnTriggerActionModelPropertyChanged;

			base.Shutdown();
		}
		#endregion

		#region Event processing
		private void ShowShutDownDialog(object sender, ShutDownEventArgs e)
		{
			//Create shutdown window
			ShutDownDialog dlg = new ShutDownDialog();
			dlg.ShowInTaskbar = false;
			dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			// The owner is the window of the root view, so the dialog centres over it and stays in
			// front.
			dlg.Owner = Window.GetWindow(this.FindRootView().UIElement);

			//Execute the dialog window
			bool? result = dlg.ShowDialog();
			// ShowDialog returns true only on confirmation; false or null (closed without a
			// result) leaves shutdown off.
			if (result == true)
			{
				e.NeedShutDown = true;
			}
			else
			{
				e.NeedShutDown = false;
			}
		}

		private void OnTriggerActionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Forwards the model's property name unchanged, so a wrapper property refreshes only
			// when its name matches the model's property name.
			OnPropertyChanged(e.PropertyName);
		}
		#endregion
	}
}
