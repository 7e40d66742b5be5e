// Stand-in for the NGStudio host: media library (asset database) records.
using System;
using System.Collections.Generic;

namespace Braveren.PinnacleServices.AssetDb
{
	public class DbRecord
	{
		public uint AssetType { get; set; }

		public string DisplayName { get; set; }
	}

	public class DbFileRecord : DbRecord
	{
		public Guid Guid { get; set; }

		public string FullPath { get; set; }

		public string Comment { get; set; }

		public IList<string> TagList { get; set; }
	}

	public class DbFxRecord : DbRecord
	{
		public Guid Guid { get; set; }
	}

	public class DbSubRecord : DbRecord
	{
		public Guid SuperRecordId { get; set; }

		public string SubIdPath { get; set; }

		public DbRecord SuperRecord { get; set; }
	}

	public interface IDbObject
	{
		DbRecord Record { get; }
	}
}
