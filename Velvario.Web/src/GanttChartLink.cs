/*
 * Describes a dependency link between two tasks, given by unique ID, with its relation type and
 * lag. The type is exposed as a two-letter code and the lag as text; both are read-only once
 * constructed.
 */
using System;

using Velvario.MPPPCL.Mpp;

namespace Velvario.Web
{
	public class GanttChartLink
	{
		private int _firstUniqueId;			// Start event
		private int _lastUniqueId;			// End event
		private MPPDuration _lag;			// Relation lag
		private RelationEnum _relType = RelationEnum.FS;	// Relation type

		public GanttChartLink(int firstUniqueId, int lastUniqueId, RelationEnum relType, MPPDuration lag)
		{
			_firstUniqueId = firstUniqueId;
			_lastUniqueId = lastUniqueId;
			_relType = relType;
			_lag = lag;
		}

		public int First
		{
			get	{ return _firstUniqueId; }
		}

		public int Last
		{
			get { return _lastUniqueId; }
		}

		public string Lag
		{
			get { return _lag.ToString(); }
		}

		public String RelType
		{
			get
			{
				// FS and any value not listed here both give "FS".
				switch (_relType)
				{
					case RelationEnum.FF: return "FF";
					case RelationEnum.SF: return "SF";
					case RelationEnum.SS: return "SS";
					default: return "FS";
				}
			}
		}
	}
}
