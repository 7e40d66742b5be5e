/*
 * Plugs export, disc-burning and cloud-upload actions into the media library and exposes them as
 * three static commands. The constructor subscribes to the desktop's property changes, builds the
 * commands and registers library item actions; Shutdown undoes those registrations and replaces
 * the commands with empty ones, so the two must be paired. The desktop handler tracks the current
 * editor, hooking its change and shutdown events so the Export command's enabled state is
 * refreshed when the editor or its current object changes. Export reduces a selection, database
 * object or document to a read-only document and hands it to the export tool, deactivating the
 * editor until the tool shuts down. Burn sends the full paths of selected library objects whose
 * file exists on disk; upload uses the same file check to enable itself but passes the whole
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.EditorComponents.Export.Dialogs;
using Braveren.NGStudio.JohanssonTools;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.AssetDb;
using Braveren.ULServices;
using System.ComponentModel;
using Braveren.NGStudio.EditorComponents.Export.Settings;
using System.IO;

namespace Braveren.NGStudio.EditorComponents.Export
{
    public class ExportPlugin
    {
        /// <summary>
        /// Asset type ids accepted for export. The field is static, so each constructor call
        /// replaces it for all instances; it is filled only when the asset type registry is
        /// available, otherwise it stays empty and IsExportableObject rejects every IDbObject.
        /// </summary>
        static private AssetTypeSet ExportableAssetTypes;
        /// <summary>
        /// Editor currently shown by the desktop, or null. It is set only in
        /// desktop_PropertyChanged and cleared only through DetachEditor, so its two event handlers
        /// are always removed together with the reference.
        /// </summary>
        internal IEditorModel _CurrentEditor;
        /// <summary>
        /// Records whether ExecuteOpenExport deactivated the editor, so exportTool_Shutdown
        /// reactivates it only in that case.
        /// </summary>
        private bool _ActivateEditor;

        /// <summary>
        /// The constructor of the plugin.
        /// </summary>
        internal ExportPlugin()
        {
            //
            // Add ourselves as a change listener for the Desktop. This will
            // allow us to keep track of the current editor, so that we can
            // use it for undo/redo commands.
            //
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            // Without a desktop no editor is ever tracked, so ExportCommandCanExec keeps returning
            // false.
            if (desktop != null)
            {
                ((INotifyPropertyChanged)desktop).PropertyChanged += new PropertyChangedEventHandler(desktop_PropertyChanged);
            }

            //
            // Construct our private data and command objects.
            //
            ExportCommand = new StateModelCommand(new ModelCommandExecute(ExportCommandExec), new ModelCommandCanExecute(ExportCommandCanExec));

            BurnDiscImageCommand = new StateModelCommand(new ModelCommandExecute(BurnDiscImageCommandExec), new ModelCommandCanExecute(BurnDiscImageCommandCanExec));

            UploadCommand = new StateModelCommand(new ModelCommandExecute(UploadCommandExec), new ModelCommandCanExecute(UploadCommandCanExec));

            // A new set rather than an appended one, so a second construction starts from an empty
            // set.
            ExportableAssetTypes = new AssetTypeSet();

            //
            // Add the File Asset Types that we can export.
            //
            IAssetTypeRegistry iatr = PublicInterface.Get<IAssetTypeRegistry>();
            if (iatr != null)
            {
                ExportableAssetTypes.Add(iatr.GetTypeIdByName("MovieProject"));
                ExportableAssetTypes.Add(iatr.GetTypeIdByName("DVDProject"));
                ExportableAssetTypes.Add(iatr.GetTypeIdByName("TitleProject"));
                ExportableAssetTypes.Add(iatr.GetTypeIdByName("Video"));
                ExportableAssetTypes.Add(iatr.GetTypeIdByName("Audio"));
                ExportableAssetTypes.Add(iatr.GetTypeIdByName("Picture"));
                ExportableAssetTypes.Add(iatr.GetTypeIdByName("Title"));

                ExportableAssetTypes.Add(iatr.GetTypeIdByName("Montage"));
            }

            // Queried once here; the upload action is registered only if the cloud connector
            // feature is enabled at construction time.
            IPixieHandler iph = PublicInterface.Get<IPixieHandler>();

            IMediaLibraryModel irlm = PublicInterface.Get<IRichLibraryModel>().LibraryModel;
            if (irlm != null)
            {

                //Framework will create two seperator Bars before item action and after the item action
                //So we need put the Export and Burn Disc  item action to one function

                AssetTypeSet assetTypeList = new AssetTypeSet(irlm.FileAssetTypes);
                // The separator covers file asset types plus the exportable project types, so it
                // appears for any asset that gets at least one of the actions registered below.
                assetTypeList.UnionWith(ExportableAssetTypes);
                // 299 to 302 are the order values passed with each registration; Shutdown removes
                // the separator by this same 299.
                irlm.RegisterSeparatorAction(assetTypeList, 299, ItemActionOptions.MultipleObjects);
                // Export is offered only for exportable types, while burn-disc is offered for all
                // file asset types.
                irlm.RegisterItemAction(ExportableAssetTypes, "export", StringTranslator.GetString("exportString"), new ItemActionCallback(OnItemExport), 300, ItemActionOptions.MultipleObjects);
                irlm.RegisterItemAction(irlm.FileAssetTypes, "burnDisc", StringTranslator.GetString("burnDiscString"), new ItemActionCallback(OnItemBurnDisc), 301, ItemActionOptions.MultipleObjects);
                if (iph != null && iph.IsFeatureEnabled(PixieFeatureenum.CloudConnectorBraverenEditors))
                {
                    // Upload registers a factory callback that builds one sub-action per enabled
                    // cloud provider when the actions are created.
                    irlm.RegisterItemAction(irlm.FileAssetTypes, "upload", StringTranslator.GetString("uploadCloudString"), new CreateItemActionsCallback(OnItemCreateUploadProviders), 302, ItemActionOptions.MultipleObjects);
                }
            }
        }

        //
        // Shutdown method is called by the startup/shutdown plugin to
        // indicate that Pixie is shutting down so we can "unhook" ourselves
        // from any objects we've registered with.
        //
        internal void Shutdown()
        {
            // Reverses the constructor: stop tracking the desktop, drop the current editor's
            // handlers, then unregister the library actions.
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                ((INotifyPropertyChanged)desktop).PropertyChanged -= new PropertyChangedEventHandler(desktop_PropertyChanged);
            }
            DetachEditor();

            // The static commands are replaced by ones with no delegates, so the static properties
            // stop referencing this instance's methods.
            ExportCommand = new StateModelCommand(null, null);
            BurnDiscImageCommand = new StateModelCommand(null, null);
            UploadCommand = new StateModelCommand(null, null);

            IMediaLibraryModel irlm = PublicInterface.Get<IRichLibraryModel>().LibraryModel;
            if (irlm != null)
            {
                irlm.UnregisterSeparatorAction(299);
                // New delegate instances are passed here; removal works because delegates for the
                // same method and target compare equal.
                irlm.UnregisterItemAction(new ItemActionCallback(OnItemExport));
                irlm.UnregisterItemAction(new ItemActionCallback(OnItemBurnDisc));
                irlm.UnregisterItemAction(new CreateItemActionsCallback(OnItemCreateUploadProviders));
            }
        }

        //
        // This callback is called when an editor's model changes.  If this is the
        //  editor we're tracking, update the commands as appropriate.
        //
        void _CurrentEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the current object affects whether Export can run, so other property changes
            // are ignored.
            if (e.PropertyName == "CurrentObject")
            {
                ExportCommand.OnCanExecuteChanged();
            }
        }

        //
        // This callback is called when an editor's model is about to shut down.
        //  If it's the current editor, release our store of it.
        //
        void _CurrentEditor_ShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            // Shutdown events from an editor that has already been replaced are ignored.
            if (_CurrentEditor == sender)
            {
                DetachEditor();
            }
        }


        //
        // Update all of our commands when the current editor changes.
        //
        private void desktop_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentEditor")
            {
                // Repeated notifications for the same editor do nothing, which avoids subscribing
                // the handlers twice.
                if (_CurrentEditor != (sender as IDesktop).CurrentEditor)
                {
                    // Handlers on the previous editor are removed before switching, so it stops
                    // notifying this plugin.
                    DetachEditor();
                    _CurrentEditor = (sender as IDesktop).CurrentEditor;
                    if (_CurrentEditor != null)
                    {
                        _CurrentEditor.PropertyChanged += new PropertyChangedEventHandler(_CurrentEditor_PropertyChanged);
                        _CurrentEditor.ShuttingDown += new ModelShuttingDownEventHandler(_CurrentEditor_ShuttingDown);
                    }
                    // Raised even when the new editor is null, so bound UI re-queries and disables
                    // Export.
                    ExportCommand.OnCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Removes both handlers and clears the reference; calling it again with no tracked editor
        /// does nothing.
        /// </summary>
        private void DetachEditor()
        {
            if (_CurrentEditor != null)
            {
                _CurrentEditor.PropertyChanged -= new PropertyChangedEventHandler(_CurrentEditor_PropertyChanged);
                _CurrentEditor.ShuttingDown -= new ModelShuttingDownEventHandler(_CurrentEditor_ShuttingDown);
                _CurrentEditor = null;
            }
        }


        /// <summary>
        /// Accepts three shapes: a document whose root object is a DVD project, sequence or base
        /// clip; a list of database objects, judged by its first element only; or a single database
        /// object, judged by its asset type. Anything else, including an empty list, is not
        /// exportable.
        /// </summary>
        private bool IsExportableObject(object o)
        {
            if (o is IDocument)
            {
                IDocument doc = o as IDocument;
                IObjectSnapshot obj = null;
                // A failure to read the root object is swallowed, leaving obj null, so the
                // document counts as not exportable.
                try
                {
                    obj = doc.GetObject(doc.RootObjectId);
                }
                catch (Exception)
                {
                }
                if (obj != null)
                {
                    if (obj.Is<IDVDProject>()) { return true; }
                    if (obj.Is<ISequence>()) { return true; }
                    if (obj.Is<IBaseClip>())
                    {
                        return true;
                    }
                }
            }
            else if (o is IList<IDbObject>)
            {
                if ((o as IList<IDbObject>).Count > 0)
                {
                    // Only the first element decides: a list of a Video asset followed by a
                    // non-exportable asset returns true.
                    return IsExportableObject((o as IList<IDbObject>)[0]);
                }
            }
            else if (o is IDbObject)
            {
                uint type = (o as IDbObject).Record.AssetType;
                return ExportableAssetTypes.Contains(type);
            }
            return false;
        }

        /// <summary>
        /// Recursively reduces its argument to an IDocument: a list becomes its first element, a
        /// database object becomes a read-only document, and a document opens the export tool. A
        /// null argument, including a database object that yielded no document, reports a modal
        /// error instead.
        /// </summary>
        private void ExecuteOpenExport(object o)
        {
            if (o == null)
            {
                // If no error handler is registered, the null input is dropped without any
                // message.
                IErrorHandler clerr = PublicInterface.Get<IErrorHandler>();
                if (clerr != null)
                {
                    string sCaption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/ErrorItem");
                    string sText = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Error");

                    clerr.ReportModalError(Application.Current.MainWindow, "Export", sCaption, sText);
                }
                return;
            }

            if (o != null)
            {
                if (this.IsExportableObject(o))
                {
                    bool bDirtyFlag = _CurrentEditor != null && _CurrentEditor.Dirty;

                    if (o is IList<IDbObject>)
                    {
                        // if its selected from the asset browser it has been saved already
                        if ((o as IList<IDbObject>).Count > 0)
                        {
                            // The recursive call re-checks exportability of the element on its
                            // own.
                            ExecuteOpenExport((o as IList<IDbObject>)[0]);
                        }
                    }
                    else if (o is IDbObject)
                    {
                        IDocumentManager idm = PublicInterface.Get<IDocumentManager>();
                        DbFileRecord fileRecord = (o as IDbObject).Record as DbFileRecord;
                        DbFxRecord fxRecord = (o as IDbObject).Record as DbFxRecord;
                        DbSubRecord subRecord = (o as IDbObject).Record as DbSubRecord;
                        IDocument doc = null;
                        // Sub-records open the sub-document at SubIdPath inside their parent
                        // record, file and fx records open by Guid; any other record type leaves
                        // doc null, which the recursive call reports as an error.
                        if (subRecord != null)
                        {
                            doc = idm.OpenReadOnlyDocument(subRecord.SuperRecordId, subRecord.SubIdPath);
                        }
                        if (fileRecord != null)
                        {
                            doc = idm.OpenReadOnlyDocument(fileRecord.Guid);
                        }
                        else if (fxRecord != null)
                        {
                            doc = idm.OpenReadOnlyDocument(fxRecord.Guid);
                        }
                        ExecuteOpenExport(doc);
                    }
                    else
                    {
                        if (o is IDocument)
                        {
                            IExportTool iet = PublicInterface.Get<IExportTool>();

                            // True marks an export as in progress until exportTool_Shutdown sets
                            // it back to false.
                            ExportCommand.State = true;
                            _ActivateEditor = false;
                            // An active editor is deactivated while the export tool is open, and
                            // _ActivateEditor records this so it can be restored afterwards.
                            if (_CurrentEditor != null && _CurrentEditor.IsActive)
                            {
                                _CurrentEditor.Deactivate();
                                _ActivateEditor = true;
                            }
                            if (iet != null)
                            {
                                // Each open adds one handler, and exportTool_Shutdown removes it
                                // again, keeping one subscription per export session.
                                iet.Shutdown += new Action(exportTool_Shutdown);
                                iet.Open(o as IDocument);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Runs when the export tool closes: unsubscribes itself, clears the in-progress state and
        /// reactivates the editor only if this plugin deactivated it and the tracked editor is
        /// still inactive.
        /// </summary>
        private void exportTool_Shutdown()
        {
            PublicInterface.Get<IExportTool>().Shutdown -= exportTool_Shutdown;
            ExportCommand.State = false;
            if (_ActivateEditor && _CurrentEditor != null && !_CurrentEditor.IsActive)
            {
                _CurrentEditor.IsActive = true;
            }
        }

        /// <summary>
        /// Routes the clicked library object through the same open path as the Export command.
        /// </summary>
        private void OnItemExport(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            ExecuteOpenExport(dbObject);
        }

        /// <summary>
        /// For a movie editor with a sequence, stores the track count in BraverenStudio.TrackNumber
        /// and rebuilds BraverenStudio.EffectsName with the name of every effect on every clip, in
        /// track then clip order, duplicates included. Two tracks whose only clips carry effects A
        /// and B give TrackNumber 2 and names [A, B]; other editors leave both values untouched.
        /// </summary>
        private void GetInfoOfMedia()
        {
            if (_CurrentEditor is IMovieEditorModel)
            {
                if ((_CurrentEditor as IMovieEditorModel).Sequence != null)
                {
                    BraverenStudio.TrackNumber = (_CurrentEditor as IMovieEditorModel).Sequence.GetTrackCount();
                    BraverenStudio.EffectsName.Clear();
                    for (uint i = 0; i < (_CurrentEditor as IMovieEditorModel).Sequence.GetTrackCount(); i++)
                    {
                        ITrack track = (_CurrentEditor as IMovieEditorModel).Sequence.GetTrack(i);
                        // Tracks returned as null are skipped, as are clips without an effect
                        // collection.
                        if (track != null)
                        {
                            for (uint j = 0; j < track.GetClipCount(); j++)
                            {
                                IEffectCollection effects = track.GetClipEffects(j);
                                if (effects != null)
                                {
                                    foreach (IEffect effect in effects)
                                    {
                                        BraverenStudio.EffectsName.Add(effect.Name);

                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        #region Export
        //
        // Export command
        //
        public static StateModelCommand ExportCommand { get; private set; }

        //
        // Execute the Export command
        //
        private void ExportCommandExec(object param)
        {
            // Does nothing without a current editor. Media info is collected first, then a
            // selection of more than one item is rejected with a modal error and the command state
            // reset; a single item or a non-list object goes to ExecuteOpenExport.
            if (_CurrentEditor != null)
            {
                GetInfoOfMedia();
                //
                // First, test if only one DbSubRecord is selected. If more 
                // than one is selected, return a bad state.
                //
                IList<IDbObject> dbObjectList = _CurrentEditor.CurrentObject as IList<IDbObject>;
                if ((dbObjectList != null) && (dbObjectList.Count > 1))
                {
                    IErrorHandler clerr = PublicInterface.Get<IErrorHandler>();
                    {
                        string sCaption = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/OpenExportError");
                        string sText = LocalizationHelper.GetString("Braveren.NGStudio.EditorComponents.Export/Error");

                        clerr.ReportModalError(Application.Current.MainWindow, "Export", sCaption, sText);
                    }
                    ExportCommand.State = false;
                    return;
                }

                ExecuteOpenExport(_CurrentEditor.CurrentObject);
            }
        }

        //
        // Determine if the Export command can be executed.
        //
        // @param[in] param - the command parameter.
        // @return true if the command can be executed, false otherwise.
        //
        private bool ExportCommandCanExec(object param)
        {
            // Uses the same exportability test as execution on the editor's current object. A list
            // of several items passes here but is then rejected by ExportCommandExec with an
            // error.
            if (_CurrentEditor != null)
            {
                object dbObject = _CurrentEditor.CurrentObject;

                if (dbObject != null)
                {
                    return IsExportableObject(dbObject);
                }
            }

            return false;
        }
        #endregion

        #region BurnDisc

        public static StateModelCommand BurnDiscImageCommand { get; private set; }

        /// <summary>
        /// Resolves the object's file record, taking the parent record for a sub-record, and
        /// returns true only if that record has a path naming an existing file. fullPath is empty
        /// when no record or path is found, but holds the absolute path even when the file is
        /// missing and false is returned.
        /// </summary>
        private bool CheckFileAsset(IDbObject obj, out string fullPath)
        {
            fullPath = "";
            DbFileRecord fileRecord = null;
            if (obj.Record is DbSubRecord)
            {
                DbSubRecord dbr = obj.Record as DbSubRecord;
                fileRecord = dbr.SuperRecord as DbFileRecord;
            }
            else
            {
                fileRecord = obj.Record as DbFileRecord;
            }
            if (fileRecord == null)
            {
                return false;
            }
            if (fileRecord.FullPath == null)
            {
                return false;
            }
            // Path.GetFullPath resolves a relative path against the process's current directory.
            fullPath = Path.GetFullPath(fileRecord.FullPath);
            return File.Exists(fullPath);
        }

        /// <summary>
        /// Full paths of selected objects backed by an existing file, in selection order; empty
        /// when there is no library or no selection. Two sub-records of the same file add that
        /// file's path twice.
        /// </summary>
        private IList<string> GetSelectedFileAssetNameList(IMediaLibraryModel libraryModel)
        {
            IList<string> fileList = new List<string>();
            if (libraryModel != null)
            {
                if (libraryModel.SelectedDbObjects != null)
                {
                    string fullPath;
                    foreach (IDbObject obj in libraryModel.SelectedDbObjects)
                    {
                        if (CheckFileAsset(obj, out fullPath))
                        {
                            fileList.Add(fullPath);
                        }
                    }
                }
            }

            return fileList;
        }

        /// <summary>
        /// Looks for a library in this order: the current editor itself if it is a rich library
        /// model, a rich library model found through FindModel, a media library model found through
        /// FindModel, and finally the globally registered rich library model.
        /// </summary>
        private IMediaLibraryModel GetCurrentLibrary()
        {
            IMediaLibraryModel libraryModel = null;
            if (_CurrentEditor != null)
            {
                if (_CurrentEditor is IRichLibraryModel)
                {
                    libraryModel = (_CurrentEditor as IRichLibraryModel).LibraryModel;
                    
                }
                else
                {
                    IRichLibraryModel rModel = _CurrentEditor.FindModel(typeof(IRichLibraryModel), true) as IRichLibraryModel;
                    if (rModel != null)
                    {
                        libraryModel = rModel.LibraryModel;
                    }
                    else
                    {
                        libraryModel = _CurrentEditor.FindModel(typeof(IMediaLibraryModel), true) as IMediaLibraryModel;
                    }
                }
            }
            if (libraryModel == null)
            {
                libraryModel = PublicInterface.Get<IRichLibraryModel>().LibraryModel;
            }
            return libraryModel;
        }

        /// <summary>
        /// The path list is passed to BurnDVD even when it is empty.
        /// </summary>
        private void BurnDiscImageCommandExec(object param)
        {
            IMediaLibraryModel libraryModel = GetCurrentLibrary();

            IList<string> fileList = GetSelectedFileAssetNameList(libraryModel);

            IExportTool iet = PublicInterface.Get<IExportTool>();
            if (iet != null)
            {
                iet.BurnDVD(fileList);
            }
        }

        /// <summary>
        /// Always enabled; the selection is examined only when the command runs.
        /// </summary>
        private bool BurnDiscImageCommandCanExec(object param)
        {
            return true;
        }

        /// <summary>
        /// Burns the whole selection of the library model passed by the item action rather than
        /// only the clicked object.
        /// </summary>
        private void OnItemBurnDisc(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            IList<string> fileList = GetSelectedFileAssetNameList(libraryModel);

            IExportTool iet = PublicInterface.Get<IExportTool>();
            if (iet != null)
            {
                iet.BurnDVD(fileList);
            }
        }
        #endregion BurnDisc

        #region UPLOAD

        public static StateModelCommand UploadCommand { get; private set; }

        /// <summary>
        /// Enabled only when the parameter is a string and at least one selected object has an
        /// existing file; any string passes the type check.
        /// </summary>
        private bool UploadCommandCanExec(object param)
        {
            return (param is string) && (GetSelectedFileAssetList(GetCurrentLibrary()).Count > 0);
        }

        private void UploadCommandExec(object param)
        {
            IExportTool iet = PublicInterface.Get<IExportTool>();
            if (iet != null)
            {
                // Passes the full selection to the tool, not only the items with existing files
                // that enabled the command.
                iet.UploadFiles(GetCurrentLibrary().SelectedDbObjects, param as string);
            }
        }

        /// <summary>
        /// Same filter as GetSelectedFileAssetNameList, but keeps the objects instead of their
        /// paths.
        /// </summary>
        private IList<IDbObject> GetSelectedFileAssetList(IMediaLibraryModel libraryModel)
        {
            IList<IDbObject> fileList = new List<IDbObject>();
            if (libraryModel != null)
            {
                if (libraryModel.SelectedDbObjects != null)
                {
                    string fullPath;
                    foreach (IDbObject obj in libraryModel.SelectedDbObjects)
                    {
                        if (CheckFileAsset(obj, out fullPath))
                        {
                            fileList.Add(obj);
                        }
                    }
                }
            }

            return fileList;
        }

        /// <summary>
        /// Builds one upload sub-action per enabled cloud provider, labelled with the upload text,
        /// a '|' and the provider name, and tagged with the provider name that OnItemUpload
        /// forwards. Returns an empty list when no cloud connector is available.
        /// </summary>
        private List<ItemAction> OnItemCreateUploadProviders(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            IULSCloudConnector icc = PublicInterface.Get<IULSCloudConnector>();
            if (icc != null)
            {
                string label = StringTranslator.GetString("uploadCloudString");

                IULSProviderList providerList = icc.CreateProviderList(ProviderListTypes.EnabledProvidersList);

                foreach (IULSProvider provider in providerList)
                {
                    ItemAction providerAction = new ItemAction();
                    providerAction.Label = label + '|' + provider.Name;
                    providerAction.Tag = provider.Name;
                    providerAction.ActionCallback = new ItemActionCallback(OnItemUpload);

                    actions.Add(providerAction);
                }
            }

            return actions;
        }

        private void OnItemUpload(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // Actions whose tag is not a provider name string are ignored.
            if (!(tag is string))
            {
                return;
            }

            IExportTool iet = PublicInterface.Get<IExportTool>();
            if (iet != null)
            {
                iet.UploadFiles(libraryModel.SelectedDbObjects, tag as string);
            }
        }

        /// <summary>
        /// Opening handler for the upload menu item: hides it when the cloud feature is off, fills
        /// its submenu with one item per enabled provider bound to UploadCommand with the provider
        /// name as parameter, and enables it only when there is a provider and a selected file
        /// exists.
        /// </summary>
        public static void UploadMainMenuOpened(object sender, EventArgs e)
        {
            ViewCommandMenuItem vcm = sender as ViewCommandMenuItem;

            if (vcm == null)
            {
                return;
            }

            //
            // Do not display anything if the Cloud Connector is not loaded in Braveren Editors
            //
            IPixieHandler iph = PublicInterface.Get<IPixieHandler>();
            if (iph == null || (!iph.IsFeatureEnabled(PixieFeatureenum.CloudConnectorBraverenEditors)))
            {
                vcm.Visibility = Visibility.Collapsed;
                return;
            }

            // "pre-check" is only a string to satisfy the type check, so this tests whether any
            // selected object has an existing file.
            bool bHasState = UploadCommand.CanExecute("pre-check");

            // Provider items are created only while the submenu is empty; later openings reuse the
            // existing items.
            if (vcm.Items == null || vcm.Items.Count == 0)
            {
                IULSCloudConnector icc = PublicInterface.Get<IULSCloudConnector>();
                if (icc == null)
                {
                    // Without a connector the method returns before the enabled state and layout
                    // are refreshed.
                    return;
                }

                IULSProviderList pl = icc.CreateProviderList(ProviderListTypes.EnabledProvidersList);

                foreach (IULSProvider provider in pl)
                {
                    ViewCommandMenuItem vcmItem = new ViewCommandMenuItem();
                    vcmItem.Header = provider.Name;
                    vcmItem.CommandParameter = provider.Name;
                    vcmItem.Command = UploadCommand;

                    vcm.Items.Add(vcmItem);
                }
            }

            // With two providers but no selected file on disk, the item is disabled; with no
            // providers it is disabled regardless.
            vcm.IsEnabled = (vcm.Items.Count > 0) ? bHasState : false;
            // Makes the provider items bound to UploadCommand re-query their enabled state.
            UploadCommand.OnCanExecuteChanged();
            vcm.InvalidateMeasure();
            vcm.UpdateLayout();
        }

        #endregion UPLOAD
    }
}
