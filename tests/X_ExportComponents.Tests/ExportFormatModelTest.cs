/*
 * Tests of the export format model: which transformer and preset it selects and how it writes them
 * to the document's export collection. A new root selects its only transformer and that
 * transformer's first preset. Choosing a preset applies its bitrate and raises PropertyChanged.
 * Reselections, empty or unknown ids and null change nothing. A preset named "NULL" sets the
 * static chooseSmartFlag, and any other preset clears it. Dispose pumps queued document updates
 * before the services go away.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework.StandIn;
using Braveren.NGStudio.EditorComponents.Export.Settings.ExportFormat;
using Braveren.PinnacleServices;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	public class ExportFormatModelTest : StandInHostTest
	{
		/// <summary>Runs the document updates still queued while the services are published.</summary>
		public override void Dispose()
		{
			TestExportRoot.Pump();
			base.Dispose();
		}

		[Fact]
		public void ChoosingTheExportTypeSelectsItsFormatAndAppliesTheDefaultPresetToTheDocument()
		{
			TestExportRoot root = TestExportRoot.Create(600);
			IExportFormatModel format = root.ExportFormatModel;

			IOperatorTypeDescription dvd = Assert.Single(format.GetTransformers());
			Assert.Equal(dvd.ID, format.GetTransformer());
			Assert.Equal(dvd.ID, root.Collection.Transformer);
			Assert.Equal(dvd.Presets, format.GetPresets());
			Assert.Same(dvd.Presets[0], format.GetPreset());
			Assert.Same(dvd.Presets[0], root.Collection.Preset);

			List<string> changes = new List<string>();
			format.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
			format.SetPreset(1202);
			Assert.Equal(1202, format.GetPreset().PresetID);
			// Preset 1202 carries a bitrate of 6,000,000, which is copied into the collection.
			Assert.Equal(6000000, root.Collection.Bitrate);
			Assert.Contains("SelectedPreset", changes);
		}

		[Fact]
		public void ReselectingKeepsThePresetAndEmptyOrUnknownChoicesChangeNothing()
		{
			TestExportRoot root = TestExportRoot.Create(600);
			IExportFormatModel format = root.ExportFormatModel;
			OperatorId dvd = format.GetTransformers()[0].ID;
			format.SetTransformer(dvd);
			format.SetPreset(1202);

			// Choosing the selected transformer again does not reset the preset to the first one.
			format.SetTransformer(dvd);
			// An empty id, the unknown preset 4711 and null each leave both the model and the
			// collection unchanged.
			format.SetTransformer(new OperatorId(Guid.Empty, Guid.Empty));
			format.SetPreset(4711);
			format.SetPreset(null);

			Assert.Equal(dvd, format.GetTransformer());
			Assert.Equal(dvd, root.Collection.Transformer);
			Assert.Equal(1202, format.GetPreset().PresetID);
			Assert.Equal(1202, root.Collection.Preset.PresetID);
		}

		[Fact]
		public void ThePresetNamedNullIsTheSmartOne()
		{
			TestExportRoot root = TestExportRoot.Create(600);
			IExportFormatModel format = root.ExportFormatModel;
			format.SetTransformer(format.GetTransformers()[0].ID);

			// Only the name marks the preset as smart; the other values are ordinary ones.
			format.SetPreset(new StandInPreset(1, "NULL", "MPEG-2", "AC3", 720, 576, 1, "6000000", 25));
			Assert.True(ExportFormatModel.chooseSmartFlag);
			// chooseSmartFlag is static and shared by all models. Choosing 1202 clears it again,
			// so no other test sees it set.
			format.SetPreset(1202);
			Assert.False(ExportFormatModel.chooseSmartFlag);
		}
	}
}
