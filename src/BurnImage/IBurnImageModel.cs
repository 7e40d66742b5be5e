/*
 * Declares the contract of the disc-burning model. It covers a bindable list of source items with
 * selection and removal, a choice among export device writers, disc naming and burn options, and
 * progress and state for display. Events let the model ask its host for paths, for closing the
 * dialog or for showing an error.
 */
using System;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.NGStudio.Api;
using System.Collections.ObjectModel;
using Braveren.AppFramework.WPF;
using Braveren.NGStudio.Api.Export;
using Braveren.LocalizationTools;
using Braveren.PinnacleServices;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
    public interface IBurnImageModel : IModel
    {
        BurnImageType BurnImageType { get; set; }
        
        #region Active Source List
        ObservableCollection<ISourceItem> ActiveSourceList { get; }
        #endregion


        #region Export Draw Writer List (Burning devices)
        IExportDeviceWriter[] ExportDeviceWriterList { get;}
        /// <summary>
        /// Index into ExportDeviceWriterList that marks the chosen writer.
        /// </summary>
        int SelectedExportDeviceWriterIndex { get; set;}
        #endregion 


        #region Other public variables
        String BurntDiskName { get; set;}
        #endregion

        String ProgressStatus { get; }
        Boolean ProgressBlinking { get; }
        double ProgressBurningDisk { get; }

        BurnImageState State { get; }

        long ActiveSourceListSize { get; }

        bool IsEjectAfterBurningRequired { get;  set; }
        bool IsClosingDialogAfterBurningRequired { get; set;}
        String DefaultDiskName { get; }

        void OpenSource();
        /// <summary>
        /// Handlers answer through PathRequestEventArgs.PathsReturn, which starts as an empty list.
        /// </summary>
        event EventHandler<PathRequestEventArgs> PathRequest;
		
        void StartBurning();
        Boolean CancelBurning();

        void RemoveSelected();
        void RemoveAll();
        event EventHandler SelectionChanged;

        event EventHandler CloseDialogRequest;
        event EventHandler<DisplayErrorEventArgs> DisplayError;
    }

    public interface ISourceItem : INotifyPropertyChanged
    {
        String Name { get; set;}
        String FullPath { get;set;}
        Boolean IsSelected { get; set; }
        long Size { get; set;}

        void Remove();
    }

    /// <summary>
    /// The attribute routes text conversion of these states through EnumLocalizationConverter.
    /// </summary>
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum BurnImageState { Ready, Burning, CancellingBurn};
}
