/*
 * Empty interface extending IModel; it adds no members.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.NGStudio.EditorComponents.Export.Settings.Metadata
{
    public interface IMetadataModel : IModel
    {
    }
}
