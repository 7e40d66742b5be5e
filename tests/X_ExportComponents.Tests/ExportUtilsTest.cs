/*
 * Tests of ExportUtils. A parameter set by an interpolation command is read back, and missing
 * parameters or a null set give the type's default. Each interpolation action's value carries the
 * parameter type of its C# type. Durations are described in seconds, minutes or hours.
 */
using System.Globalization;
using System.IO;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using Braveren.PinnacleServices.Commands.Export;
using Xunit;

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>The rules of ExportUtils the jobs rest on.</summary>
	public class ExportUtilsTest : StandInHostTest
	{
		[Fact]
		public void ParameterSetByAnInterpolationActionIsReadBackAndMissingOnesReadAsDefault()
		{
			StandInDocument movie = StandInHost.DocumentManager.CreateMovieDocument(Path.Combine(TempFolder, "Movie.mpj"), (MTime)10);
			IDocument document = StandInHost.DocumentManager.GetDocument(StandInHost.DocumentManager.NewExportCollectionDocument(movie.DocumentId, null));
			IExportCollection collection = document.GetObject(document.RootObjectId).As<IExportCollection>();

			// the burn flag as ExportView sets it (through ExportModel.ExecuteInterpolationCommand) and TargetDriveModel reads it
			IExportInterpolationCommand command = PublicInterface.Get<ICommandRegistry>().CreateCommand<IExportInterpolationCommand>();
			command.SetExportCollection(collection.ObjectId);
			command.SetActions(new[] { ExportUtils.GetInterpolationAction(ExportParameterIds.BurnFlag, 1) });
			ICommandSequence sequence = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence(document.Context, "ExportCollection Sequence");
			Assert.True(sequence.TryLockContext(command, 0));
			// The command changes the collection only when it runs through a sequence that has
			// locked the document's context.
			sequence.Execute(command);

			Assert.Equal(1, ExportUtils.GetParameterValue<int>(collection.ParameterSet, ExportParameterIds.BurnFlag));
			// DeviceId was never set, so it reads as default(int), 0; a null parameter set also
			// gives 0.
			Assert.Equal(0, ExportUtils.GetParameterValue<int>(collection.ParameterSet, ExportParameterIds.DeviceId));
			Assert.Equal(0, ExportUtils.GetParameterValue<int>(null, ExportParameterIds.BurnFlag));
		}

		[Fact]
		public void InterpolationActionsCarryTheTypeOfTheirValue()
		{
			// The value type follows the generic argument: int gives Integer, double gives Double
			// and string gives String.
			Assert.Equal(ParameterType.Integer, ((TypedParameterValue<int>)ExportUtils.GetInterpolationAction(303, 1).key.Point.Value).Type);
			Assert.Equal(ParameterType.Double, ((TypedParameterValue<double>)ExportUtils.GetInterpolationAction(303, 2.5).key.Point.Value).Type);
			Assert.Equal(ParameterType.String, ((TypedParameterValue<string>)ExportUtils.GetInterpolationAction(301, "Disc").key.Point.Value).Type);
		}

		[Fact]
		public void TimeDescriptionUsesSecondsMinutesOrHours()
		{
			Assert.Equal("45 sec", ExportUtils.GetTimeDescription(45));
			// 150 s is 2.5 min and 5400 s is 1.5 h. The number is formatted in the current
			// culture, so the expected text is built the same way.
			Assert.Equal(2.5.ToString(CultureInfo.CurrentCulture) + " min", ExportUtils.GetTimeDescription(150));
			Assert.Equal(1.5.ToString(CultureInfo.CurrentCulture) + " h", ExportUtils.GetTimeDescription(5400));
		}
	}
}
