// Stand-in for the NGStudio host: media time, operator ids, export target ids and video format info.
using System;

namespace Braveren.PinnacleServices
{
	/// <summary>A media time in ticks of 100 ns (as TimeSpan).</summary>
	public struct MTime : IEquatable<MTime>
	{
		public static readonly MTime Zero = new MTime(0);

		public const long TicksPerSecond = TimeSpan.TicksPerSecond;

		public MTime(long ticks)
		{
			Ticks = ticks;
		}

		public long Ticks { get; private set; }

		public static explicit operator MTime(int seconds)
		{
			return new MTime(seconds * TicksPerSecond);
		}

		public static bool operator <(MTime a, MTime b) { return a.Ticks < b.Ticks; }
		public static bool operator >(MTime a, MTime b) { return a.Ticks > b.Ticks; }
		public static bool operator <=(MTime a, MTime b) { return a.Ticks <= b.Ticks; }
		public static bool operator >=(MTime a, MTime b) { return a.Ticks >= b.Ticks; }
		public static bool operator ==(MTime a, MTime b) { return a.Ticks == b.Ticks; }
		public static bool operator !=(MTime a, MTime b) { return a.Ticks != b.Ticks; }

		public bool Equals(MTime other) { return Ticks == other.Ticks; }
		public override bool Equals(object obj) { return obj is MTime && Equals((MTime)obj); }
		public override int GetHashCode() { return Ticks.GetHashCode(); }
		public override string ToString() { return TimeSpan.FromTicks(Ticks).ToString(); }
	}

	/// <summary>Identifies an operator (e.g. a transformer) and its UI.</summary>
	public struct OperatorId : IEquatable<OperatorId>
	{
		public static readonly OperatorId Empty = new OperatorId();

		public OperatorId(Guid op, Guid ui)
		{
			Operator = op;
			UI = ui;
		}

		public Guid Operator { get; private set; }

		public Guid UI { get; private set; }

		public static bool operator ==(OperatorId a, OperatorId b) { return a.Equals(b); }
		public static bool operator !=(OperatorId a, OperatorId b) { return !a.Equals(b); }

		public bool Equals(OperatorId other) { return Operator == other.Operator && UI == other.UI; }
		public override bool Equals(object obj) { return obj is OperatorId && Equals((OperatorId)obj); }
		public override int GetHashCode() { return Operator.GetHashCode() ^ UI.GetHashCode(); }
		public override string ToString() { return Operator + "/" + UI; }
	}

	/// <summary>Export engine and target type ids.</summary>
	public static class ExporterDefines
	{
		public static readonly Guid EngineGuid = new Guid("6D1B2D5A-0F3E-4C1B-9E55-2B0C7A1E0001");
		public static readonly Guid FileTargetGuid = new Guid("6D1B2D5A-0F3E-4C1B-9E55-2B0C7A1E0010");
		public static readonly Guid DvdTargetGuid = new Guid("6D1B2D5A-0F3E-4C1B-9E55-2B0C7A1E0011");
		public static readonly Guid WebTargetGuid = new Guid("6D1B2D5A-0F3E-4C1B-9E55-2B0C7A1E0012");
		public static readonly Guid DeviceTargetGuid = new Guid("6D1B2D5A-0F3E-4C1B-9E55-2B0C7A1E0013");
		public static readonly Guid MyDvdTargetGuid = new Guid("6D1B2D5A-0F3E-4C1B-9E55-2B0C7A1E0014");
		public static readonly Guid XMLTargetGuid = new Guid("6D1B2D5A-0F3E-4C1B-9E55-2B0C7A1E0015");
	}

	public enum StereoscopicType
	{
		None
	}

	public struct VideoFormat
	{
		public StereoscopicType? StereoscopicType { get; set; }
	}

	public struct VideoSourceInfo
	{
		public VideoFormat VideoFormat { get; set; }
	}

	public enum PreProcessingType
	{
		Automatic,
		AlwaysEnable,
		AlwaysDisable
	}
}
