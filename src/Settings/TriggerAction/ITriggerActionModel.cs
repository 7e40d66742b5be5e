/*
 * Declares four read/write toggles, for acoustic notification, opening a folder, PC shutdown and
 * adding an object to a database, plus an event that carries ShutDownEventArgs.
 */
using System;
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.TriggerAction {

   public interface ITriggerActionModel :
      IModel
   {
      event EventHandler<ShutDownEventArgs> ShowShutDownDialog;
      
      bool EnableAcousticNotification { get; set; }
      
      bool EnableOpenFolder { get; set; }
      
      bool EnableShutdownPC { get; set; }

      bool EnableAddObjectIntoDatabase { get; set; }
      
   }
}
