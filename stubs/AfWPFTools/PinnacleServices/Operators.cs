// Stand-in for the NGStudio host: operator descriptions, presets, parameters and interpolation actions.
using System.Collections.Generic;
using System.Xml;

namespace Braveren.PinnacleServices
{
	public enum ConditionAction
	{
		Enable
	}

	public interface IConditionEnvironment
	{
	}

	public interface IOperatorPreset
	{
		XmlDocument XML { get; }

		string PresetName { get; }

		int PresetID { get; }

		/// <summary>Whether the preset applies; <paramref name="env"/> may be null.</summary>
		ConditionAction CheckConditions(object context, MTime time, IConditionEnvironment env);
	}

	public interface IOperatorTypeDescription
	{
		string name { get; }

		/// <summary>Extension of the file the transformer writes, with the dot (".mp4").</summary>
		string FileExtension { get; }

		OperatorId ID { get; }

		IList<IOperatorPreset> Presets { get; }
	}

	public interface IOperatorEditorDescription
	{
		string name { get; }

		OperatorId ID { get; }

		IList<IOperatorPreset> Presets { get; }
	}

	public interface IOperatorPropertyDescription
	{
		IList<string> Details { get; }

		string Caption { get; }
	}

	public interface IOperatorEditorElement
	{
	}

	public interface IOperatorEditorGroupDescription : IOperatorEditorElement
	{
		IList<IOperatorEditorElement> Elements { get; }
	}

	public interface IOperatorEditorControlDescription : IOperatorEditorElement
	{
		IList<int> ParameterIDs { get; }
	}

	public enum ParameterType
	{
		Integer,
		Double,
		String
	}

	/// <summary>A parameter value; the typed value is in <see cref="TypedParameterValue{T}"/>.</summary>
	public abstract class ParameterValue
	{
		/// <summary>The value, boxed.</summary>
		public abstract object RawValue { get; }
	}

	public class TypedParameterValue<T> : ParameterValue
	{
		public TypedParameterValue(ParameterType type, T value)
		{
			Type = type;
			Value = value;
		}

		public ParameterType Type { get; private set; }

		public T Value { get; private set; }

		public override object RawValue
		{
			get { return Value; }
		}
	}

	public class ParameterPoint
	{
		public ParameterPoint(ParameterValue value, MTime time)
		{
			Value = value;
		}

		public ParameterValue Value { get; private set; }
	}

	public enum InterpolationTypes
	{
		Linear
	}

	public enum TimeInterpolation
	{
		During
	}

	public class Keyframe
	{
		public Keyframe(ParameterPoint point, object tangent, InterpolationTypes interpolation, TimeInterpolation time)
		{
			Point = point;
		}

		public ParameterPoint Point { get; private set; }
	}

	public enum OperatorInterpolationActionType
	{
		SetValue
	}

	/// <summary>A change of one parameter, applied by an IExportInterpolationCommand.</summary>
	public struct OperatorInterpolationAction
	{
		public OperatorInterpolationActionType type;
		public int ParameterID;
		public Keyframe key;
	}

	public interface IParameter
	{
		ParameterValue InterpolatedValue(MTime time);
	}

	/// <summary>The parameter set of an operator (e.g. the export collection's settings).</summary>
	public interface IOperatorProperty
	{
		IParameter GetParameter(int id);

		MTime Duration { get; }

		/// <summary>Caption = the applied preset's name; Details = [video line, audio line] (or none).</summary>
		IOperatorPropertyDescription GetDescription();

		/// <summary>Details = [video codec, audio codec, width, height, bitrate, frame rate, scan type] (or none).</summary>
		IOperatorPropertyDescription GetMediaDescription();
	}
}
