/*
 * Tests of the stored export settings. The constructor keeps the metadata stored before the test,
 * and Dispose puts it back through ReInitialize, so the user's stored settings survive. One test
 * shows that an export type chosen in one manager is read by a new manager after the first is
 * disposed. The other shows that ReInitialize restores the state captured by GetMetadata,
 * including the state with no type chosen.
 */
using System;
using Braveren.NGStudio.EditorComponents.Export.ExportSettingsStorage;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>The export settings kept across export dialogs (the user's stored file is put back afterwards).</summary>
	public class ExportSettingsManagerTest : StandInHostTest
	{
		private readonly string _storedBefore;

		public ExportSettingsManagerTest()
		{
			ExportSettingsManager settings = new ExportSettingsManager();
			_storedBefore = settings.GetMetadata();
		}

		public override void Dispose()
		{
			ExportSettingsManager settings = new ExportSettingsManager();
			settings.ReInitialize(_storedBefore);
			settings.Dispose();
			base.Dispose();
		}

		[Fact]
		public void ChosenExportTypeIsRememberedByTheNextDialog()
		{
			Guid chosen = Guid.NewGuid();
			ExportSettingsManager first = new ExportSettingsManager();
			first.SelectExportType(chosen);
			first.Dispose();

			Assert.Equal(chosen, new ExportSettingsManager().GetExportType());
		}

		[Fact]
		public void ReInitializeRestoresTheStateGivenByGetMetadata()
		{
			ExportSettingsManager settings = new ExportSettingsManager();
			// An empty ExportSettings element is a state with no export type.
			settings.ReInitialize("<ExportSettings />");
			string nothingChosen = settings.GetMetadata();
			Guid chosen = Guid.NewGuid();
			settings.SelectExportType(chosen);
			string chosenState = settings.GetMetadata();

			settings.SelectExportType(Guid.NewGuid());
			settings.ReInitialize(chosenState);
			Assert.Equal(chosen, settings.GetExportType());

			settings.ReInitialize(nothingChosen);
			// With no type chosen, GetExportType gives null rather than an empty Guid.
			Assert.Null(settings.GetExportType());
		}
	}
}
