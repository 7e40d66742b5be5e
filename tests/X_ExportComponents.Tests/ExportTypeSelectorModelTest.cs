/*
 * Tests of the export types the dialog offers. OfferedTypes publishes and builds the selector
 * model, checks that no type's name starts with "Braveren.", and returns the target Guids in the
 * order the model offers them. The test compares that order without and with the DVD feature.
 */
using System;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.NGStudio.Api;
using Braveren.NGStudio.EditorComponents.Export.ExportTypeSelector;
using Braveren.PinnacleServices;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>The export types offered by the dialog and their edition gating.</summary>
	public class ExportTypeSelectorModelTest : StandInHostTest
	{
		private static Guid[] OfferedTypes()
		{
			// published as ExportExtenderRegistration.Init does
			ClassTypeImplementingInterface.Publish<IExportTypeSelectorModel>(typeof(ExportTypeSelectorModel));
			IExportTypeSelectorModel model = ClassTypeImplementingInterface.CreateInstance<IExportTypeSelectorModel>();
			ExportType[] types = model.GetSupportedExportTypes().ToArray();
			Assert.DoesNotContain(types, type => type.Name.StartsWith("Braveren.", StringComparison.Ordinal));
			return types.Select(type => type.TargetGuid).ToArray();
		}

		[Fact]
		public void OfferedTypesAreNamedAndDiscNeedsTheDvdFeatureAndXmlIsHiddenOutsideDeveloperMode()
		{
			Assert.Equal(new[] { ExporterDefines.FileTargetGuid, ExporterDefines.WebTargetGuid,
				ExporterDefines.DeviceTargetGuid, ExporterDefines.MyDvdTargetGuid }, OfferedTypes());

			StandInHost.PixieHandler.EnableFeature(PixieFeatureenum.kExport_DVD);

			// Once the feature is enabled, the DVD target is offered second, right after the file
			// target.
			Assert.Equal(new[] { ExporterDefines.FileTargetGuid, ExporterDefines.DvdTargetGuid, ExporterDefines.WebTargetGuid,
				ExporterDefines.DeviceTargetGuid, ExporterDefines.MyDvdTargetGuid }, OfferedTypes());
		}
	}
}
