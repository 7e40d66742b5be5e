// Stand-in for the NGStudio host: the export collection's document commands.
namespace Braveren.PinnacleServices.Commands.Export
{
	public interface IExportCollectionCommand : IDocCommand
	{
		void SetExportCollection(ObjectId id);
	}

	/// <summary>Applies interpolation actions (parameter changes) to the export collection's parameter set.</summary>
	public interface IExportInterpolationCommand : IExportCollectionCommand
	{
		void SetActions(OperatorInterpolationAction[] actions);

		MTime EffectDuration { get; set; }

		bool ModifiedByValidation { get; }
	}

	public interface IExportApplyPresetCommand : IExportCollectionCommand
	{
		IOperatorPreset Preset { get; set; }
	}

	public interface IExportApplyParameterSetCommand : IExportCollectionCommand
	{
		string ParameterSet { get; set; }
	}

	public interface IExportSelectMarkInOutCommand : IExportCollectionCommand
	{
		MTime MarkIn { get; set; }

		MTime MarkOut { get; set; }
	}

	public interface IExportSelectTransformerCommand : IExportCollectionCommand
	{
		OperatorId Theme { get; set; }
	}
}
