using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Export mode model
    /// </summary>
    public interface IExportModeModel : IModel
    {
    }
}
